// Temporary shells (scaffold only): plug-ins, replaced by their stand-ins.
using UnityEngine;
public class tk2dSprite : MonoBehaviour {}
public class tk2dSlicedSprite : MonoBehaviour {}
public class tk2dUIProgressBar : MonoBehaviour {}
public class tk2dButton : MonoBehaviour {}
public class tk2dSpriteCollectionData : MonoBehaviour {}
public class EasyFontTextMesh : MonoBehaviour {}
public class SpawnPool : MonoBehaviour {}
public class Instantiator : MonoBehaviour {}
public class WebViewObject : MonoBehaviour {}
public class TDGAAccount {} public class TDGAMission {} public class TDGAItem {} public class TDGAVirtualCurrency {} public class TalkingDataGA {}
namespace Holoville.HOTween { public enum EaseType {Linear} public enum LoopType {Restart} public class HOTween {} public class TweenParms {} public class Tweener {} }
namespace EasyMotion2D { public class SpriteRenderer : MonoBehaviour {} public class SpriteAnimation : MonoBehaviour {} public class SpriteAnimationState {} public class SpriteGroup {} }
public class AnimationItem {} public class GooglePurchase {} public class GoogleSkuInfo {} public class GoogleIAB {}
namespace UnityEngine { public class GUIContent {} public static class GUI {} }
