
using UnityEngine;


namespace Telreto.FxR.Util
{
    /// <summary>
    /// Sends _methodName to _target when the app resumes after a pause longer than _invokeTime, in
    /// the units of TimeUtil.UnixTimeNow.
    /// </summary>
    public class PauseTimer : MonoBehaviour
    {
        [SerializeField]
        private GameObject _target;

        [SerializeField]
        private string _methodName;

        [SerializeField]
        private double _invokeTime;

        [SerializeField]
        private double _pausedTime;

        public void OnApplicationPause(bool pause)
        {
            double currentTime = TimeUtil.UnixTimeNow();

            if(pause)
            {
                _pausedTime = currentTime;
            }
            else
            {                        
                // On a resume with no recorded pause, _pausedTime keeps its serialized value.
                if(currentTime - _pausedTime > _invokeTime)
                {
                    _target.SendMessage(_methodName);
                }
            }            
        }
    }
}
