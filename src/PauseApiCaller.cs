/*
 * An empty MonoBehaviour; attaching it adds no behavior of its own.
 */
using Telreto.FxR.Api;
using UnityEngine;

public class PauseApiCaller : MonoBehaviour
{

}
