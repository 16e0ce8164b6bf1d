// Stand-in for the EasyMotion2D sprite-animation plug-in: SpriteGroup, a set of named sprite frames (kept on a
// prefab asset), and Sprite, one frame of it.
using System;
using UnityEngine;

namespace EasyMotion2D
{
    public class SpriteGroup : MonoBehaviour
    {
        public Sprite[] frames = new Sprite[0];
    }

    [Serializable]
    public class Sprite
    {
        public string name = "";
    }
}
