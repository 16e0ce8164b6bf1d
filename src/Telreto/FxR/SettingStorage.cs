/*
 * Keeps the player's device settings and local game records, loading them from FxRPlayerPrefs and
 * writing each change straight back. SettingStorage.Init does its loading once: it reads sound,
 * vibration, push, low-spec mode, the selected friend and a message-box count from string keys,
 * parses the bundled JSON config into version, mode and locale, then builds and initialises a
 * fresh UserRecords and LastOpenWindow. UserRecords holds scores, upgrade levels, play counts and
 * tutorial flags, and each of its setters saves under a "UserRecord."-prefixed key, some also
 * raising change events. Most getters call Init lazily, and setters save through SaveStatus, which
 * also calls Init, so Init should have run before any setter is used.
 */
using Telreto.FxR.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
    public class SettingStorage : StorageBase
    {

        #region members

        /// <summary>
        /// Guards the loading body of Init so it runs once per object; base.Init is called before
        /// this check and so still runs on every Init call.
        /// </summary>
        private bool isInited;

        /// <summary>
        /// Push switch, loaded from the "Push" key with true as the default; in code it changes
        /// through Push, whose setter also registers or unregisters with PushManager.
        /// </summary>
        [SerializeField]
        private bool push;

        // FX_001 적용 용량최적화, 전역편집데이터 최적화 작업을 위한 임시 스위치
        public bool IsUsingOverrideTileData;
        public bool IsUsingTestStageData;

        // 진동
        [SerializeField]
        private bool vibration;

        // 효과음
        [SerializeField]
        private bool effectSound;

        // 배경음
        [SerializeField]
        private bool bgm;

        /// <summary>
        /// Persisted as a decimal string under the key "PrevMessageBoxCount"; reading forces Init,
        /// and every write saves all seven settings through SaveStatus, not just this count.
        /// </summary>
        public int PrevMessageBoxCount { 
                        get {
							Init ();
                            return prevMessageBoxCount;
                        }

                        set {
                            prevMessageBoxCount = value;
                            SaveStatus();
                        }
                    }
        /// <summary>
        /// Backing value for PrevMessageBoxCount; Init overwrites it from prefs, or with 0 when the
        /// key is absent.
        /// </summary>
        private int prevMessageBoxCount = 0;

        public bool messageBoxAni = false;

        /// <summary>
        /// Stored as "True" or "False" under "LowSpecification"; Init sets it to false when that
        /// key is absent.
        /// </summary>
        [SerializeField]
        bool isLowsSecificationMode;

        // 선택된 친구
        [SerializeField]
        private string selectedFriend;
        /// <summary>
        /// Raised by the SelectedFriend setter, which the getter itself calls when it falls back to
        /// the default id, so a plain read can raise it.
        /// </summary>
        public event Action OnSelectedFriendChanged;

        // 버전
        [SerializeField]
        private VersionData version;

        // 모드 
        [SerializeField]
        private string mode;

        // 한글, 중국어 언어선택 
        [SerializeField]
        private bool isKorean = true, isChinese;

        /// <summary>
        /// Language name derived in Init from the config's "locale" code: "kr" gives Korean, "cn"
        /// gives Chinese, any other code English. It is never written to prefs.
        /// </summary>
        private string locale;

        /// <summary>
        /// Bundled JSON config read by Init; it must be assigned and hold a "version" object, a
        /// "mode" string and a string "locale", because Init reads all three directly.
        /// </summary>
        [SerializeField]
        private TextAsset configFile;

        // 업그레이드 데이터 삭제 시스템 메시지 일회 제공: on삭제/off유지
        [SerializeField]
        private bool isDeleteUpgrade = false;

        // 튜토리얼 데이터 삭제 시스템 메시지 일회 제공: true삭제/false유지
        [SerializeField]
        private bool isDeleteTutorial = false;

        #endregion

        #region 자체클래스

        /// <summary>
        /// Build and device details: counters and identifiers copied from the config's "version"
        /// object, plus platform, market, OS and device model read from the running device when
        /// constructed.
        /// </summary>
        [Serializable]
        public class VersionData
        {
            [SerializeField]
            private string client;
            [SerializeField]
            private int plainText;
            [SerializeField]
            private int dataText;
            [SerializeField]
            private int texture;
            [SerializeField]
            private int sound;
            [SerializeField]
            private string platform;
            [SerializeField]
            private string market;
            [SerializeField]
            private string os_ver;
            [SerializeField]
            private string build;
            [SerializeField]
            private string mobile;
            [SerializeField]
            private string commit;

            /// <summary>
            /// Fills the config fields from the decoded "version" table and the rest from
            /// SystemInfo and Application.platform; a missing or non-string "client" or "commit"
            /// becomes null through the as casts.
            /// </summary>
            public VersionData (Hashtable versionConfig)
            {
                client = versionConfig ["client"] as string;
                // Each numeric entry must be a boxed double, since the value is unboxed to double
                // before the int conversion and a boxed int would throw InvalidCastException;
                // fractions are truncated, e.g. 3.7 becomes 3.
                plainText = (int)(double)versionConfig ["text_plain"];
                dataText = (int)(double)versionConfig ["text_data"];
                texture = (int)(double)versionConfig ["texture"];
                sound = (int)(double)versionConfig ["sound"];

                os_ver = SystemInfo.operatingSystem;
                // Only IPhonePlayer gets "ios"; Android and every other platform, the editor
                // included, are recorded as "and".
                if (Application.platform == RuntimePlatform.Android) {
                    platform = @"and";
                } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                    platform = @"ios";
                } else {
                    platform = @"and";
                }
                mobile = SystemInfo.deviceModel;
                // Market follows platform, so "and" maps to "play" and "ios" maps to "apple".
                market = platform == @"and" ? @"play" : @"apple";

                // ToString accepts either a number or a string, e.g. a JSON number 120 decoded as
                // a double prints "120"; a missing "build" key throws NullReferenceException here.
                build = versionConfig ["build"].ToString ();
                commit = versionConfig ["commit"] as string;
            }

            public string Client {
                get {
                    return client;
                }
            }

            /// <summary>
            /// This setter and the DataText, Texture and Sound setters change memory only; nothing
            /// in VersionData persists them.
            /// </summary>
            public int PlainText {
                get {
                    return plainText;
                }
                set {
                    plainText = value;
                }
            }

            public int DataText {
                get {
                    return dataText;
                }
                set {
                    dataText = value;
                }
            }

            public int Texture {
                get {
                    return texture;
                }
                set {
                    texture = value;
                }
            }

            public int Sound {
                get {
                    return sound;
                }
                set {
                    sound = value;
                }
            }

            public string Platform {
                get {
                    return platform;
                }
            }

            public string Market {
                get {
                    return market;
                }
            }

            public string Os_ver {
                get {
                    return os_ver;
                }
            }

            public string Build {
                get {
                    return build;
                }
            }

            public string Mobile {
                get {
                    return mobile;
                }
            }

            public string Commit {
                get {
                    return commit;
                }
            }
        }

        /// <summary>
        /// Per-player records and tutorial flags mirrored in FxRPlayerPrefs under "UserRecord."
        /// keys. Every getter calls Init, and every setter stores the value in its field and then
        /// writes it through SaveStatus, so memory and prefs match after each assignment.
        /// </summary>
        [Serializable]
        public class UserRecords
        {
            /// <summary>
            /// One-shot flag for Init; it has no SerializeField, so Unity serialization does not
            /// carry it.
            /// </summary>
            private bool isInited;

            /// <summary>
            /// Upper bound shared by the three upgrade-level setters, which clamp into the range 1
            /// to 99.
            /// </summary>
            public readonly int MAX_UPGRADE_LEVEL = 99;
            [SerializeField]
            private int highdistance = 0;
            [SerializeField]
            private int cumuldistance = 0;
            [SerializeField]
            private int highkill = 0;

            /// <summary>
            /// Unlike highdistance, cumuldistance, highkill and their hell counterparts, these
            /// fields have no SerializeField; all of them are still persisted through prefs by
            /// their setters.
            /// </summary>
            private int cumulkill = 0;
            private int highCombo = 0;
            private int highRuby = 0;
            private int cumulRuby = 0;
            /// <summary>
            /// Kept as 0 or 1 so it can be stored with SetInt; IsPaid converts it to and from a
            /// bool.
            /// </summary>
            private int isPaid = 0;
            /// <summary>
            /// The only double-valued record, stored with SetDouble under "UserRecord.hScore".
            /// </summary>
            private double highScore = 0;

            [SerializeField]
            private int highdistance_hell = 0;
            [SerializeField]
            private int cumuldistance_hell = 0;
            [SerializeField]
            private int highkill_hell = 0;

            private int cumulkill_hell = 0;
            private int highCombo_hell = 0;
            private int highRuby_hell = 0;
            private int cumulRuby_hell = 0;
            /// <summary>
            /// Persisted under "UserRecord.HellModeOpenCheck", although its setter hands SaveStatus
            /// the short key "HellModeOpen".
            /// </summary>
            private int hellModeOpenCheck = 0;

            private int upgradeLevelTime = 0;
            private int upgradeLevelRuby = 0;
            private int upgradeLevelScore = 0;
            private int normalPlayCount = 0;
            private int hellPlayCount = 0;
            private int bestStage = 0;
            private int tryBackUp = 0;

            private int tutorial_IngameNormal = 0;//인게임 튜토리얼 일반모드
            private int tutorial_Result = 0;//인게임 튜토리얼 결과화면
            private int tutorial_Gotcha = 0;//인게임 튜토리얼 적 포획
            private int tutorial_Inventory = 0;//인게임 튜토리얼 기술
            private int tutorial_GuideBook = 0;//인게임 튜토리얼 도감
            private int tutorial_NormalReady = 0;//인게임 튜토리얼 일반모드 준비
            private int tutorial_HellReady = 0;//인게임 튜토리얼 헬 준비
            private int tutorial_IngameHell = 0;//인게임 튜토리얼 헬모드
            private int tutorial_Main1 = 0;//메인 튜토리얼 1차
            private int tutorial_Main2 = 0;//메인 튜토리얼 2차
            private int tutorial_Main_Gotcha = 0;//메인 튜토리얼 적 포획
            private int tutorial_Main_Buildup = 0;//메인 튜토리얼 강화
            private int tutorial_Main_Quest = 0;//메인 튜토리얼 일일 퀘스트
            private int tutorial_Reinforce = 0;//튜토리얼 강화


            /// <summary>
            /// Best normal-mode distance; setting it persists "UserRecord.hDistance" and raises
            /// OnRenewDistanceEvent, which the hell distance setter raises too, so a handler cannot
            /// tell the modes apart from the event alone.
            /// </summary>
            public int Highdistance {
                get {
							Init ();
                    return highdistance;
                }
                set {
                    highdistance = value;
                    SaveStatus ("hDistance", highdistance);
                    if (OnRenewDistanceEvent != null) {
                        OnRenewDistanceEvent ();
                    }
                }
            }

            /// <summary>
            /// Cumulative records such as this one only persist; none of the cumulative setters
            /// raise an event.
            /// </summary>
            public int Cumuldistance {
                get {

							Init ();

                    return cumuldistance;
                }
                set {
                    cumuldistance = value;
                    SaveStatus ("cDistance", cumuldistance);
                }
            }

            public int Highkill {
                get {
							Init ();
                    return highkill;
                }
                set {
                    highkill = value;
                    SaveStatus ("hKill", highkill);
                    if (OnRenewKillEvent != null) {
                        OnRenewKillEvent ();
                    }
                }
            }

            public int Cumulkill {
                get {

							Init ();

                    return cumulkill;
                }
                set {
                    cumulkill = value;
                    SaveStatus ("cKill", cumulkill);
                }
            }

            public int Highcombo {
                get {
							Init ();
                    return highCombo;
                }
                set {
                    highCombo = value;
                    SaveStatus ("hCombo", highCombo);
                    if (OnRenewComboEvent != null) {
                        OnRenewComboEvent ();
                    }
                }
            }

            public int Highruby {
                get {
							Init ();
                    return highRuby;
                }
                set {
                    highRuby = value;
                    SaveStatus ("hRuby", highRuby);
                    if (OnRenewRubyEvent != null) {
                        OnRenewRubyEvent ();
                    }
                }
            }

            public int CumulRuby {
                get {
							Init ();
                    return cumulRuby;
                }
                set {
                    cumulRuby = value;
                    SaveStatus ("cRuby", cumulRuby);
                }
            }

            /// <summary>
            /// Any stored number other than 1 reads as false, e.g. a stored 2 gives false; writing
            /// true stores 1 and false stores 0.
            /// </summary>
            public bool IsPaid {
                get {
							Init ();
                    return (isPaid == 1);
                }
                set {
                    isPaid = value ? 1 : 0;
                    SaveStatus ("isPaid", isPaid);
                }
            }

            /// <summary>
            /// Passes 0 as the int argument and the score as dValue; for "hScore" SaveStatus writes
            /// only dValue.
            /// </summary>
            public double HighScore {
                get {
							Init ();
                    return highScore;
                }
                set {
                    highScore = value;
                    SaveStatus ("hScore", 0, highScore);
                }
            }

            /// <summary>
            /// Raises the same OnRenewDistanceEvent as Highdistance; the hell kill, combo and ruby
            /// setters likewise share the event of their normal counterpart.
            /// </summary>
            public int Highdistance_hell {
                get {
							Init ();
                    return highdistance_hell;
                }
                set {
                    highdistance_hell = value;
                    SaveStatus ("hDistance_hell", highdistance_hell);
                    if (OnRenewDistanceEvent != null) {
                        OnRenewDistanceEvent ();
                    }
                }
            }

            public int Cumuldistance_hell {
                get {

							Init ();

                    return cumuldistance_hell;
                }
                set {
                    cumuldistance_hell = value;
                    SaveStatus ("cDistance_hell", cumuldistance_hell);
                }
            }

            public int Highkill_hell {
                get {
							Init ();
                    return highkill_hell;
                }
                set {
                    highkill_hell = value;
                    SaveStatus ("hKill_hell", highkill_hell);
                    if (OnRenewKillEvent != null) {
                        OnRenewKillEvent ();
                    }
                }
            }

            public int Cumulkill_hell {
                get {

							Init ();

                    return cumulkill_hell;
                }
                set {
                    cumulkill_hell = value;
                    SaveStatus ("cKill_hell", cumulkill_hell);
                }
            }

            public int Highcombo_hell {
                get {
							Init ();
                    return highCombo_hell;
                }
                set {
                    highCombo_hell = value;
                    SaveStatus ("hCombo_hell", highCombo_hell);
                    if (OnRenewComboEvent != null) {
                        OnRenewComboEvent ();
                    }
                }
            }

            public int Highruby_hell {
                get {
							Init ();
                    return highRuby_hell;
                }
                set {
                    highRuby_hell = value;
                    SaveStatus ("hRuby_hell", highRuby_hell);
                    if (OnRenewRubyEvent != null) {
                        OnRenewRubyEvent ();
                    }
                }
            }

            public int CumulRuby_hell {
                get {
							Init ();
                    return cumulRuby_hell;
                }
                set {
                    cumulRuby_hell = value;
                    SaveStatus ("cRuby_hell", cumulRuby_hell);
                }
            }

            /// <summary>
            /// SaveStatus maps the key "HellModeOpen" used here to the prefs key
            /// "UserRecord.HellModeOpenCheck", which is the key InitRecode reads.
            /// </summary>
            public int HellModeOpenCheck {
                get {
                    Init();
                    return hellModeOpenCheck;
                }
                set {                 
                    hellModeOpenCheck = value;
                    SaveStatus("HellModeOpen", hellModeOpenCheck);
                }            
            }

            public int UpgradeLevelTime {
                get {

							Init ();

                    return upgradeLevelTime;
                }
                set {
                    // Clamps into 1 to MAX_UPGRADE_LEVEL before saving: 0 becomes 1, 150 becomes
                    // 99, 42 stays 42. UpgradeLevelRuby and UpgradeLevelScore clamp the same way.
                    upgradeLevelTime = Math.Max (1, Math.Min (value, MAX_UPGRADE_LEVEL));
                    SaveStatus ("upgradeLevel_1", upgradeLevelTime);
                }
            }

            public int UpgradeLevelRuby {
                get {

							Init ();

                    return upgradeLevelRuby;
                }
                set {
                    upgradeLevelRuby = Math.Max (1, Math.Min (value, MAX_UPGRADE_LEVEL));
                    SaveStatus ("upgradeLevel_2", upgradeLevelRuby);
                }
            }

            public int UpgradeLevelScore {
                get {

							Init ();

                    return upgradeLevelScore;
                }
                set {
                    upgradeLevelScore = Math.Max (1, Math.Min (value, MAX_UPGRADE_LEVEL));
                    SaveStatus ("upgradeLevel_3", upgradeLevelScore);
                }
            }

            public int NormalPlayCount {
                get {

							Init ();

                    return normalPlayCount;
                }
                set {
                    // Negative counts are raised to 0, e.g. -3 saves 0; there is no upper bound.
                    // HellPlayCount does the same.
                    normalPlayCount = Math.Max (0, value);
                    SaveStatus ("normalPlayCount", normalPlayCount);
                }
            }

            public int HellPlayCount {
                get {

							Init ();

                    return hellPlayCount;
                }
                set {
                    hellPlayCount = Math.Max (0, value);
                    SaveStatus ("hellPlayCount", hellPlayCount);
                }
            }

            /// <summary>
            /// Clamped at 0 like the play counts; saving it can also report the level to
            /// CPIManager, as SaveStatus shows.
            /// </summary>
            public int BestStage {
                get {

							Init ();

                    return bestStage;
                }
                set {
                    bestStage = Math.Max (0, value);
                    SaveStatus ("bestStage", bestStage);
                }
            }

            /// <summary>
            /// Loaded in Init rather than InitRecode, and saved with the three-argument SetInt.
            /// </summary>
            public int TryBackUp {
                get {
                    Init();
                    return tryBackUp;
                }
                set {
                    tryBackUp = value;
                    SaveStatus("tryBackUp", tryBackUp);
                }
            }

            /// <summary>
            /// Tutorial flags are stored exactly as given, with no clamp; InitRecode defaults each
            /// to 0 and SetAllTutorialComplete sets each to 1.
            /// </summary>
            public int Tutorial_IngameNormal {
                get {
                    Init();
                    return tutorial_IngameNormal;
                }
                set {
                    tutorial_IngameNormal = value;
                    SaveStatus("tutorial_IngameNormal", tutorial_IngameNormal);
                }
            }

            public int Tutorial_Result {
                get {
                    Init();
                    return tutorial_Result;
                }
                set {
                    tutorial_Result = value;
                    SaveStatus("tutorial_Result", tutorial_Result);
                }
            }

            public int Tutorial_Gotcha {
                get {
                    Init();
                    return tutorial_Gotcha;
                }
                set {
                    tutorial_Gotcha = value;
                    SaveStatus("tutorial_Gotcha", tutorial_Gotcha);
                }
            }

            public int Tutorial_Inventory {
                get {
                    Init();
                    return tutorial_Inventory;
                }
                set {
                    tutorial_Inventory = value;
                    SaveStatus("tutorial_Inventory", tutorial_Inventory);
                }
            }

            public int Tutorial_GuideBook {
                get {
                    Init();
                    return tutorial_GuideBook;
                }
                set {
                    tutorial_GuideBook = value;
                    SaveStatus("tutorial_GuideBook", tutorial_GuideBook);
                }
            }

            public int Tutorial_NormalReady {
                get {
                    Init();
                    return tutorial_NormalReady;
                }
                set {
                    tutorial_NormalReady = value;
                    SaveStatus("tutorial_NormalReady", tutorial_NormalReady);
                }
            }

            public int Tutorial_HellReady {
                get {
                    Init();
                    return tutorial_HellReady;
                }
                set {
                    tutorial_HellReady = value;
                    SaveStatus("tutorial_HellReady", tutorial_HellReady);
                }
            }

            public int Tutorial_IngameHell {
                get {
                    Init();
                    return tutorial_IngameHell;
                }
                set {
                    tutorial_IngameHell = value;
                    SaveStatus("tutorial_IngameHell", tutorial_IngameHell);
                }
            }

            public int Tutorial_Main1 {
                get {
                    Init();
                    return tutorial_Main1;
                }
                set {
                    tutorial_Main1 = value;
                    SaveStatus("tutorial_Main1", tutorial_Main1);
                }
            }

            public int Tutorial_Main2 {
                get {
                    Init();
                    return tutorial_Main2;
                }
                set {
                    tutorial_Main2 = value;
                    SaveStatus("tutorial_Main2", tutorial_Main2);
                }
            }

            public int Tutorial_Main_Gotcha {
                get {
                    Init();
                    return tutorial_Main_Gotcha;
                }
                set {
                    tutorial_Main_Gotcha = value;
                    SaveStatus("tutorial_Main_Gotcha", tutorial_Main_Gotcha);
                }
            }

            public int Tutorial_Main_Buildup {
                get {
                    Init();
                    return tutorial_Main_Buildup;
                }
                set {
                    tutorial_Main_Buildup = value;
                    SaveStatus("tutorial_Main_Buildup", tutorial_Main_Buildup);
                }
            }

            public int Tutorial_Main_Quest {
                get {
                    Init();
                    return tutorial_Main_Quest;
                }
                set {
                    tutorial_Main_Quest = value;
                    SaveStatus("tutorial_Main_Quest", tutorial_Main_Quest);
                }
            }

            public int Tutorial_Reinforce {
                get {
                    Init();
                    return tutorial_Reinforce;
                }
                set {
                    tutorial_Reinforce = value;
                    SaveStatus("tutorial_Reinforce", tutorial_Reinforce);
                }
            }

            /// <summary>
            /// Loads every record on the first call only. Because InitRecode assigns through
            /// setters that raise the renew events, handlers attached before the first call would
            /// see load-time events; SettingStorage.Init calls this right after constructing the
            /// object, before any handler can be attached.
            /// </summary>
            public void Init ()
            {
                if (isInited) {
                    return;
                }
                // Set before InitRecode so that the SaveStatus each setter calls re-enters Init
                // and returns at once instead of recursing back into loading.
                isInited = true;
                InitRecode ();

                // tryBackUp is read here, not in InitRecode, so calling InitRecode on its own
                // leaves it untouched.
                if (FxRPlayerPrefs.HasKey("UserRecord.tryBackUp")) {
                    TryBackUp = FxRPlayerPrefs.GetInt("UserRecord.tryBackUp");
                } else {
                    TryBackUp = 0;
                }
            }

            /// <summary>
            /// Reads each record from prefs, or a default when its key is absent, and assigns it
            /// through the property setter, so the value is written straight back. After this runs
            /// every key it covers except "UserRecord.isPaid" exists in prefs, e.g. a fresh install
            /// ends with "UserRecord.upgradeLevel_1" saved as 1. It has no isInited check of its
            /// own.
            /// </summary>
            public void InitRecode ()
            {
                if (FxRPlayerPrefs.HasKey ("UserRecord.hDistance")) {
                    Highdistance = FxRPlayerPrefs.GetInt ("UserRecord.hDistance");
                } else {
                    Highdistance = 0;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.cDistance")) {
                    Cumuldistance = FxRPlayerPrefs.GetInt ("UserRecord.cDistance");
                } else {
                    Cumuldistance = 0;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.hKill")) {
                    Highkill = FxRPlayerPrefs.GetInt ("UserRecord.hKill");
                } else {
                    Highkill = 0;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.cKill")) {
                    Cumulkill = FxRPlayerPrefs.GetInt ("UserRecord.cKill");
                } else {
                    Cumulkill = 0;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.hCombo")) {
                    Highcombo = FxRPlayerPrefs.GetInt ("UserRecord.hCombo");
                } else {
                    Highcombo = 0;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.hRuby")) {
                    Highruby = FxRPlayerPrefs.GetInt ("UserRecord.hRuby");
                } else {
                    Highruby = 0;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.cRuby")) {
                    CumulRuby = FxRPlayerPrefs.GetInt ("UserRecord.cRuby");
                } else {
                    CumulRuby = 0;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.isPaid")) {
                    // Assigned to the field rather than IsPaid, so unlike the other records it is
                    // not written back and an absent key stays absent.
                    isPaid = FxRPlayerPrefs.GetInt ("UserRecord.isPaid");
                } else {
                    isPaid = 0;
                }



                if (FxRPlayerPrefs.HasKey ("UserRecord.hDistance_hell")) {
                    Highdistance_hell = FxRPlayerPrefs.GetInt ("UserRecord.hDistance_hell");
                } else {
                    Highdistance_hell = 0;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.cDistance_hell")) {
                    Cumuldistance_hell = FxRPlayerPrefs.GetInt ("UserRecord.cDistance_hell");
                } else {
                    Cumuldistance_hell = 0;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.hKill_hell")) {
                    Highkill_hell = FxRPlayerPrefs.GetInt ("UserRecord.hKill_hell");
                } else {
                    Highkill_hell = 0;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.cKill_hell")) {
                    Cumulkill_hell = FxRPlayerPrefs.GetInt ("UserRecord.cKill_hell");
                } else {
                    Cumulkill_hell = 0;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.hCombo_hell")) {
                    Highcombo_hell = FxRPlayerPrefs.GetInt ("UserRecord.hCombo_hell");
                } else {
                    Highcombo_hell = 0;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.hRuby_hell")) {
                    Highruby_hell = FxRPlayerPrefs.GetInt ("UserRecord.hRuby_hell");
                } else {
                    Highruby_hell = 0;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.cRuby_hell")) {
                    CumulRuby_hell = FxRPlayerPrefs.GetInt ("UserRecord.cRuby_hell");
                } else {
                    CumulRuby_hell = 0;
                }

                if(FxRPlayerPrefs.HasKey ("UserRecord.HellModeOpenCheck")) {
                    HellModeOpenCheck = FxRPlayerPrefs.GetInt ("UserRecord.HellModeOpenCheck");
                } else {
                    HellModeOpenCheck = 0;
                }

                // Read with GetDouble, matching the SetDouble that SaveStatus uses for this key.
                if (FxRPlayerPrefs.HasKey("UserRecord.hScore")) {
                    HighScore = FxRPlayerPrefs.GetDouble("UserRecord.hScore");
                } else {
                    HighScore = 0;
                }             

                if (FxRPlayerPrefs.HasKey ("UserRecord.upgradeLevel_1")) {
                    UpgradeLevelTime = FxRPlayerPrefs.GetInt ("UserRecord.upgradeLevel_1");
                } else {
                    // Upgrade levels default to 1, matching the setter's lower bound; a stored
                    // value outside 1 to 99 is clamped and the clamped value replaces the stored
                    // one.
                    UpgradeLevelTime = 1;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.upgradeLevel_2")) {
                    UpgradeLevelRuby = FxRPlayerPrefs.GetInt ("UserRecord.upgradeLevel_2");
                } else {
                    UpgradeLevelRuby = 1;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.upgradeLevel_3")) {
                    UpgradeLevelScore = FxRPlayerPrefs.GetInt ("UserRecord.upgradeLevel_3");
                } else {
                    UpgradeLevelScore = 1;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.normalPlayCount")) {
                    NormalPlayCount = FxRPlayerPrefs.GetInt ("UserRecord.normalPlayCount");
                } else {
                    NormalPlayCount = 0;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.hellPlayCount")) {
                    HellPlayCount = FxRPlayerPrefs.GetInt ("UserRecord.hellPlayCount");
                } else {
                    HellPlayCount = 0;
                }

                if (FxRPlayerPrefs.HasKey ("UserRecord.bestStage")) {
                    BestStage = FxRPlayerPrefs.GetInt ("UserRecord.bestStage");
                } else {
                    BestStage = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.tutorial_IngameNormal")) {
                    Tutorial_IngameNormal = FxRPlayerPrefs.GetInt("UserRecord.tutorial_IngameNormal");
                }
                else {
                    Tutorial_IngameNormal = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.tutorial_Result")) {
                    Tutorial_Result = FxRPlayerPrefs.GetInt("UserRecord.tutorial_Result");
                }
                else {
                    Tutorial_Result = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.tutorial_Gotcha")) {
                    Tutorial_Gotcha = FxRPlayerPrefs.GetInt("UserRecord.tutorial_Gotcha");
                }
                else {
                    Tutorial_Gotcha = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.tutorial_Inventory")) {
                    Tutorial_Inventory = FxRPlayerPrefs.GetInt("UserRecord.tutorial_Inventory");
                }
                else {
                    Tutorial_Inventory = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.tutorial_GuideBook")) {
                    Tutorial_GuideBook = FxRPlayerPrefs.GetInt("UserRecord.tutorial_GuideBook");
                }
                else {
                    Tutorial_GuideBook = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.tutorial_NormalReady")) {
                    Tutorial_NormalReady = FxRPlayerPrefs.GetInt("UserRecord.tutorial_NormalReady");
                }
                else {
                    Tutorial_NormalReady = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.tutorial_HellReady")) {
                    Tutorial_HellReady = FxRPlayerPrefs.GetInt("UserRecord.tutorial_HellReady");
                }
                else {
                    Tutorial_HellReady = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.tutorial_IngameHell")) {
                    Tutorial_IngameHell = FxRPlayerPrefs.GetInt("UserRecord.tutorial_IngameHell");
                }
                else {
                    Tutorial_IngameHell = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.tutorial_Main1")) {
                    Tutorial_Main1 = FxRPlayerPrefs.GetInt("UserRecord.tutorial_Main1");
                }
                else {
                    Tutorial_Main1 = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.tutorial_Main2")) {
                    Tutorial_Main2 = FxRPlayerPrefs.GetInt("UserRecord.tutorial_Main2");
                }
                else {
                    Tutorial_Main2 = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.tutorial_Main_Gotcha")) {
                    Tutorial_Main_Gotcha = FxRPlayerPrefs.GetInt("UserRecord.tutorial_Main_Gotcha");
                }
                else {
                    Tutorial_Main_Gotcha = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.tutorial_Main_Buildup")) {
                    Tutorial_Main_Buildup = FxRPlayerPrefs.GetInt("UserRecord.tutorial_Main_Buildup");
                }
                else {
                    Tutorial_Main_Buildup = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.tutorial_Main_Quest")) {
                    Tutorial_Main_Quest = FxRPlayerPrefs.GetInt("UserRecord.tutorial_Main_Quest");
                }
                else {
                    Tutorial_Main_Quest = 0;
                }
                
                if (FxRPlayerPrefs.HasKey("UserRecord.tutorial_Reinforce")) {
                    Tutorial_Reinforce = FxRPlayerPrefs.GetInt("UserRecord.tutorial_Reinforce");
                }
                else {
                    Tutorial_Reinforce = 0;
                }
            }

            /// <summary>
            /// Shorthand for int records; dValue is passed as 0.0, and only the "hScore" case reads
            /// dValue.
            /// </summary>
            public void SaveStatus (string key, int value)
            {
                SaveStatus (key, value, 0.0);
            }

            /// <summary>
            /// Maps a short record key to its prefs key, mostly by adding the "UserRecord." prefix,
            /// and writes value, or dValue for "hScore". A key with no case writes nothing, so a
            /// new record needs both a setter and a case here.
            /// </summary>
            public void SaveStatus (string key, int value, double dValue)
            {
                // Makes sure records are loaded before any write; while InitRecode is running this
                // returns at once because isInited is already true.
                Init ();
                switch (key) {
                case "hDistance":
                    FxRPlayerPrefs.SetInt ("UserRecord.hDistance", value);
                    break;
                case "cDistance":
                    FxRPlayerPrefs.SetInt ("UserRecord.cDistance", value);
                    break;
                case "hKill":
                    FxRPlayerPrefs.SetInt ("UserRecord.hKill", value);
                    break;
                case "cKill":
                    FxRPlayerPrefs.SetInt ("UserRecord.cKill", value);
                    break;
                case "hCombo":
                    FxRPlayerPrefs.SetInt ("UserRecord.hCombo", value);
                    break;
                case "hRuby":
                    FxRPlayerPrefs.SetInt ("UserRecord.hRuby", value);
                    break;
                case "cRuby":
                    FxRPlayerPrefs.SetInt ("UserRecord.cRuby", value);
                    break;
                case "isPaid":
                    FxRPlayerPrefs.SetInt ("UserRecord.isPaid", value);
                    break;
                case "hDistance_hell":
                    FxRPlayerPrefs.SetInt ("UserRecord.hDistance_hell", value);
                    break;
                case "cDistance_hell":
                    FxRPlayerPrefs.SetInt ("UserRecord.cDistance_hell", value);
                    break;
                case "hKill_hell":
                    FxRPlayerPrefs.SetInt ("UserRecord.hKill_hell", value);
                    break;
                case "cKill_hell":
                    FxRPlayerPrefs.SetInt ("UserRecord.cKill_hell", value);
                    break;
                case "hCombo_hell":
                    FxRPlayerPrefs.SetInt ("UserRecord.hCombo_hell", value);
                    break;
                case "hRuby_hell":
                    FxRPlayerPrefs.SetInt ("UserRecord.hRuby_hell", value);
                    break;
                case "cRuby_hell":
                    FxRPlayerPrefs.SetInt ("UserRecord.cRuby_hell", value);
                    break;
                // The short key differs from the stored one: "HellModeOpen" is written as
                // "UserRecord.HellModeOpenCheck".
                case "HellModeOpen":                   
                    FxRPlayerPrefs.SetInt("UserRecord.HellModeOpenCheck", value);
                    break;
                // Ignores value and stores the double score.
                case "hScore":
                    FxRPlayerPrefs.SetDouble("UserRecord.hScore", dValue);
                    break;
                case "upgradeLevel_1":
                    FxRPlayerPrefs.SetInt ("UserRecord.upgradeLevel_1", value);
                    break;
                case "upgradeLevel_2":
                    FxRPlayerPrefs.SetInt ("UserRecord.upgradeLevel_2", value);
                    break;
                case "upgradeLevel_3":
                    FxRPlayerPrefs.SetInt ("UserRecord.upgradeLevel_3", value);
                    break;
                case "normalPlayCount":
                    FxRPlayerPrefs.SetInt ("UserRecord.normalPlayCount", value);
                    break;
                case "hellPlayCount":
                    FxRPlayerPrefs.SetInt ("UserRecord.hellPlayCount", value);
                    break;
                case "bestStage":
                    FxRPlayerPrefs.SetInt ("UserRecord.bestStage", value);
                    // Reports the stage to CPIManager only when its init state reads true. The
                    // level is read back through ModelManager.Instance.SettingStorage.UserRecord
                    // rather than taken from value, so it matches this object only when that is
                    // the instance in use.
                    if (CPIManager.Instance.GetTalkingDataInitState()) {
                        CPIManager.Instance.SetTalkingDataLevel(ModelManager.Instance.SettingStorage.UserRecord.BestStage);
                    }
                    break;
                case "tryBackUp":
                    // The only record written with the three-argument SetInt, passing false as the
                    // settings and LastOpenWindow writes do.
                    FxRPlayerPrefs.SetInt("UserRecord.tryBackUp", value, false);
                    break;
                case "tutorial_IngameNormal":
                    FxRPlayerPrefs.SetInt("UserRecord.tutorial_IngameNormal", value);
                    break;
                case "tutorial_Result":
                    FxRPlayerPrefs.SetInt("UserRecord.tutorial_Result", value);
                    break;
                case "tutorial_Gotcha":
                    FxRPlayerPrefs.SetInt("UserRecord.tutorial_Gotcha", value);
                    break;
                case "tutorial_Inventory":
                    FxRPlayerPrefs.SetInt("UserRecord.tutorial_Inventory", value);
                    break;
                case "tutorial_GuideBook":
                    FxRPlayerPrefs.SetInt("UserRecord.tutorial_GuideBook", value);
                    break;
                case "tutorial_NormalReady":
                    FxRPlayerPrefs.SetInt("UserRecord.tutorial_NormalReady", value);
                    break;
                case "tutorial_HellReady":
                    FxRPlayerPrefs.SetInt("UserRecord.tutorial_HellReady", value);
                    break;
                case "tutorial_IngameHell":
                    FxRPlayerPrefs.SetInt("UserRecord.tutorial_IngameHell", value);
                    break;
                case "tutorial_Main1":
                    FxRPlayerPrefs.SetInt("UserRecord.tutorial_Main1", value);
                    break;
                case "tutorial_Main2":
                    FxRPlayerPrefs.SetInt("UserRecord.tutorial_Main2", value);
                    break;
                case "tutorial_Main_Gotcha":
                    FxRPlayerPrefs.SetInt("UserRecord.tutorial_Main_Gotcha", value);
                    break;
                case "tutorial_Main_Buildup":
                    FxRPlayerPrefs.SetInt("UserRecord.tutorial_Main_Buildup", value);
                    break;
                case "tutorial_Main_Quest":
                    FxRPlayerPrefs.SetInt("UserRecord.tutorial_Main_Quest", value);
                    break;
                case "tutorial_Reinforce":
                    FxRPlayerPrefs.SetInt("UserRecord.tutorial_Reinforce", value);
                    break;
                }
            }

            /// <summary>
            /// Raised by the best-distance setters of both modes, including the assignments
            /// InitRecode makes while loading.
            /// </summary>
            public event Action OnRenewDistanceEvent;

            public event Action OnRenewKillEvent;

            public event Action OnRenewComboEvent;

            public event Action OnRenewRubyEvent;

            /// <summary>
            /// Sets all 14 tutorial flags to 1; each assignment saves separately, so this makes 14
            /// prefs writes.
            /// </summary>
            public void SetAllTutorialComplete() {
                Tutorial_IngameNormal = 1;
                Tutorial_Result = 1;
                Tutorial_Gotcha = 1;
                Tutorial_Inventory = 1;
                Tutorial_GuideBook = 1;
                Tutorial_NormalReady = 1;
                Tutorial_HellReady = 1;
                Tutorial_IngameHell = 1;
                Tutorial_Main1 = 1;
                Tutorial_Main2 = 1;
                Tutorial_Main_Gotcha = 1;
                Tutorial_Main_Buildup = 1;
                Tutorial_Main_Quest = 1;
                Tutorial_Reinforce = 1;
            }
        }

        #endregion

        [SerializeField]
        UserRecords userRecord;

        /// <summary>
        /// Does not call Init, so before SettingStorage.Init it returns the deserialized object,
        /// which Init then replaces with a freshly loaded one.
        /// </summary>
        public UserRecords UserRecord {
            get {
                return userRecord;
            }
        }

        bool isViewNotice = false;

        public bool IsViewNotice {
            get {
                return isViewNotice;
            }

            set {
                isViewNotice = value;
            }
        }

        /// <summary>
        /// Serialized backing field for hellModeActive; neither is written to prefs.
        /// </summary>
        [SerializeField]
        private bool HellModeActive = false;

        public bool hellModeActive {
            get {
                return HellModeActive;
            }
            set {
                HellModeActive = value;
            }          
        }

        /// <summary>
        /// Defaults to 5; the field is public and serialized, so any value set in the Inspector or
        /// by code is what MaxAp returns.
        /// </summary>
        [SerializeField]
        public int _maxAp = 5;

        public int MaxAp {
            get {
                return _maxAp;
            }
        }
        
        #region 클래스타입 자체클래스

        /// <summary>
        /// Member names double as prefs keys, e.g. PrevMessageBoxCount.ToString() is the key under
        /// which the message-box count is stored.
        /// </summary>
        public enum SettingType
        {
            PrevMessageBoxCount
        }
        #endregion

        public string cNickName;

       


        /// <summary>
        /// Set to true by each run of Init's loading body.
        /// </summary>
        public bool showCoupon = false;

        public LastOpenWindow LastOpenedWindow {
            get {
                return lastOpenWindow;
            }
        }

        [SerializeField]
        private LastOpenWindow lastOpenWindow;

        /// <summary>
        /// Remembers window state as WindowType-to-bool pairs, persisted as 0 or 1 under the bare
        /// enum names, with no "UserRecord." prefix.
        /// </summary>
        public class LastOpenWindow
        {
            private bool isInited;
            public  enum WindowType {
                IsGlobalTab,
                None
            };

            /// <summary>
            /// In-memory state filled by Init; a type whose key was never saved has no entry.
            /// </summary>
            private Dictionary<WindowType, bool> dic = new Dictionary<WindowType, bool>(){};

            public LastOpenWindow(){}

            /// <summary>
            /// A read loads state and then saves 1 for IsGlobalTab, but dic is left as it was, so
            /// the read returns the earlier value, false when there is no entry, while prefs now
            /// hold 1 for the next Init to load.
            /// </summary>
            public bool FocusToGlobalRanking {

                get {
                    Init ();
                    SaveStatus (WindowType.IsGlobalTab, 1);
                    if (dic.ContainsKey (WindowType.IsGlobalTab)) {
                        return dic [WindowType.IsGlobalTab];
                    }
                    return false;
                }
                set {
                    // Updates memory first, then stores 1 for true and 0 for false.
                    dic[WindowType.IsGlobalTab] = value;

                    if (value) {
                        SaveStatus (WindowType.IsGlobalTab, 1);
                    } else {
                        SaveStatus (WindowType.IsGlobalTab, 0);
                    }
                }
            }



            /// <summary>
            /// Loads one entry per enum name whose key exists, reading any non-zero int as true,
            /// e.g. a stored 2 gives true.
            /// </summary>
            public void Init ()
            {
                if (isInited) {
                    return;
                }
                isInited = true;

                // The names include None, so a saved "None" key is loaded as well.
                var typeNames = System.Enum.GetNames(typeof(WindowType));
                foreach (string typeName in typeNames) {
                    if (FxRPlayerPrefs.HasKey(typeName)) {
                        dic.Add(EnumParser.Parse<WindowType>(typeName, WindowType.None), FxRPlayerPrefs.GetInt (typeName) == 0 ? false : true);
                    } 
                }
            }

            /// <summary>
            /// Writes only the prefs value and never dic, so a caller that needs memory to match
            /// must update dic itself, as the FocusToGlobalRanking setter does.
            /// </summary>
            public void SaveStatus (WindowType type, int value)
            {
                Init ();
                FxRPlayerPrefs.SetInt(type.ToString (), value, false);
            }

        }



        /// <summary>
        /// Loads settings with defaults for missing keys, then reads the config and creates fresh
        /// record objects; the loading body runs only on the first call.
        /// </summary>
        public override void Init ()
        {
            // Called before the isInited check, so base.Init runs on every call, including the one
            // made by each getter that calls Init.
            base.Init ();

            if (isInited) {
                return;
            }
            isInited = true;

            #region 불러오기 및 초기값 세팅

            // Booleans are stored as bool.ToString output, "True" or "False", and Boolean.Parse
            // reads them back ignoring case; any other stored text throws FormatException.
            if (FxRPlayerPrefs.HasKey ("Effect_Sound")) {
                effectSound = Boolean.Parse (FxRPlayerPrefs.GetString ("Effect_Sound"));
            } else {
                effectSound = true;
            }

            if (FxRPlayerPrefs.HasKey ("BGM_Sound")) {
                bgm = Boolean.Parse (FxRPlayerPrefs.GetString ("BGM_Sound"));
            } else {
                bgm = true;
            }

            if (FxRPlayerPrefs.HasKey ("Vibration")) {
				vibration = Boolean.Parse (FxRPlayerPrefs.GetString ("Vibration"));
			} else {
				vibration = true;
            }

            // No default here: when the key is absent the field keeps its current value, and the
            // SelectedFriend getter supplies the fallback when it is null.
            if (FxRPlayerPrefs.HasKey ("Selected_Friend")) {
                selectedFriend = FxRPlayerPrefs.GetString ("Selected_Friend");
            }

            if (FxRPlayerPrefs.HasKey ("Push")) {
                push = Boolean.Parse (FxRPlayerPrefs.GetString ("Push"));
            } else {
                push = true;
            }

            if (FxRPlayerPrefs.HasKey ("LowSpecification")) {
                isLowsSecificationMode = Boolean.Parse (FxRPlayerPrefs.GetString ("LowSpecification"));
            } else {
                isLowsSecificationMode = false;
            }

            // Stored as a decimal string and parsed with Int32.Parse, e.g. "3" gives 3;
            // non-numeric text throws FormatException.
            if (FxRPlayerPrefs.HasKey (SettingType.PrevMessageBoxCount.ToString ())) {
                prevMessageBoxCount = Int32.Parse (FxRPlayerPrefs.GetString (SettingType.PrevMessageBoxCount.ToString ()));
            } else {
                prevMessageBoxCount = 0;
            }
            #endregion

            // MiniJSON decodes JSON objects to Hashtable; a top-level value that is not an object
            // leaves confighash null through the as cast.
            string jsonString = configFile.text;
            Hashtable confighash = MiniJSON.jsonDecode (jsonString) as Hashtable;

            version = new VersionData (confighash ["version"] as Hashtable);
            mode = confighash ["mode"] as string;

            // Matching is exact and case-sensitive, so "KR" falls through to English.
            string l = confighash["locale"] as string;

            if (l.Equals ("kr")) {
                locale = @"Korean";
            } else if (l.Equals ("cn")) {
                locale = @"Chinese";
            } else {
                locale = @"English";
            }
            showCoupon = true;
            // Both helpers are rebuilt on this first run, replacing any deserialized instances,
            // and initialised at once so their records are loaded before Init returns.
            userRecord = new UserRecords ();
            lastOpenWindow = new LastOpenWindow ();
            userRecord.Init ();
            lastOpenWindow.Init ();
            // Set to PLAYSTORE whatever the platform; TargetMarket has no setter.
            targetMarket = PurchaseMarket.PLAYSTORE;
        }

        /// <summary>
        /// Deletes the three stored upgrade levels but leaves userRecord's in-memory values as they
        /// are; a later setter write recreates the key, otherwise the next InitRecode loads the
        /// default level 1.
        /// </summary>
        private void DeleteUpgradeLevel ()
        {
            FxRPlayerPrefs.DeleteKey ("UserRecord.upgradeLevel_1");
            FxRPlayerPrefs.DeleteKey ("UserRecord.upgradeLevel_2");
            FxRPlayerPrefs.DeleteKey ("UserRecord.upgradeLevel_3");
            return;
        }

        /// <summary>
        /// Deletes all 14 tutorial keys; memory is left as it is, and the next InitRecode defaults
        /// each flag to 0 unless a setter writes it first.
        /// </summary>
        private void DeleteTutorial() {
            FxRPlayerPrefs.DeleteKey("UserRecord.tutorial_IngameNormal");
            FxRPlayerPrefs.DeleteKey("UserRecord.tutorial_Result");
            FxRPlayerPrefs.DeleteKey("UserRecord.tutorial_Gotcha");
            FxRPlayerPrefs.DeleteKey("UserRecord.tutorial_Inventory");
            FxRPlayerPrefs.DeleteKey("UserRecord.tutorial_GuideBook");
            FxRPlayerPrefs.DeleteKey("UserRecord.tutorial_NormalReady");
            FxRPlayerPrefs.DeleteKey("UserRecord.tutorial_HellReady");
            FxRPlayerPrefs.DeleteKey("UserRecord.tutorial_IngameHell");
            FxRPlayerPrefs.DeleteKey("UserRecord.tutorial_Main1");
            FxRPlayerPrefs.DeleteKey("UserRecord.tutorial_Main2");
            FxRPlayerPrefs.DeleteKey("UserRecord.tutorial_Main_Gotcha");
            FxRPlayerPrefs.DeleteKey("UserRecord.tutorial_Main_Buildup");
            FxRPlayerPrefs.DeleteKey("UserRecord.tutorial_Main_Quest");
            FxRPlayerPrefs.DeleteKey("UserRecord.tutorial_Reinforce");
            return;
        }

        #region 기기별 기능 설정관련

        private AndroidJavaClass pluginClass;
        private AndroidJavaObject currentActivity;

        #endregion


        public bool IsOutSceneLoadedFirst = true;

        /// <summary>
        /// True only when mode is exactly "dev"; it reads mode without calling Init.
        /// </summary>
        public bool IsDebug {
            get {
                return Mode == @"dev";
            }
        }

        #region Property

        /// <summary>
        /// Setting registers or unregisters with PushManager, then persists all settings.
        /// </summary>
        public bool Push {
            get {
                Init ();
                return push;
            }
            set {
                push = value;
                if (push) {
                    PushManager.Instance.Register ();
                } else {
                    PushManager.Instance.Unregister ();
                }
                SaveStatus ();
            }
        }

        /// <summary>
        /// Reads force Init; IsVibratable gates the result and returns true, so the stored flag
        /// decides.
        /// </summary>
        public bool Vibration {
            get {
                Init ();

                if (!IsVibratable ()) {
                    return false;
                }

                return vibration;
            }
            set {
                // Vibrates the device once, only on a change from off to on; setting true while
                // already true does not vibrate.
                if (!vibration && value) {
					Handheld.Vibrate ();
				}
				vibration = value;
                SaveStatus ();
            }
        }

        public bool EffectSound {
            get {
                Init ();
                return effectSound;
            }
            set {
                effectSound = value;
                SaveStatus ();
            }
        }


        /// <summary>
        /// Persists first, then starts the MAIN background music or stops it; with no
        /// SoundController instance only the saved flag changes.
        /// </summary>
        public bool BGM {
            get {
                Init ();
                return bgm;
            }
            set {
                bgm = value;
                SaveStatus ();

                if (bgm) {
                    if (SoundController.Instance != null) {
                        SoundController.Instance.PlayBGM (SoundController.CurrentBGMType.MAIN);
                    }
                } else if (!bgm && SoundController.Instance != null) {
                    SoundController.Instance.StopBGM();
                }
            }
        }
        
        /// <summary>
        /// Unlike the other settings, this getter does not call Init, so before Init it returns the
        /// serialized value rather than the saved one.
        /// </summary>
        public bool IsLowsSecificationMode {
            get {
                return isLowsSecificationMode;
            }
            set {
                isLowsSecificationMode = value;
                SaveStatus ();
            }
        }

        /// <summary>
        /// Returns the selected friend id, replacing it with the default when it is null or, once
        /// FriendsStorage exists, when the id is in none of the friend, invite or recommend id
        /// lists. The replacement goes through the setter, so a read can save all settings and
        /// raise OnSelectedFriendChanged.
        /// </summary>
        public String SelectedFriend {
            get {
                Init ();
                if (selectedFriend == null) {
                    // "T" + 3 + "_66" concatenates to the string "T3_66".
                    SelectedFriend = "T" + 3 + "_66";
                } else if (ModelManager.Instance.FriendsStorage != null && 
                    (!ModelManager.Instance.FriendsStorage.FriendIds.Contains(selectedFriend) && (!ModelManager.Instance.FriendsStorage.InviteFriendIds.Contains(selectedFriend) && (!ModelManager.Instance.FriendsStorage.RecommendFriendIds.Contains(selectedFriend)))))
                {
                    SelectedFriend = "T" + 3 + "_66";
                }

                return selectedFriend;
            }
            set {
                // The value is stored as given, with no check against the friend lists; the getter
                // applies those checks on the next read.
                selectedFriend = value;
                SaveStatus ();
                if (OnSelectedFriendChanged != null) {
                    OnSelectedFriendChanged ();
                }
            }
        }

        public String Mode {
            get {
                return mode;
            }
        }

        public String Locale {
            get {
                return locale;
            }
        }

        public VersionData Version {
            get {
                return version;
            }
        }

        #endregion

        /// <summary>
        /// Writes all seven settings whichever one changed, each as a string with false as the
        /// third argument. The leading Init means a setter used before Init first triggers a load
        /// that replaces the fields from prefs before they are written.
        /// </summary>
        public void SaveStatus ()
        {
            Init ();
            // "" + effectSound turns the bool into "True" or "False", the form Init parses back
            // with Boolean.Parse.
            FxRPlayerPrefs.SetString ("Effect_Sound", "" + effectSound, false);
            FxRPlayerPrefs.SetString ("BGM_Sound", "" + bgm, false);
            FxRPlayerPrefs.SetString ("Vibration","" + vibration, false);
            FxRPlayerPrefs.SetString ("Selected_Friend", selectedFriend, false);
            FxRPlayerPrefs.SetString ("Push", "" + push, false);
            FxRPlayerPrefs.SetString ("LowSpecification", "" + isLowsSecificationMode, false);
            FxRPlayerPrefs.SetString (SettingType.PrevMessageBoxCount.ToString(), prevMessageBoxCount.ToString(), false);
        }

        /// <summary>
        /// Forces Init, whose loading body sets the market to PLAYSTORE.
        /// </summary>
        public PurchaseMarket TargetMarket {
            get {
                Init ();
                return targetMarket;
            }
        }

        [SerializeField]
        private PurchaseMarket targetMarket;

        /// <summary>
        /// Returns true once Init has run; the Vibration getter still checks it before using the
        /// stored flag.
        /// </summary>
        public bool IsVibratable ()
        {
            Init ();
            return true;
        }
    }
}
