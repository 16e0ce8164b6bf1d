// Stand-in for the Unity engine: enums the scripts name on their own: WrapMode (how an animation ends) and
// SystemLanguage (a device language).
namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public enum SystemLanguage { Chinese = 6, Korean = 23 }
}
