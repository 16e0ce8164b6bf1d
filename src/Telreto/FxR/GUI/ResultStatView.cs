/*
 * Drives the end-of-game result screen. It reads this run's result and the stored records from
 * ModelManager, writes localized text from TextManager into grouped inspector widgets, and builds
 * a running total score as each category is revealed. Init must run first: it fetches the
 * controller, sets fixed labels, and hooks each counting label so that passing a previous record
 * calls SetNew. SetMiddleAndBottomScores reveals the categories on a timed coroutine, and
 * SkipAndShowImmediately stops it and runs every step at once. Per-step flags keep each score from
 * being added to the total twice, and every change to CumulatedScore rewrites the top labels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;

using Holoville.HOTween;

namespace Telreto.FxR.GUI{
    /// <summary>
    /// Each reveal step either adds to CumulatedScore (kill, combo, distance, score bonus) or only
    /// rewrites ruby labels, which never feed the total.
    /// </summary>
    public class ResultStatView : ViewBase {
        /// <summary>
        /// Keys used by SetNew and by the newer table to pick which "new" marker and record label
        /// to update.
        /// </summary>
        public enum ScoreType{
            Ruby,
            Kill,
            Distance,
            Combo,
            Score
        }

        [SerializeField] UILabel2 ribbonLabel;
        [SerializeField] ResultTopStat resultTop;
        [SerializeField] ResultMiddleStat resultMid;
        [SerializeField] ResultBottomStat resultBot;
        [SerializeField] GUIFirework firework;
        [SerializeField] UISprite NormalRibbon;
        [SerializeField] UISprite HellRibbon;
        [SerializeField] GameObject Normal_ReStartBtn;
        [SerializeField] GameObject Hell_ReStartBtn;
        [SerializeField] UILabel2 NormalReStartBtnText;
        [SerializeField] UILabel2 Hell_ReStartBtnText;
        [SerializeField] UILabel2 WeiboBoastText;
        [SerializeField] GameObject WeChatButton;
        [SerializeField] UILabel2 WeChatBoastText;
        [SerializeField] GameObject WeiboButton;
        

        ResultStatController resultStatController;

        /// <summary>
        /// Flags per category; SkipAndShowImmediately calls SetNew for every key whose flag is
        /// true, and a missing key is simply not replayed.
        /// </summary>
        Dictionary<ScoreType, bool> newer = new Dictionary<ScoreType, bool>();
        public Dictionary<ScoreType, bool> Newer{
            get { return newer; }
        }

        long cumulatedScore;
        /// <summary>
        /// The setter calls SetTopScores, so each "+=" from a reveal step immediately rewrites the
        /// total label, e.g. kill 300 then combo 2000 shows 300, then 2300.
        /// </summary>
        public long CumulatedScore{
            get { return cumulatedScore; }
            set {
                cumulatedScore = value;
                SetTopScores();
            }
        }
        /// <summary>
        /// Must run before any reveal step, since SetNew reads resultStatController and the events
        /// registered here call it.
        /// </summary>
        public override void Init() {
            base.Init();
            resultStatController = controller as ResultStatController;
            InitLabels();

            // The previous-record values are passed by value, so the comparisons use the
            // controller's values as they are at Init; later changes to them are not seen.
            resultTop.AddEvent(resultStatController.prvScore, () => SetNew(ScoreType.Score));
            resultMid.AddEvent(resultStatController.prvDistance, () => SetNew(ScoreType.Distance), resultStatController.prvKill, () => SetNew(ScoreType.Kill), resultStatController.prvCombo, () => SetNew(ScoreType.Combo));
            resultBot.AddEvent(resultStatController.prvRuby, () => SetNew(ScoreType.Ruby));

            // Both gift value labels are filled with the fixed value 15.
            resultBot.setGiftPoint(15,15);
            // The hell flag picks which ribbon sprite is active; exactly one of the two is shown.
            if(ModelManager.Instance.SettingStorage.hellModeActive){
                NormalRibbon.gameObject.SetActive(false);
                HellRibbon.gameObject.SetActive(true);
            } else {
                NormalRibbon.gameObject.SetActive(true);
                HellRibbon.gameObject.SetActive(false);
            }
            //インスト後、初めてゲームにチャレンジする時だけ、もう一回ボタンを表示しない。
            if(ModelManager.Instance.SettingStorage.UserRecord.NormalPlayCount == 1 && ModelManager.Instance.SettingStorage.UserRecord.HellPlayCount == 0){
                Normal_ReStartBtn.SetActive(false);
            } else {
                Normal_ReStartBtn.SetActive(true);
            }
        }   
        
        /// <summary>
        /// Each RemoveEvent assigns null to animateTextChanged, which drops every handler on those
        /// labels, not only the ones added in Init.
        /// </summary>
        protected override void OnDestroy (){
            resultTop.RemoveEvent();
            resultMid.RemoveEvent();
            resultBot.RemoveEvent();
        }
        
        /// <summary>
        /// Both boast labels use the same text key; only the Weibo button is activated here.
        /// </summary>
        void InitLabels() {
            ribbonLabel.text = TextManager.Instance["GameResult.Result"];
            NormalReStartBtnText.text = TextManager.Instance["BottomBar.StartGameLabel"];
            WeiboBoastText.text = TextManager.Instance["GameResult.WeiboBoast"];
            WeChatBoastText.text = TextManager.Instance["GameResult.WeiboBoast"];
                WeiboButton.SetActive(true);

            resultTop.SetStableLabels();
            resultMid.SetStableLabels();
            resultBot.SetStableLabels();

        }

        /// <summary>
        /// Rewrites both top labels on every call, so existScore goes back to the stored high-score
        /// text each time CumulatedScore changes, including after SetNew has written the
        /// previous-record text there.
        /// </summary>
        public void SetTopScores(){
            resultTop.totalScore.text = CumulatedScore.ToString();
            resultTop.existScore.text = string.Format(TextManager.Instance["GameResult.ExistHighScore"] , ModelManager.Instance.UserDataStorage.Score.ToString());
        }

        public void SetMiddleAndBottomScores(){
            StartCoroutine(MiddleAndBottomAniCoroutine());
        }

        /// <summary>
        /// Order matters: kill, combo and distance must be added before SetScoreAdd, which
        /// multiplies the total built so far. Five 1.5 s waits and three 0.5 s waits put
        /// SetRubyAddItem 9 s after the start.
        /// </summary>
        IEnumerator MiddleAndBottomAniCoroutine()
        {
            SetKillScore();
            yield return new WaitForSeconds(1.5f);
            SetCombo();
            yield return new WaitForSeconds(1.5f);
            SetDistance();
            yield return new WaitForSeconds(1.5f);
            SetScoreAdd();
            yield return new WaitForSeconds(1.5f);
            SetRuby();
            yield return new WaitForSeconds(1.5f);
            SetRubyPlusText();
            yield return new WaitForSeconds(0.5f);
            SetRubyPlusValue();
            yield return new WaitForSeconds(0.5f);
            SetRubyPlusItem();
            yield return new WaitForSeconds(0.5f);
            SetRubyAddItem();
        }

        /// <summary>
        /// StopAllCoroutines halts the timed reveal and any other coroutine on this behaviour.
        /// Steps that already ran return early through their flags, so nothing is added to the
        /// total twice.
        /// </summary>
        public void SkipAndShowImmediately(){
            StopAllCoroutines();

            SetKillScore();
            SetCombo();
            SetDistance();
            SetScoreAdd();
            SetRuby();
            SetRubyPlusText();
            SetRubyPlusValue();
            SetRubyPlusItem();
            // SetRubyAddItem has no flag, but it only overwrites labels from stored values, so
            // running it again gives the same text.
            SetRubyAddItem();
            foreach(ScoreType key in newer.Keys){
                if(newer[key]){
                    SetNew(key);
                }
            }

            // Ends the number count-up animations so the labels jump to their final values;
            // GetComponentsInChildren without an argument only finds components on active objects.
            foreach(TelretoCountUp countup in GetComponentsInChildren<TelretoCountUp>()){
                countup.StopAnimateNumber();
            }
        }
        
        /// <summary>
        /// One-shot guards for the reveal steps; nothing in this class resets them, so each step
        /// takes effect at most once per instance.
        /// </summary>
        bool killScoreShown = false;
        bool comboScoreShown = false;
        bool distanceShown = false;
        bool scoreAddShown = false;
        bool rubyShown = false;
        bool rubyPlusTextShown = false;
        bool rubyPlusValueShown = false;
        bool rubyplusItemShown = false;
        /// <summary>
        /// Keeps the new-record sound, blink and firework to a single play, even though the score
        /// label's handler can call SetNew(Score) on every count-up tick.
        /// </summary>
        bool newRecordAniPlayed = false;

        /// <summary>
        /// The record label shows the normal or hell high kill count; the value label and the total
        /// both use this run's killScore.
        /// </summary>
        void SetKillScore(){
            if(killScoreShown)return;

            killScoreShown = true;

            //「ハイ:0」を設定
            if(ModelManager.Instance.SettingStorage.hellModeActive){
                resultMid.recKill.text = string.Format(TextManager.Instance["GameResult.High"] , ModelManager.Instance.SettingStorage.UserRecord.Highkill_hell.ToString());
            }else{
                resultMid.recKill.text = string.Format(TextManager.Instance["GameResult.High"] , ModelManager.Instance.SettingStorage.UserRecord.Highkill.ToString());
            }

            //GamePlayStorageをもとに今回の結果を計算
            resultMid.valKill.text = string.Format("{0}" , ModelManager.Instance.GamePlayStorage.CurrentGameResult.killScore.ToString());

            // **トータルスコアに加算**
            CumulatedScore += ModelManager.Instance.GamePlayStorage.CurrentGameResult.killScore;
        }

        /// <summary>
        /// Combo values are shown divided by 1000 while the full comboScore goes into the total,
        /// e.g. comboScore 25000 shows as 25 but adds 25000. The two branches differ only in which
        /// high-combo record is shown.
        /// </summary>
        void SetCombo(){
            if(comboScoreShown)return;

            comboScoreShown = true;

            resultMid.ComboBox.SetActive(true);

            //「ハイ:0」を設定
            if(ModelManager.Instance.SettingStorage.hellModeActive){
                resultMid.recCombo.text = string.Format(TextManager.Instance["GameResult.High"] , (ModelManager.Instance.SettingStorage.UserRecord.Highcombo_hell / 1000).ToString());
                //GamePlayStorageをもとに今回の結果を計算
                resultMid.valCombo.text = string.Format("{0}" , (ModelManager.Instance.GamePlayStorage.CurrentGameResult.comboScore / 1000).ToString());
            }else{
                resultMid.recCombo.text = string.Format(TextManager.Instance["GameResult.High"] , (ModelManager.Instance.SettingStorage.UserRecord.Highcombo / 1000).ToString());
                resultMid.valCombo.text = string.Format("{0}" , (ModelManager.Instance.GamePlayStorage.CurrentGameResult.comboScore / 1000).ToString());
            }

            // **トータルスコアに加算**
            CumulatedScore += ModelManager.Instance.GamePlayStorage.CurrentGameResult.comboScore;
        }

        /// <summary>
        /// A cumulative distance above 9999 is shown in thousands with a "k" suffix using integer
        /// division, e.g. 12345 becomes "12k" while 9999 stays "9999". The run and high distances
        /// are shown divided by 10 with "m" appended, while the full distanceScore is added to the
        /// total in both modes.
        /// </summary>
        void SetDistance(){
            if(distanceShown)return;
            int cumulationDistance = 0;
            if(ModelManager.Instance.SettingStorage.hellModeActive){
                cumulationDistance = ModelManager.Instance.SettingStorage.UserRecord.Cumuldistance_hell;
            }else{
                cumulationDistance = ModelManager.Instance.SettingStorage.UserRecord.Cumuldistance;
            }
            string splitterCumulationDistance = null;
            if(9999 < cumulationDistance){
                splitterCumulationDistance = (cumulationDistance/1000) + "k";
            }else{
                splitterCumulationDistance = cumulationDistance.ToString();
            }

            distanceShown = true;

            resultMid.DistanceBox.SetActive(true);

            //「ハイ:0」を設定
            resultMid.cumulDistance.text = string.Format(TextManager.Instance["GameResult.Cumul"]+ "m" , (splitterCumulationDistance));
            if(ModelManager.Instance.SettingStorage.hellModeActive){
                resultMid.valDistance.text = string.Format("{0}m" , (ModelManager.Instance.GamePlayStorage.CurrentGameResult.distanceScore/10).ToString());
                resultMid.recDistance.text = string.Format(TextManager.Instance["GameResult.High"]+ "m" , (ModelManager.Instance.SettingStorage.UserRecord.Highdistance_hell/10).ToString());
                // **トータルスコアに加算**
                CumulatedScore += ModelManager.Instance.GamePlayStorage.CurrentGameResult.distanceScore;
            } else {
                //GamePlayStorageをもとに今回の結果を計算
                resultMid.valDistance.text = string.Format("{0}m" , (ModelManager.Instance.GamePlayStorage.CurrentGameResult.distanceScore/10).ToString());
                resultMid.recDistance.text = string.Format(TextManager.Instance["GameResult.High"]+ "m" , (ModelManager.Instance.SettingStorage.UserRecord.Highdistance/10).ToString());
                // **トータルスコアに加算**
                CumulatedScore += ModelManager.Instance.GamePlayStorage.CurrentGameResult.distanceScore;
            }
        }

        /// <summary>
        /// The bonus rate is the level upgrade plus the achievement upgrade, applied to the total
        /// so far (kill + combo + distance) and truncated to long. For example, a total of 10000 at
        /// rate 0.15 gives +1500 and a new total of 11500.
        /// </summary>
        void SetScoreAdd(){
            if(scoreAddShown)return;
            scoreAddShown = true;

            float BonusValue = (float)ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByLevel("Score", ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelScore);
            BonusValue += ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByAchievement("Score");
            long ScoreBonus = (long)(CumulatedScore * BonusValue);
            string ScoreText = TextManager.Instance["GameResult.ScorePlus"] + " +" + ScoreBonus.ToString();
            resultTop.scoreAddValue.text = ScoreText;
            resultTop.scoreAddIcon.SetActive(true);

            // **トータルスコアに加算**
            CumulatedScore += ScoreBonus;
        }

        /// <summary>
        /// Shows the stored cumulative rubies for the active mode and this run's rubyScore; rubies
        /// are never added to CumulatedScore.
        /// </summary>
        void SetRuby(){
            if(rubyShown)return;

            rubyShown = true;

            if(ModelManager.Instance.SettingStorage.hellModeActive){
                resultBot.cumulRuby.text = string.Format(TextManager.Instance["GameResult.Cumul"] , ModelManager.Instance.SettingStorage.UserRecord.CumulRuby_hell.ToString());
            }else{
                resultBot.cumulRuby.text = string.Format(TextManager.Instance["GameResult.Cumul"] , ModelManager.Instance.SettingStorage.UserRecord.CumulRuby.ToString());
            }

            //GamePlayStorageをもとに今回の結果を計算
            resultBot.valueRuby.text = string.Format("{0}" , ModelManager.Instance.GamePlayStorage.CurrentGameResult.rubyScore.ToString());

        
        }

        /// <summary>
        /// Does nothing unless the ruby-plus item was applied; in that case the flag stays false
        /// and later calls also return early. The bonus shown is half the run's rubies with integer
        /// division, e.g. 45 shows "+22".
        /// </summary>
        void SetRubyPlusText(){
            if(rubyPlusTextShown || !ModelManager.Instance.GamePlayStorage.RubyplusItemApply) return;
            rubyPlusTextShown= true;

            resultBot.lableRubyItem.text = TextManager.Instance["GameResult.RubyPlusItem"] + " +" + (ModelManager.Instance.GamePlayStorage.CurrentGameResult.rubyScore /2 );
            resultBot.lableRubyItem.gameObject.SetActive(true);
            resultBot.rubyItemIcon.SetActive(true);
        }
        void SetRubyPlusValue() {
            if(rubyPlusValueShown || !ModelManager.Instance.GamePlayStorage.RubyplusItemApply) return;
        }
        IEnumerator rubyplusValueActiveOff() {
			yield return new WaitForSeconds(1.2f);
			resultBot.rubyItemValue.gameObject.SetActive(false);
        }

        /// <summary>
        /// Adds the item's half bonus to both ruby labels, overwriting what SetRuby wrote. For
        /// example, rubyScore 40 gives +20: the run value shows 60 and the cumulative shows stored
        /// cumulative + 20.
        /// </summary>
        void SetRubyPlusItem(){
            if(rubyplusItemShown || !ModelManager.Instance.GamePlayStorage.RubyplusItemApply) return;
            rubyplusItemShown= true;

            long RubyPlusItemAdd = ModelManager.Instance.GamePlayStorage.CurrentGameResult.rubyScore/2;

            int totalRuby = ModelManager.Instance.SettingStorage.hellModeActive ? ModelManager.Instance.SettingStorage.UserRecord.CumulRuby_hell : ModelManager.Instance.SettingStorage.UserRecord.CumulRuby ;
            totalRuby += (int)RubyPlusItemAdd;
            resultBot.cumulRuby.text = string.Format(TextManager.Instance["GameResult.Cumul"], totalRuby.ToString());

            long totalRun = ModelManager.Instance.GamePlayStorage.CurrentGameResult.rubyScore + RubyPlusItemAdd;
            resultBot.valueRuby.text = string.Format("{0}" , totalRun.ToString());
        }

        /// <summary>
        /// Final ruby step. The base is rubyScore plus half of it when the item applied. The level
        /// and achievement upgrade rate is applied to that base, and both ruby labels are
        /// overwritten. For example, 40 rubies with the item and rate 0.1: base 60, bonus 6, value
        /// 66, cumulative + 26.
        /// </summary>
        void SetRubyAddItem(){

            long totalRubyScore = ModelManager.Instance.GamePlayStorage.CurrentGameResult.rubyScore;
            long baseAddScore = 0;

            if(ModelManager.Instance.GamePlayStorage.RubyplusItemApply){
                //ルビーUPが適用され
                baseAddScore = ModelManager.Instance.GamePlayStorage.CurrentGameResult.rubyScore/2;
                totalRubyScore += baseAddScore;

                // Only the vertical offset is changed, moving the upgrade line down so it clears
                // the item line; the x offset is kept.
                resultBot.labelRubyUpgradeAnchor.relativeOffset = new Vector2(
                    resultBot.labelRubyUpgradeAnchor.relativeOffset.x,
                    -1.2f //行間を一行はずす。
                );
            }

            float BonusValue = (float)ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByLevel("Ruby", ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelRuby);
            BonusValue += ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByAchievement("Ruby");
            // The upgrade bonus is truncated toward zero by the cast, e.g. 60 × 0.15 = 9.0 gives 9
            // and 55 × 0.1 = 5.5 gives 5.
            long itemBonus = (long)(totalRubyScore * BonusValue);
            string itemText = TextManager.Instance["GameResult.RubyPlus"];
            itemText = itemText + " +" + itemBonus.ToString();
            resultBot.labelRubyUpgrade.text = itemText;
            resultBot.rubyUpgradeIcon.SetActive(true);

            int totalRubyValue = ModelManager.Instance.SettingStorage.hellModeActive ? ModelManager.Instance.SettingStorage.UserRecord.CumulRuby_hell : ModelManager.Instance.SettingStorage.UserRecord.CumulRuby ;
            totalRubyValue += (int)(baseAddScore + itemBonus);
            resultBot.cumulRuby.text = string.Format(TextManager.Instance["GameResult.Cumul"], totalRubyValue.ToString());

            long rubyWithBonus = totalRubyScore + itemBonus;
            resultBot.valueRuby.text = string.Format("{0}" , rubyWithBonus.ToString());
        }

        /// <summary>
        /// Writes the stored high-ruby record for the active mode; SetNew(Ruby) later replaces this
        /// text with the previous-record format.
        /// </summary>
        public void SetStableBotScores(){
            //ハイ:を設定
            if(ModelManager.Instance.SettingStorage.hellModeActive){
                resultBot.recordRuby.text = string.Format(TextManager.Instance["GameResult.High"] , ModelManager.Instance.SettingStorage.UserRecord.Highruby_hell.ToString());
            }else{
                resultBot.recordRuby.text = string.Format(TextManager.Instance["GameResult.High"] , ModelManager.Instance.SettingStorage.UserRecord.Highruby.ToString());
            }
        }

        /// <summary>
        /// Shows the stored cumulative rubies for the active mode before any run or bonus amounts
        /// are added; SetRuby, SetRubyPlusItem and SetRubyAddItem overwrite the same label later.
        /// </summary>
        public void SetPreCumulScores(){
            //累計:0を設定
            if(ModelManager.Instance.SettingStorage.hellModeActive){
                resultBot.cumulRuby.text = string.Format(TextManager.Instance["GameResult.Cumul"] , ModelManager.Instance.SettingStorage.UserRecord.CumulRuby_hell.ToString());
            }else{
                resultBot.cumulRuby.text = string.Format(TextManager.Instance["GameResult.Cumul"] , ModelManager.Instance.SettingStorage.UserRecord.CumulRuby.ToString());
            }

        }

        /// <summary>
        /// Called from the label handlers whenever a counted value passes its previous record, so
        /// it can run many times. The kill, ruby, distance and combo cases only set the same active
        /// state and text again, and the score case is guarded by newRecordAniPlayed. Each case
        /// switches the record label to the previous-record format.
        /// </summary>
        public void SetNew(ScoreType type){
            //prvを今回の値と比較して、今回の値への更際にnewを表示
            switch(type){
                case ScoreType.Kill :
                    resultMid.newKill.gameObject.SetActive(true);
                    resultMid.recKill.text = string.Format(TextManager.Instance["GameResult.ExistHigh"] , resultStatController.prvKill);
                    break;
                case ScoreType.Ruby :
                    resultBot.newRuby.gameObject.SetActive(true);
                    resultBot.recordRuby.text = string.Format(TextManager.Instance["GameResult.ExistHigh"] , resultStatController.prvRuby);
                    break;
                case ScoreType.Score :
                    if(!newRecordAniPlayed){
                            resultTop.newScore.gameObject.SetActive(true);
                            resultTop.topSign.spriteName = "pop_newscore";
                            resultTop.topSignLabel.text = string.Format(TextManager.Instance["GameResult.NewRecord"]);
                            resultTop.existScore.color = resultTop.newLabelColor;
                            resultTop.existScore.text = string.Format(TextManager.Instance["GameResult.ExistHigh"] , resultStatController.prvScore);
                            SoundController.Instance.PlayEffect(SoundType.SCORE_NEW_RECORD);
                        
                        resultTop.topBox.gameObject.SetActive(true);
                        resultTop.topBoxNew.gameObject.SetActive(true);

                        resultTop.topBox.alpha = 1f;
                        // topBox fades from 1 to 0 while topBoxNew fades from 0 to 1, each over
                        // 0.2 s for 5 yoyo loops, about 1 s in total. OnBlinkComplete then fixes
                        // the final state whatever alpha the loops end on.
                        HOTween.To(resultTop.topBox ,0.2f,new TweenParms().Prop("alpha", 0f).Loops(5,LoopType.Yoyo));
                        resultTop.topBoxNew.alpha = 0f;
                        HOTween.To(resultTop.topBoxNew ,0.2f,new TweenParms().Prop("alpha", 1f).Loops(5,LoopType.Yoyo).OnComplete(OnBlinkComplete));

                        // The firework is shown relative to this view's transform.
                        firework.ShowFirework(transform, "New_Record", true);
                        newRecordAniPlayed = true;
                        resultTop.existScore.color = resultTop.newLabelColor;
                        resultTop.scoreAddValue.color = resultTop.newLabelColor;
                    }
                    break;
                case ScoreType.Distance :
                    if(ModelManager.Instance.SettingStorage.hellModeActive) {
                        resultMid.newDistance_hell.gameObject.SetActive(true);
                    } else {
                        resultMid.newDistance.gameObject.SetActive(true);
                    }
                    resultMid.recDistance.text = string.Format(TextManager.Instance["GameResult.ExistHigh"] + "m" , resultStatController.prvDistance);
                    break;
                case ScoreType.Combo :
                    if(ModelManager.Instance.SettingStorage.hellModeActive) {
                        resultMid.newCombo_hell.gameObject.SetActive(true);
                    } else {
                        resultMid.newCombo.gameObject.SetActive(true);
                    }
                    resultMid.recCombo.text = string.Format(TextManager.Instance["GameResult.ExistHigh"] , resultStatController.prvCombo);
                    break;
            }
        }

        /// <summary>
        /// Leaves only the new-record box visible and fully opaque once the blink ends.
        /// </summary>
        void OnBlinkComplete(){
            resultTop.topBox.alpha = 0f;
            resultTop.topBoxNew.alpha = 1f;
            resultTop.topBox.gameObject.SetActive(false);
            resultTop.topBoxNew.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the normal combo multiplier label and shows the hell combo and hell run multiplier
        /// labels.
        /// </summary>
        public void SetMultiplicationLable(bool _Hellmode){
            resultMid.normalMultiplicationCombo.gameObject.SetActive(false);
            resultMid.hellMultiplicationCombo.gameObject.SetActive(true);
            resultMid.hellMultiplicationRun.gameObject.SetActive(true);
        }



        /// <summary>
        /// Inspector references for the top section: total score, high-score text, record boxes and
        /// the score bonus line.
        /// </summary>
        [System.Serializable]
        class ResultTopStat
        {
            [SerializeField] public UILabel2 labelTotalScore;
            [SerializeField] public UILabel2 totalScore;
            [SerializeField] public UILabel2 existScore;
            [SerializeField] public UISlicedSprite topBox;
            [SerializeField] public UISlicedSprite topBoxNew;
            [SerializeField] public UISprite topSign;
            [SerializeField] public UILabel2 topSignLabel;
            [SerializeField] public UISprite newScore;
            [SerializeField] public Color newLabelColor;
            [SerializeField] public UILabel2 scoreAddValue;
            [SerializeField] public GameObject scoreAddIcon;

            public void SetStableLabels(){
                labelTotalScore.text = TextManager.Instance["GameResult.FinalScore"];
                topSignLabel.text = TextManager.Instance["GameResult.Record"];
            }
            /// <summary>
            /// The handler parses the label's animated text as an int and calls newing whenever it
            /// is strictly greater than prvScore; equal values do not count. For example, with
            /// prvScore 5000 the callback fires from 5001 upward on every later tick. Nothing is
            /// hooked if totalScore is null.
            /// </summary>
            public void AddEvent(int prvScore ,System.Action newing){
                if(totalScore != null) totalScore.animateTextChanged += (prev,text)=>{
                    int after = StringUtil.GetInt(text);
                    if(prvScore < after){
                        newing();
                    }
                };
            }
            /// <summary>
            /// Assigning null clears every handler on the label.
            /// </summary>
            public void RemoveEvent(){
                if(totalScore != null) totalScore.animateTextChanged = null;
            }
        }

        /// <summary>
        /// Inspector references for the middle section: distance, kill and combo values, records,
        /// "new" markers and multiplier labels for both modes.
        /// </summary>
        [System.Serializable]
        class ResultMiddleStat
        {
            [SerializeField] public GameObject ComboBox;
            [SerializeField] public GameObject DistanceBox;
            [SerializeField] public UILabel2 labelDistance;
            [SerializeField] public UILabel2 labelKill;
            [SerializeField] public UILabel2 labelCombo;
            [SerializeField] public UILabel2 valDistance;
            [SerializeField] public UILabel2 valKill;
            [SerializeField] public UILabel2 valCombo;
            [SerializeField] public UILabel2 recDistance;
            [SerializeField] public UILabel2 recKill;
            [SerializeField] public UILabel2 recCombo;
            [SerializeField] public UISprite newDistance;
            [SerializeField] public UISprite newKill;
            [SerializeField] public UISprite newCombo;
            [SerializeField] public UILabel2 cumulDistance;
            [SerializeField] public UILabel2 normalMultiplicationCombo;
            [SerializeField] public UILabel2 hellMultiplicationCombo;
            [SerializeField] public UILabel2 hellMultiplicationRun;
            [SerializeField] public UISprite newDistance_hell;
            [SerializeField] public UISprite newCombo_hell;

            

            public void SetStableLabels(){
                labelCombo.text = TextManager.Instance["GameResult.LabelCombo"];
                labelKill.text = TextManager.Instance["GameResult.LabelKill"];
                labelDistance.text = TextManager.Instance["GameResult.LabelRunDistance"];
                normalMultiplicationCombo.text = TextManager.Instance["GameResult.ComboPulsPoint"];
                hellMultiplicationCombo.text = TextManager.Instance["GameResult.HellComboPulsPoint"];
                

            }
			public void SetEnableNewKill(){
				newKill.gameObject.SetActive(true);
			}
            /// <summary>
            /// Hooks three independent handlers, each comparing the number parsed from its label's
            /// displayed text with its own previous value. For distance and combo that text is the
            /// scaled value written by SetDistance and SetCombo.
            /// </summary>
            public void AddEvent(int prvDistance , System.Action newingDistance , int prvKill , System.Action newingKill , int prvCombo , System.Action newingCombo){
                if(valDistance != null) valDistance.animateTextChanged += (prev,text)=>{
                    int after = StringUtil.GetInt(text);
                    if(prvDistance < after) newingDistance();
                };
                if(valKill != null) valKill.animateTextChanged += (prev,text)=>{
                    int after = StringUtil.GetInt(text);
                    if(prvKill < after) newingKill();
                };
                if(valCombo != null) valCombo.animateTextChanged += (prev,text)=>{
                    int after = StringUtil.GetInt(text);
                    if(prvCombo < after) newingCombo();
                };
                
            }
            /// <summary>
            /// Clears every handler on all three value labels.
            /// </summary>
            public void RemoveEvent(){
                valDistance.animateTextChanged = null;
                valKill.animateTextChanged = null;
                valCombo.animateTextChanged = null;
            }

        }

        /// <summary>
        /// Inspector references for the bottom section: ruby values, item and upgrade bonus lines,
        /// and the gift labels.
        /// </summary>
        [System.Serializable]
        class ResultBottomStat
        {
            [SerializeField] public UILabel2 labelRuby;
            [SerializeField] public UILabel2 cumulRuby;
            [SerializeField] public UILabel2 valueRuby;
            [SerializeField] public UILabel2 recordRuby;
            [SerializeField] public UISprite newRuby;
            [SerializeField] public UILabel2 lableRubyItem;
            [SerializeField] public UILabel2 rubyItemValue;
            [SerializeField] public UILabel2 labelRubyUpgrade;
			[SerializeField] public UIAnchor labelRubyUpgradeAnchor;
            [SerializeField] public GameObject rubyItemIcon;
            [SerializeField] public GameObject rubyUpgradeIcon;

            [SerializeField] public List<UILabel2> giftLabels;
            [SerializeField] public List<UILabel2> giftValueLabels;

            /// <summary>
            /// Hides the item and upgrade elements until the ruby reveal steps turn them on.
            /// giftLabels needs at least three entries here, and giftValueLabels at least two for
            /// setGiftPoint.
            /// </summary>
            public void SetStableLabels(){
                lableRubyItem.gameObject.SetActive(false);
                rubyItemValue.gameObject.SetActive(false);
                rubyItemIcon.gameObject.SetActive(false);
                rubyUpgradeIcon.gameObject.SetActive(false);
                labelRuby.text = TextManager.Instance["GameResult.LabelRuby"];
                lableRubyItem.text = TextManager.Instance["GameResult.RubyPlusItem"];
                giftLabels[0].text = TextManager.Instance["GameResult.LabelGitf"];
                giftLabels[1].text = TextManager.Instance["GameResult.LabelMyGift"];
                giftLabels[2].text = TextManager.Instance["GameResult.LabelFriendGift"];
            }
            /// <summary>
            /// Calls newing whenever the parsed ruby value is strictly greater than prvRuby;
            /// nothing is hooked if valueRuby is null.
            /// </summary>
            public void AddEvent(int prvRuby , System.Action newing){
                if(valueRuby != null) valueRuby.animateTextChanged += (prev,text)=>{
                    int after = StringUtil.GetInt(text);
                    if(prvRuby < after){
                        newing();                  
                    }                    
                };
            }
            public void RemoveEvent(){
                if(valueRuby != null) valueRuby.animateTextChanged = null;
            }
            /// <summary>
            /// The first value label shows the player's gift points and the second shows the
            /// friend's.
            /// </summary>
            public void setGiftPoint(int _myPoint, int _friendPoint){
                giftValueLabels[0].text = _myPoint.ToString();
                giftValueLabels[1].text = _friendPoint.ToString();
            }
        }
    }
}
