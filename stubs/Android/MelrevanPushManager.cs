// Stand-in for the push Android plug-in (Java class MelrevanPushManager) that MelreVanPushManager calls.
// Nothing registers for push here, so the push id is empty.
using UnityEngine;

namespace AndroidPlugins
{
    [JavaClass("MelrevanPushManager")]
    public class MelrevanPushManager
    {
        static MelrevanPushManager instance;

        public static MelrevanPushManager getInstance()
        {
            if (instance == null)
                instance = new MelrevanPushManager();
            return instance;
        }

        public void InitPushManager()
        {
        }

        public string GetPushID()
        {
            return string.Empty;
        }
    }
}
