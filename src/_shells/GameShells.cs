// Temporary shells (scaffold only): the game's own missing classes.
using UnityEngine;
public class BaseSpriteAdapter : MonoBehaviour { public virtual Color color {get;set;} public virtual float alpha {get;set;} }
public class BaseSlicedSpriteAdapter : BaseSpriteAdapter { public virtual Vector2 dimensions {get;set;} }
public class BaseLabelAdapter : MonoBehaviour { public virtual string text {get;set;} public virtual Vector2 relativeSize {get;set;} public virtual Vector2 totalLocalSize {get;set;} public virtual float fontSize {get;set;} }
public class BaseTextureAdapter : MonoBehaviour { public virtual Texture mainTexture {get;set;} }
public class VertextColorSetter : MonoBehaviour {}
public class TelretoSimpleTexture : MonoBehaviour {}
public class TextIntCache : MonoBehaviour {}
public class TelretoTween : MonoBehaviour {}
public class TelretoSwap : MonoBehaviour {}
public class InGameTutorialManager : MonoBehaviour {}
namespace Telreto.FxR.GUI { public class HUDController : MonoBehaviour {} }
namespace Telreto.FxR { public class TextManager {} }
namespace Telreto.FxR.Common { public class MemoryKeyValueCache { public delegate void DataChanged(System.Collections.Hashtable a, System.Collections.Hashtable b);} }
