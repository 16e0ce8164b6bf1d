/*
 * Moves a bat by setting its vertical speed each movement step to a cosine wave of the configured
 * amplitude and period. When its height falls below 4, it gets full amplitude and the wave
 * restarts.
 */
namespace AssemblyCSharp
{
    using UnityEngine;

    public class AIBat : AIAvoidSuicide
    {
        [SerializeField] private float period;
        [SerializeField] private float amplitude;
        private float timeCount = 0;

        public AIBat() { }

        protected override void StartAI()
        {
            base.StartAI();
            RunningAI();
        }

        protected override void RunningAI()
        {
            base.RunningAI();
        }

        protected override void StopAI()
        {
            base.StopAI();
        }

        protected override void Update()
        {
            base.Update();
        }

        protected override void ApplyMovement()
        {
            base.ApplyMovement();

            if (timeCount >= period)
            {
                timeCount = 0;
            }

            // With period 2: timeCount 0.5 gives cos(π/2) = 0, so no vertical speed at a quarter
            // period, and timeCount 0 gives the full amplitude.
            physics.YSpeed = amplitude * Mathf.Cos(timeCount / period * Mathf.PI * 2);

            if (physics.transform.position.y < 4)
            {
                physics.YSpeed = amplitude;
                timeCount = 0;
            }

            timeCount += Time.deltaTime;
        }
    }
}
