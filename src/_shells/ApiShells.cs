// Temporary shells (scaffold only).
using UnityEngine;
namespace Telreto.HttpUtil { public class HttpConnector { public delegate void OnResponseHashtable(System.Collections.Hashtable datas);} }
namespace Telreto.FxR.Api { public class ApiServerConnector : MonoBehaviour {} }
