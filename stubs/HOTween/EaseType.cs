// Stand-in for the HOTween tween engine: EaseType, the easing curves the game names, and LoopType, how a looped
// tween repeats.
namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseInQuad,
        EaseOutQuad,
        EaseInOutQuad,
        EaseOutCirc,
        EaseOutElastic
    }

    public enum LoopType
    {
        /// <summary>Each loop starts again from the start value.</summary>
        Restart,
        /// <summary>Loops go forward and back in turn.</summary>
        Yoyo
    }
}
