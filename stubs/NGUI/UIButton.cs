// Stand-in for the NGUI UI kit: UIButton, a button's hover/press colouring. Nothing is drawn.
using UnityEngine;

public class UIButton : MonoBehaviour
{
}
