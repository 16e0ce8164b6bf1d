/*
 * Popup shown after training that displays an actor's level, attack and speed before and after.
 * Init fills three fixed captions from TextManager, and SetType decides which buttons stay
 * visible. SetPrevActor fills one bundle from a TemporalActorInfo, and SetNowActor fills the other
 * from an ActorModel. SetNowActor also sets the actor's name, rank icon and a name color chosen by
 * rank from ColorSet.
 */
using System;
using UnityEngine;
using Telreto.FxR.GUI;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class TrainResultView : PopupView
    {
        [SerializeField]
        private Transform retrainButton;

        [SerializeField]
        private PrevBundle prevBundle;

        [SerializeField]
        private NowBundle nowBundle;

        [SerializeField]
        private ColorSet colorSet;

        [SerializeField]
        private UISprite rank;

        [SerializeField]
        private UILabel2 actorName;

        [SerializeField]
        private UILabel2 labelRetrain;

        [SerializeField]
        private UILabel2 labelAttack;

        [SerializeField]
        private UILabel2 labelSpeed;

        public override void Init()
        {
            base.Init();

            // The captions are set only when all three labels are assigned; otherwise none of them
            // is set.
            if (labelRetrain != null && labelAttack != null && labelSpeed != null)
            {
                labelRetrain.text = TextManager.Instance["Inventory.Train.NextTrain"];
                labelAttack.text = TextManager.Instance["Inventory.Train.Attack"];
                labelSpeed.text = TextManager.Instance["Inventory.Train.Speed"];
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetType(TrainPopupEntityMetaData.TrainResultType type)
        {
            // OK hides the retrain button, and RETRAIN hides every entry in okayButtons. Any other
            // type leaves all buttons as they are.
            switch (type)
            {
                case TrainPopupEntityMetaData.TrainResultType.OK:
                    retrainButton.gameObject.SetActive(false);
                    break;
                case TrainPopupEntityMetaData.TrainResultType.RETRAIN:
                    foreach (Transform button in okayButtons)
                    {
                        button.gameObject.SetActive(false);
                    }
                    break;
                default:
                    break;
            }
        }

        public void SetPrevActor(TemporalActorInfo prevActor)
        {
            prevBundle.SetLevelAttackSpeed(prevActor);
        }

        public void SetNowActor(ActorModel actor)
        {
            nowBundle.SetLevelAttackSpeed(actor);
            // The display name is looked up with the key "Hero." + Id + ".Name".
            actorName.text = TextManager.Instance["Hero." + actor.Id + ".Name"];
            // The rank is lowercased for the sprite name, so rank "S" selects "common_rank_s".
            rank.spriteName = "common_rank_" + actor.Rank.ToLower();

            // GetColor uppercases the rank again before turning it into a list index.
            actorName.color = colorSet.GetColor(actor.Rank.ToLower());
        }

        [Serializable]
        private class PrevBundle
        {
            [SerializeField]
            private UILabel2 level;

            [SerializeField]
            private UILabel2 attack;

            [SerializeField]
            private UILabel2 speed;

            public void SetLevelAttackSpeed(TemporalActorInfo prev)
            {
                level.text = string.Format("Lv.{0}", prev.Level);
                // Stats are shown as whole numbers. For a floating-point value, Convert.ToInt32
                // rounds to the nearest integer with ties going to even, so 12.5 is shown as 12.
                attack.text = Convert.ToInt32(prev.Attack).ToString();
                speed.text = Convert.ToInt32(prev.Speed).ToString();
            }
        }

        [Serializable]
        private class NowBundle
        {
            [SerializeField]
            private UILabel2 level;

            [SerializeField]
            private UILabel2 attack;

            [SerializeField]
            private UILabel2 speed;

            public void SetLevelAttackSpeed(ActorModel now)
            {
                level.text = string.Format("Lv.{0}", now.Level);
                attack.text = Convert.ToInt32(now.Attack).ToString();
                speed.text = Convert.ToInt32(now.Speed).ToString();
            }
        }

        [Serializable]
        private class ColorSet
        {
            [SerializeField]
            private List<Color> RankColor;

            /// <summary>
            /// An empty RankColor list returns fully transparent black. Otherwise the index from
            /// ModelUtil.ToIntRank must be below the list count, or the indexer throws.
            /// </summary>
            public Color GetColor(string rank)
            {
                if (RankColor.Count != 0)
                {

                    return RankColor[ModelUtil.ToIntRank(rank.ToUpper())];
                }
                else
                {
                    return new Color(0f, 0f, 0f, 0f);
                }
            }
        }
    }
}
