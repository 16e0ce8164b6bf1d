// Stand-in for the EasyMotion2D sprite-animation plug-in: SpriteRenderer, which draws the sprites attached to it
// through the object's mesh renderer, and SpriteTransform, one attached sprite with its overrides. It holds what
// is set and draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EasyMotion2D
{
    public class SpriteRenderer : MonoBehaviour
    {
        [SerializeField] bool m_Visible = true;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_LocalRotation;
        [SerializeField] List<SpriteTransform> m_Sprites = new List<SpriteTransform>();
        readonly Dictionary<Texture, Texture> replaceTextures = new Dictionary<Texture, Texture>();

        public bool visible { get { return m_Visible; } set { m_Visible = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }

        /// <summary>Rotation of the drawn sprites in degrees.</summary>
        public float localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }

        void Awake()
        {
            // The plug-in draws through a mesh renderer on the same object, which callers reach as `renderer`.
            if (GetComponent<Renderer>() == null) gameObject.AddComponent<MeshRenderer>();
        }

        public void Clear()
        {
            m_Sprites.Clear();
        }

        public SpriteTransform AttachSprite(Sprite sprite)
        {
            var st = new SpriteTransform { name = sprite != null ? sprite.name : "", sprite = sprite };
            m_Sprites.Add(st);
            return st;
        }

        public int GetAttachSpriteCount()
        {
            return m_Sprites.Count;
        }

        public SpriteTransform GetSpriteTransform(int index)
        {
            return index >= 0 && index < m_Sprites.Count ? m_Sprites[index] : null;
        }

        /// <summary>Draws replacement wherever the sprites use the texture original.</summary>
        public void AddReplaceTexture(Texture original, Texture replacement)
        {
            if (original == null) return;
            replaceTextures[original] = replacement;
        }
    }

    [Serializable]
    public class SpriteTransform
    {
        public string name = "";
        [SerializeField] internal Sprite sprite;
        public Sprite overrideSprite;
        public bool useOverrideVisible;
        public bool overrideVisible;
    }
}
