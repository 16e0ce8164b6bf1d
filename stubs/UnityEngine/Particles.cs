// Stand-in for the Unity engine: the legacy particle components, ParticleEmitter and ParticleRenderer. They hold
// what is set and emit and draw nothing.
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        [SerializeField] float m_MaxEnergy = 5f;

        /// <summary>Longest lifetime of a particle, in seconds.</summary>
        public float maxEnergy { get { return m_MaxEnergy; } set { m_MaxEnergy = value; } }
    }

    public class ParticleRenderer : Renderer { }
}
