// Temporary shells (scaffold only): plug-ins, replaced by their stand-ins.
using UnityEngine;
public class tk2dSprite : MonoBehaviour {}
public class tk2dSlicedSprite : MonoBehaviour {}
public class tk2dUIProgressBar : MonoBehaviour {}
public class tk2dButton : MonoBehaviour {}
public class tk2dSpriteCollectionData : MonoBehaviour {}
public class EasyFontTextMesh : MonoBehaviour {}
public class SpawnPool : MonoBehaviour { public Transform Spawn(Transform prefab){return null;} public void Despawn(Transform instance){} } // game helper: temporary members for its compile check
public class Instantiator : MonoBehaviour {}
public class WebViewObject : MonoBehaviour {}
public class TDGAAccount {} public class TDGAMission {} public class TDGAItem {} public class TDGAVirtualCurrency {} public class TalkingDataGA {}
namespace Holoville.HOTween { public enum EaseType {Linear} public enum LoopType {Restart} public class HOTween { public static Tweener To(object target, float duration, TweenParms parms){return null;} public static int Kill(object target){return 0;} public static int Complete(object target){return 0;} } public class TweenParms { public TweenParms Prop(string name, object value){return this;} public TweenParms Delay(float delay){return this;} public TweenParms Loops(int loops, LoopType loopType){return this;} public TweenParms Ease(EaseType easeType){return this;} } /* game helper: temporary members */ public class Tweener {} }
namespace EasyMotion2D { public class SpriteRenderer : MonoBehaviour {} public class SpriteAnimation : MonoBehaviour {} public class SpriteAnimationState {} public class SpriteGroup {} }
public class AnimationItem {} public class GooglePurchase {} public class GoogleSkuInfo {} public class GoogleIAB {}
namespace UnityEngine { public class GUIContent {} public static class GUI {} }
