// Temporary shell (scaffold only).
using UnityEngine;
public class GotchaStorage : MonoBehaviour { public enum GotchaTableType {A} }
