/*
 * Gates a result scene behind a one-second delay and a single accepted press. After the delay, the
 * first OnAcceptButtonPressed hides scene1, destroys any tutorial award object, opens the result
 * page and sets isSecond, so later presses do nothing. When a tutorial award exists, Init also
 * adds OnAcceptButtonPressed to a private event, which OnDestroy removes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.GUI;
using Telreto.FxR.Api;
using System;

namespace Telreto.FxR.GUI
{
    public class ResultController : ControllerBase
    {
        [SerializeField]
        private GameObject scene1;

        [SerializeField]
        private string resultPopupPath;

        [SerializeField]
        private string popupPath;

        /// <summary>
        /// isEnabled stays false until EnablerCoroutine's one-second wait ends. isSecond is set
        /// once the first press has been handled.
        /// </summary>
        private bool isEnabled;
        private bool isSecond;

        private event Action OnAcceptButtonPressedEvent;

        private void Start()
        {
            
        }

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);   

            StartCoroutine(EnablerCoroutine());  //씬이 바로 로드 끝나고 출력되는 문제를 방지

            if(ModelManager.Instance.GamePlayStorage.TutorialAward != null)
            {
                OnAcceptButtonPressedEvent += OnAcceptButtonPressed;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            OnAcceptButtonPressedEvent -= OnAcceptButtonPressed;
            
        }

        private IEnumerator EnablerCoroutine()
        {
            yield return new WaitForSeconds(1f);
            this.isEnabled = true;
        }

        public void OnAcceptButtonPressed()
        {
            if (this.isEnabled == false) return;
            
            if(this.isSecond){
            }else{
                this.StartCoroutine(this.EnablerCoroutine());
				scene1.SetActive(false);
                DestroyWorldModel();
                GUIController.Instance.OpenEntityPage(resultPopupPath, null);
                this.isSecond = true;
            }
        }

        /// <summary>
        /// Destroys the award's GameObject and nulls the stored reference, so a repeat call does
        /// nothing.
        /// </summary>
        private void DestroyWorldModel()
        {
            if(ModelManager.Instance.GamePlayStorage.TutorialAward != null)
            {
                GameObject.Destroy(ModelManager.Instance.GamePlayStorage.TutorialAward.gameObject);
                ModelManager.Instance.GamePlayStorage.TutorialAward = null;
            }
        }
    }
}
