// Temporary shells (scaffold only): the UI kit, replaced by stubs/NGUI.
using UnityEngine;
public class UILabel2 : MonoBehaviour {}
public class UISprite : MonoBehaviour {}
public class UIAtlas : MonoBehaviour {}
public class UITexture : MonoBehaviour {}
public class UISlicedSprite : MonoBehaviour {}
public class UISlider : MonoBehaviour {}
public class UIPanel : MonoBehaviour {}
public class UIListLazy : MonoBehaviour {}
public class UIDraggablePanel : MonoBehaviour {}
public class UIButtonMessage : MonoBehaviour {}
public class UIPopupList2 : MonoBehaviour {}
public class UIRoot : MonoBehaviour {}
public class UIInput2 : MonoBehaviour {}
public class UIPanelClipAreaWidthStrech : MonoBehaviour {}
public class UIDraggablePanelForLazy : MonoBehaviour {}
public class UICenterSystemForLazy : MonoBehaviour {}
public class UICenterSystem : MonoBehaviour {}
public class UIButton : MonoBehaviour {}
public class UIAnchor : MonoBehaviour {}
public class UIAnchorByPixel : MonoBehaviour {}
public class HUDGauge : MonoBehaviour {}
public class HUDCarrier : MonoBehaviour {}
public class UIGrid : MonoBehaviour { public enum Arrangement {Horizontal} }
public class HUD : MonoBehaviour { public GameObject targetObject; /* game helper: temporary member */ protected virtual void LateUpdate(){} protected virtual void ApplyPosition(){} }
