
/*
 * Calls a named method on a target object when the app resumes after a pause longer than
 * _invokeTime. Pause and resume times come from TimeUtil.UnixTimeNow, and the call goes out
 * through SendMessage.
 */
using UnityEngine;


namespace Telreto.FxR.Util
{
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

        private bool _pauseRecorded;

        public void OnApplicationPause(bool pause)
        {
            // With _invokeTime 300, a pause at 1000 and a resume at 1400 differ by 400, so the
            // message is sent. A resume at 1200 sends nothing.
            double currentTime = TimeUtil.UnixTimeNow();

            if(pause)
            {
                _pausedTime = currentTime;
                _pauseRecorded = true;
            }
            else
            {                        
                // A resume with no recorded pause, such as the one at startup, sends nothing.
                if(_pauseRecorded && currentTime - _pausedTime > _invokeTime)
                {
                    // SendMessage calls the method by name on every component of the target
                    // object.
                    _target.SendMessage(_methodName);
                }
            }            
        }
    }
}
