/*
 * Shows a short-lived alarm popup. Init copies the optional title, message, type, rank and
 * character values from the metadata into the view. It then starts a coroutine that counts down a
 * three-second lifetime and fades the panel during the last second. At the end the coroutine hides
 * the view and runs the End_Action callback, if one was given.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


namespace Telreto.FxR.GUI
{
    public class AlarmPopupController : ControllerBase
    {
        public enum ALARM_TYPE
        {
            QUEST,  
            ACHIEVEMENT,
            SERVER,
        }

        private AlarmPopupView alarmPopupView;
        private Action _endAction;
    
        /// <summary>
        /// Seconds of display left. Init sets it to 3.0 and PopupAutoDestroy lowers it.
        /// </summary>
        private float LifeTime;
    
        private void Start()
        {
        }
    
        #region PopController Functions

        public override void Init(EntityMetaData metaData)
        {
            base.Init (metaData);
            alarmPopupView = view as AlarmPopupView;

            if (metaData["title"] != null) {
                alarmPopupView.setTitle (metaData["title"] as string); 
            }

            if (metaData["msg"] != null) {
                alarmPopupView.setMessage(metaData["msg"] as string); 
            }

            if (metaData["type"] != null)
            {
                alarmPopupView.setType((AlarmPopupController.ALARM_TYPE)((int)metaData["type"]));
            }

            if (metaData["rank"] != null)
            {
                alarmPopupView.setAngle(metaData["rank"] as string);
            }

            if (metaData["charId"] != null)
            {
                alarmPopupView.setCharacter(metaData["charId"] as string);
            }
            
            // StartCoroutine runs the coroutine up to its first yield straight away. Since 3.0 is
            // not below 1.0, that first pass only decrements and yields, so _endAction is already
            // assigned when the coroutine later reads it.
            LifeTime = 3.0f;
            StartCoroutine ("PopupAutoDestroy");
            _endAction = metaData["End_Action"] as Action;
        }
    
        private void Update()
        {
            
        }

        /// <summary>
        /// Each step subtracts 0.01 and waits at least 0.01 s, giving about 300 steps. From roughly
        /// step 201, once LifeTime drops under 1.0, each step also lowers the panel alpha. A false
        /// return from discountPanelAlpha ends the loop early.
        /// </summary>
        private System.Collections.IEnumerator PopupAutoDestroy()
        {            
            while(LifeTime > 0)
            {
                bool ret = false;
                LifeTime -= 0.01f;
                if(LifeTime < 1.0)
                {
                    ret = alarmPopupView.discountPanelAlpha();
                    if (ret == false)
                        break ;

                }

                yield return new WaitForSeconds (0.01f);
            }

            // Without an end action, the view is not hidden here.
            if (_endAction != null)
            {
                alarmPopupView.viewOff();
                _endAction();   
            }
        }
        #endregion
    }


}
