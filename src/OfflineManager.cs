/*
 * Stands in for the game server in offline play: handlers take a request Hashtable and return a
 * server-style reply with shSuccess 0 or an error code. State lives in JSON files and in
 * FxRPlayerPrefs entries. The files are AES-encrypted with the device identifier and checked
 * against an MD5 kept in FxRPlayerPrefs; the prefs entries hold Ruby, Crystal, summon stones and
 * inventory capacities. Awake sets defaults; DataFileChecker then, through DataController, creates
 * or loads the files into the shared slotData, offlineData and inventory tables and the API cache.
 * SaveOfflieDataByURL later merges the update and del lists of replies into those files. Market
 * purchases run as coroutines that poll billingResult.
 */
using System.Security.Cryptography;
using System.Text;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Telreto;
using Telreto.FxR;
using Telreto.FxR.GUI;
using Telreto.FxR.Api;
using Telreto.FxR.Util;
using Telreto.FileSystem;
using Telreto.HttpUtil;
using UnityEngine;

/// <summary>
/// Reached through the static Instance property, which finds it by GameObject name; Awake does not
/// assign it, so the scene needs an object named by lookupName that carries this component.
/// </summary>
public class OfflineManager : MonoBehaviour
{
    /// <summary>
    /// InitializePlayerPrefs caps the stored PackageShopOpenCheckCount with this value: a saved
    /// count of 5 or more is rewritten to 4.
    /// </summary>
    public const int PackageShopOpenCount = 5;
    public const int GotchaShopOpenCount = 3;

    /// <summary>
    /// Name passed to GameObject.Find on the first Instance access.
    /// </summary>
    protected static string lookupName = "OfflineManager";

    private static OfflineManager instance;
    /// <summary>
    /// Looks the component up at most once. After the first access didFindBefore is true, so if the
    /// object was missing then, every later access returns null without searching again, even if
    /// the object appears afterwards.
    /// </summary>
    public static OfflineManager Instance
    {
        get {
            if (instance == null && !didFindBefore)
            {
                GameObject found = GameObject.Find(lookupName);
                instance = found != null ? found.GetComponent<OfflineManager>() : null;
				
                if (instance == null)
                {
                    Debug.Log("Couldn't find GameObject: " + lookupName);
                }
                didFindBefore = true;
				
                return instance;
            }
            else
            {
                return instance;
            }
        }
    }
    /// <summary>
    /// Static, so the one-time lookup is not repeated for the rest of the run.
    /// </summary>
    static bool didFindBefore = false;

    
    // 서버 시스템 분기, 처리를 OfflineManger에서 통합으로 처리함.
    // 오프라인 서비스로 사용할경우 isOfflineMode 값을 true로 설정하면
    // 오프라인 서비스로, false로 설정할 경우 온라인 서비스로 사용함
    [SerializeField]
    private bool isDebugSave = false;
    [SerializeField]
    private bool isOfflineMode = false;
    /// <summary>
    /// The setter persists the flag as bool.ToString text ("True" or "False"), which Awake reads
    /// back with bool.Parse; assigning the field directly skips that persistence.
    /// </summary>
    public bool IsOfflineMode
    {
        get
        {
            return isOfflineMode;
        }
        set
        {
            FxRPlayerPrefs.SetString("OfflineMode", value.ToString());
            isOfflineMode = value;
        }
    }

    /// <summary>
    /// Last code passed to DataController. notFoundData and inValidMd5Hash trigger nothing else, so
    /// this field is the only trace those two outcomes leave.
    /// </summary>
    [SerializeField]
    private SaveResultCode saveResultCode = SaveResultCode.none;
    public SaveResultCode SaveResult
    {
        get { return saveResultCode; }
    }

    /// <summary>
    /// ChangedOnline sets this to connectedOnline once it has dispatched the popup for
    /// connectionReason; any other value can only arrive through the public setter.
    /// </summary>
    [SerializeField]
    private ConnectionStates connectionState = ConnectionStates.none;
    public ConnectionStates ConnectionState
    {
        get { return connectionState; }
        set { connectionState = value; }
    }

    /// <summary>
    /// Written by OnlineConnectionPopup only while the network is reachable, and read by
    /// ChangedOnline to choose which page or popup to open.
    /// </summary>
    [SerializeField]
    private ConnectionReasons connectionReason = ConnectionReasons.none;
    public ConnectionReasons ConnectionReason
    {
        get { return connectionReason; }
    }

    // 기본 로직 데이터
    [SerializeField]
    private TextAsset actorLevelUp_OptionChange_Template;
    [SerializeField]
    private TextAsset weaponLevelUp_OptionChange_Template;
    [SerializeField]
    private TextAsset itemSell_Template;
    [SerializeField]
    private TextAsset productPurchase_Template;
    /// <summary>
    /// Decoded in Awake from the actor and weapon templates. ItemTraning, ItemChangeOption,
    /// ItemReinforce and ItemCompose overwrite selected keys and return this same instance as their
    /// reply. A key written by one call, for example "del", therefore stays in the table for the
    /// next call unless that call overwrites it.
    /// </summary>
    private Hashtable actorLevelUp_OptionChange = null;
    private Hashtable weaponLevelUp_OptionChange = null;
    private Hashtable itemSell = null;
    private Hashtable productPurchase = null;

    // 데이터 리스트
    [SerializeField]
    private List<string> offlieDataList;
    /// <summary>
    /// Subset of the data files that LoadData(false) reads and that CreateOfflineData applies to
    /// the API cache in online mode; offlieDataList holds the full set that DataFileChecker checks.
    /// </summary>
    [SerializeField]
    private List<string> onlineDataList;
    /// <summary>
    /// Entries of the form key:max, split on ':' in Awake; for example "shield:10" caps shield at
    /// 10, so InsertItem rejects an eleventh.
    /// </summary>
    [SerializeField]
    private List<string> itemMoneyMaxList;
    /// <summary>
    /// Item caps wrapped in SecureInt, filled in Awake and read only through GetItemMaxCount.
    /// </summary>
    private Dictionary<string, SecureInt> sercureMaxCountList;

    // 팝업 리소스 경로
    [SerializeField]
    private string invitePath = null;
    /// <summary>
    /// Resource paths that ChangedOnline hands to GUIController when it opens the page or popup the
    /// player asked for before going online.
    /// </summary>
    [SerializeField]
    private string gotchaPath = null;
    [SerializeField]
    private string noticePath = null;
    [SerializeField]
    private string friendPath = null;
    [SerializeField]
    private string rubyPath = null;
    [SerializeField]
    private string crystalPath = null;
    [SerializeField]
    private string mailBoxPath = null;
    [SerializeField]
    private string presentPointPath = null;
    [SerializeField]
    private string loginPopupPath = null;
    [SerializeField]
    private string inventoryPopupPath = null;

    private Hashtable userInfoData;

    /// <summary>
    /// GetGameStartBooster walks this array from index 2, so only shield, rubyplus and magnet are
    /// consumed there; berserk and revival are reduced in GetGameEnd instead.
    /// </summary>
    private readonly string[] USEABLE_ITEM_KEYS = new string[] { "berserk", "revival", "shield", "rubyplus", "magnet" };
    /// <summary>
    /// Capacity floor: InitializePlayerPrefs raises a stored weapon or character capacity below 20
    /// to 20, e.g. a stored 12 becomes 20.
    /// </summary>
    private readonly int INVENTORY_MIN = 20;
    /// <summary>
    /// Capacity ceiling: the MaxCount getters return at most 200, AddInventoryMaxCount never stores
    /// more, and purchases that would extend an inventory already at 200 get code 212.
    /// </summary>
    private readonly int INVENTORY_MAX = 200;
    /// <summary>
    /// First value of the InventoryIndex counter that MakeCharacter and MakeWeapon use for new item
    /// keys, so the first generated key ends in ".6".
    /// </summary>
    private readonly int INVENTORY_START_INDEX = 6;
    private string test = "{\"QuestList\":[{\"Idx\":9223372036854775807,\"IsGetReward\":true,\"QuestSpecIdx\":2147483647}],\"Type\":0,\"shSuccess\":32767}";
    /// <summary>
    /// Billing state read by the purchase coroutines. It is set to "0" before a market purchase,
    /// "1" by the success callback, and "2" or "3" by OnFailed ("3" when canceled). The coroutines
    /// yield each frame while it is "0". All three purchase coroutines share this single field.
    /// </summary>
    private string billingResult = "0";
    private readonly int crystalLevelUp = 5;

    /// <summary>
    /// Mirrors a server reply into the local files by request name. Login, slot and race-start
    /// replies are stored whole, and inventory fetches replace the cached table. Item-changing
    /// replies are merged entry by entry through their "update" and "del" lists.
    /// ReqEndRaceProcessor and any name not listed store nothing.
    /// </summary>
    public void SaveOfflieDataByURL(string url, Hashtable data)
    {
        // In debug builds the bulk actor and weapon requests are routed into the update-merge
        // branch below, so their "update" lists are merged like any other item change.
        bool isDebugUrl = false;
        if (Debug.isDebugBuild)
        {
            isDebugUrl = (url.Equals("ReqAllActor") || url.Equals("ReqAllWeapon"));
        }

        // 로그인
        if (url.Equals("ReqLoginProcessor"))
        {
            Instance.SaveOfflieData("LoginInfo.json", data);
        }
        // 슬롯 변경 및 장착
        else if (url.Equals("ReqSwapSlotProcessor") || url.Equals("ReqEquipProcessor") ||
            url.Equals("ReqSlotProcessor") || url.Equals("ReqChangeRepresentSlotProcessor"))
        {
            // Any of the four slot requests replaces Slot.json with the whole reply; the in-memory
            // slotData is not changed by this branch.
            Instance.SaveOfflieData("Slot.json", data);
        }
        // 시작
        else if (url.Equals("ReqStartRaceProcessor"))
        {
            // The race-start reply replaces OfflineData.json as is; the SecureInt values in
            // offlineData stay as they were until the file is loaded again.
            Instance.SaveOfflieData("OfflineData.json", data);
        }
        // 결과
        else if (url.Equals("ReqEndRaceProcessor"))
        {

        }
        // 인벤토리 가져오기
        else if (url.Equals("ReqWeaponInventoryProcessor"))
        {
            // The cached table is replaced before the write, so later reads through
            // WeaponInventory see the fetched list without decoding the file.
            weaponInventory = data;
            Instance.SaveOfflieData("WeaponInventory.json", data);
        }
        else if (url.Equals("ReqCharacterInventoryProcessor"))
        {
            characterInventory = data;
            Instance.SaveOfflieData("CharacterInventory.json", data);
        }
        // 인벤토리 업데이트
        else if (url.Equals("ReqItemLevelUpProcessor") || url.Equals("ReqDrawGotchaProcessor") ||
            url.Equals("ReqNewDrawGotchaProcessor") ||
            url.Equals("ReqCountDrawGotchaProcessor") || url.Equals("ReqDrawMileageGotchaProcessor") ||
            url.Equals("ReqItemChangeOptionProcessor") || url.Equals("ReqGetQuestRewardPrecessor") ||
            url.Equals("ReqAchievementInstantlyCompletePrecessor") || url.Equals("ReqPostTakeAllProcessorOffline") ||
            url.Equals("ReqPostTakeProcessorOffline") || url.Equals("ReqBuyPackage") || isDebugUrl)
        {
            // Each update entry has a Key of the form <table>.<index>, e.g. "WeaponInventory.42".
            // The part before the first dot picks the table and the list inside it, and the part
            // after the last dot is matched against item keys. A reply without an "update" list
            // ends the method here.
            ArrayList update = data != null ? data["update"] as ArrayList : null;
            if (update == null)
                return;

            Hashtable weaponTable = null;
            Hashtable characterTable = null;
            foreach (Hashtable itemHashtable in update)
            {
                string key = itemHashtable["Key"] as string;
                if (key == null)
                    continue;

                string[] split = key.Split('.');
                // Each table is fetched at most once per reply through its property, which decodes
                // the file only if the cached field is still null. A table is written back only if
                // some entry touched it.
                if (weaponTable == null && split.First().Equals("WeaponInventory"))
                {
                    weaponTable = WeaponInventory;
                }
                if (characterTable == null && split.First().Equals("CharacterInventory"))
                {
                    characterTable = CharacterInventory;
                }

                // Keys with any other prefix, such as currency or counter entries, are left out of
                // this merge.
                if (!split.First().Equals("WeaponInventory") && !split.First().Equals("CharacterInventory"))
                    continue;

                // The item list sits in the table under the same name as the prefix, e.g.
                // table["WeaponInventory"].
                ArrayList list = split.First().Equals("WeaponInventory") ? weaponTable[split.First()] as ArrayList : characterTable[split.First()] as ArrayList;
                if (list == null)
                    continue;

                bool isCheck = false;
                foreach (Hashtable item in list)
                {
                    // An existing item with the same index gets its Value replaced in place, and
                    // the break ends the search at the first match.
                    if (item["Key"].ToString().Equals(split.Last()))
                    {
                        item["Value"] = itemHashtable["Value"];
                        isCheck = true;
                        break;
                    }
                }

                if (!isCheck)
                {
                    // With no match, a shallow copy of the reply entry is appended with its Key
                    // shortened to the index, e.g. "WeaponInventory.42" becomes "42", which is how
                    // stored items are keyed. Copying first leaves the reply entry's own Key
                    // unchanged.
                    Hashtable inventory = new Hashtable(itemHashtable);
                    inventory["Key"] = split.Last();
                    list.Add(inventory);
                }
            }

            if (weaponTable != null)
            {
                Instance.SaveOfflieData("WeaponInventory.json", weaponTable);
            }
            if (characterTable != null)
            {
                Instance.SaveOfflieData("CharacterInventory.json", characterTable);
            }
        }
        // 인벤토리 삭제
        else if (url.Equals("ReqItemSellProcessor"))
        {
            // del holds full keys such as "CharacterInventory.7", each naming one item to drop
            // from the cached table.
            ArrayList del = data != null ? data["del"] as ArrayList : null;
            foreach (object item in del)
            {
                string key = item as string;
                if (key == null)
                    continue;

                string[] split = key.Split('.');
                Hashtable inventory = null;
                if (split.First().Equals("WeaponInventory"))
                {
                    inventory = this.weaponInventory;
                }
                if (split.First().Equals("CharacterInventory"))
                {
                    inventory = this.characterInventory;
                }

                if (split.First().Equals("WeaponInventory") || split.First().Equals("CharacterInventory"))
                {
                    ArrayList list = inventory[split.First()] as ArrayList;
                    if (list != null)
                    {
                        foreach (Hashtable hashtable in list)
                        {
                            if (hashtable["Key"].ToString().Equals(split.Last()))
                            {
                                // The break right after Remove is required: the ArrayList
                                // enumerator throws on its next step once the list has been
                                // changed.
                                list.Remove(hashtable);
                                break;
                            }
                        }
                    }
                }

                // The file is rewritten after each deleted key, so a del list with three keys
                // writes its file three times.
                Instance.SaveOfflieData(split.First() + ".json", inventory);
            }
        }
        // 강화, 합성
        else if (url.Equals("ReqReinforce") || url.Equals("ReqCompose"))
        {
            // Reinforce and compose replies carry both lists. Entries in "update" are merged and
            // written first; then both tables are reloaded from their files and the "del" keys are
            // removed.
            ArrayList update = data != null ? data["update"] as ArrayList : null;
            if (update != null)
            {
                Hashtable weaponTable = null;
                Hashtable characterTable = null;
                foreach (Hashtable itemHashtable in update)
                {
                    string key = itemHashtable["Key"] as string;
                    if (key == null)
                        continue;

                    string[] split = key.Split('.');
                    if (weaponTable == null && split.First().Equals("WeaponInventory"))
                    {
                        weaponTable = WeaponInventory;
                    }
                    if (characterTable == null && split.First().Equals("CharacterInventory"))
                    {
                        characterTable = CharacterInventory;
                    }

                    if (!split.First().Equals("WeaponInventory") && !split.First().Equals("CharacterInventory"))
                        continue;

                    ArrayList list = split.First().Equals("WeaponInventory") ? weaponTable[split.First()] as ArrayList : characterTable[split.First()] as ArrayList;
                    if (list == null)
                        continue;

                    bool isCheck = false;
                    foreach (Hashtable item in list)
                    {
                        if (item["Key"].ToString().Equals(split.Last()))
                        {
                            item["Value"] = itemHashtable["Value"];
                            isCheck = true;
                            break;
                        }
                    }

                    if (!isCheck)
                    {
                        Hashtable inventory = new Hashtable(itemHashtable);
                        inventory["Key"] = split.Last();
                        list.Add(inventory);
                    }
                }

                if (weaponTable != null)
                {
                    Instance.SaveOfflieData("WeaponInventory.json", weaponTable);
                }
                if (characterTable != null)
                {
                    Instance.SaveOfflieData("CharacterInventory.json", characterTable);
                }
            }
            // Replaces both cached tables with freshly decoded file contents, so the delete pass
            // below works on what was just written. The reloaded tables are new objects, distinct
            // from the ones merged above.
            string result;
            Instance.LoadOfflineData("CharacterInventory.json", out result);
            characterInventory = MiniJSON.jsonDecode(result) as Hashtable;

            Instance.LoadOfflineData("WeaponInventory.json", out result);
            weaponInventory = MiniJSON.jsonDecode(result) as Hashtable;

            // Deletion uses the same prefix and index matching as the merge; the properties now
            // return the reloaded tables.
            ArrayList del = data != null ? data["del"] as ArrayList : null;
            if (del != null)
            {
                Hashtable weaponTable = null;
                Hashtable characterTable = null;
                foreach (object item in del)
                {
                    string key = item as string;
                    if (key == null)
                        continue;

                    string[] split = key.Split('.');
                    if (weaponTable == null && split.First().Equals("WeaponInventory"))
                    {
                        weaponTable = WeaponInventory;
                    }
                    if (characterTable == null && split.First().Equals("CharacterInventory"))
                    {
                        characterTable = CharacterInventory;
                    }

                    if (!split.First().Equals("WeaponInventory") && !split.First().Equals("CharacterInventory"))
                        continue;

                    ArrayList list = split.First().Equals("WeaponInventory") ? weaponTable[split.First()] as ArrayList : characterTable[split.First()] as ArrayList;
                    if (list == null)
                        continue;

                    foreach (Hashtable hashtable in list)
                    {
                        if (hashtable["Key"].ToString().Equals(split.Last()))
                        {
                            // Remove then break, for the same enumerator reason as in the sell
                            // branch.
                            list.Remove(hashtable);
                            break;
                        }
                    }
                }

                if (weaponTable != null)
                {
                    Instance.SaveOfflieData("WeaponInventory.json", weaponTable);
                }
                if (characterTable != null)
                {
                    Instance.SaveOfflieData("CharacterInventory.json", characterTable);
                }
            }
        }
    }

    /// <summary>
    /// Serializes with MiniJSON, then the string overload encrypts and stores the text.
    /// </summary>
    public void SaveOfflieData(string fileName, Hashtable data)
    {
        SaveOfflieData(fileName, MiniJSON.jsonEncode(data));
    }

    /// <summary>
    /// The steps run in this order: encrypt the JSON with the device's unique identifier as the key
    /// argument, hash the encrypted text with MD5, store that hash in FxRPlayerPrefs under the file
    /// name, then write the encrypted text to the Data folder. LoadOfflineData hashes the raw file
    /// text, so the two hashes agree only while the file holds exactly what was written here.
    /// </summary>
    public void SaveOfflieData(string fileName, string data)
    {
        // 암호화
        data = Crypto.EncryptStringAES(data, UnityEngine.SystemInfo.deviceUniqueIdentifier);
        string hash = Crypto.GetMd5Hash(data);

        FxRPlayerPrefs.SetString(fileName, hash);
        FileManager.Instance.SaveData(FileManager.Folder_Type.Data, fileName, data);
    }

    /// <summary>
    /// Returns none with null output when the file does not exist, so callers must tell a missing
    /// file from a good read by the output, not the code. When a stored hash differs from the MD5
    /// of the file text, it returns inValidMd5Hash and outputData still holds the undecrypted text.
    /// </summary>
    public SaveResultCode LoadOfflineData(string fileName, out string outputData)
    {
        if (!FileManager.Instance.FileCheck(FileManager.Folder_Type.Data, fileName))
        {
            outputData = null;
            return SaveResultCode.none;
        }

        outputData = FileManager.Instance.FileRead_String(FileManager.Folder_Type.Data, fileName);
        if (outputData != null)
        {
            string tampered = Crypto.GetMd5Hash(outputData);

            // A file with no hash entry in FxRPlayerPrefs is decrypted without any comparison.
            if (FxRPlayerPrefs.HasKey(fileName))
            {
                string hash = FxRPlayerPrefs.GetString(fileName);
                if (tampered != hash)
                {
                    return SaveResultCode.inValidMd5Hash;
                }
            }
            outputData = Crypto.DecryptStringAES(outputData, UnityEngine.SystemInfo.deviceUniqueIdentifier);
        }
        return SaveResultCode.none;
    }

    #region [U3D Structure]
    #region [StartFuctions]
    /// <summary>
    /// The order matters. The templates must be decoded before any item handler runs.
    /// InitializePlayerPrefs creates the OfflineMode entry that bool.Parse reads below. The cap
    /// list must be parsed before GetItemMaxCount is used. The data files are not read here;
    /// DataFileChecker does that when it is called.
    /// </summary>
    private void Awake() {

        actorLevelUp_OptionChange = MiniJSON.jsonDecode(actorLevelUp_OptionChange_Template.text) as Hashtable;
        weaponLevelUp_OptionChange = MiniJSON.jsonDecode(weaponLevelUp_OptionChange_Template.text) as Hashtable;

        InitializePlayerPrefs();
        foreach (string data in offlieDataList)
        {
            // Registers each data file name with a null table; Dictionary.Add throws if
            // offlieDataList names the same file twice.
            saveHashTableList.Add(data, null);
        }

        // The entry exists at this point because InitializePlayerPrefs writes "False" when it is
        // missing.
        isOfflineMode = bool.Parse(FxRPlayerPrefs.GetString("OfflineMode"));

        sercureMaxCountList = new Dictionary<string, SecureInt>();
        foreach (string item in itemMoneyMaxList)
        {
            // An entry without ':' makes split[1] throw IndexOutOfRangeException, a non-integer
            // cap makes int.Parse throw, and a repeated key makes Dictionary.Add throw.
            string[] split = item.Split(':');
            sercureMaxCountList.Add(split[0], new SecureInt(int.Parse(split[1])));
        }
    }

    
    /// <summary>
    /// Creates prefs entries only where a key is missing, so a second call from
    /// InitializeOfflineData keeps most stored progress. The steps marked below run or adjust
    /// values on every call.
    /// </summary>
    private void InitializePlayerPrefs() {
        // PlayerPrefs
        if (!FxRPlayerPrefs.HasKey("OfflineMode")) {
            FxRPlayerPrefs.SetString("OfflineMode", false.ToString());
        }
        if (!FxRPlayerPrefs.HasKey("LastApUpdateTime")) {
            // -1 remains until SaveApInfo stores a real update time.
            FxRPlayerPrefs.SetDouble("LastApUpdateTime", -1);
        }
        if (!FxRPlayerPrefs.HasKey("isShowPromotionEventPopup")) {
            // Goes through the property so the false value is also written back to prefs as 0.
            IsShowPromotionPopup = false;
        }
        else {
            IsShowPromotionPopup = Convert.ToBoolean(FxRPlayerPrefs.GetInt("isShowPromotionEventPopup"));
        }

        // Runs on every initialization and passes "NONE" to SaveNickName, which writes it whenever
        // the stored nickname compares unequal to that text.
        SaveNickName("NONE");

        // Converts any gold or ruby summon stones left in prefs into Crystal and Ruby each time
        // initialization runs.
        SummonStoneToMoney();

        if (!FxRPlayerPrefs.HasKey("PresentPoint")) {
            FxRPlayerPrefs.SetInt("PresentPoint", 0);
        }
        // 가챠 마일리지
        if (!FxRPlayerPrefs.HasKey("GotchaMileage")) {
            FxRPlayerPrefs.SetInt("GotchaMileage", 0);
        }
        // 가챠 뽑기권
        if (!FxRPlayerPrefs.HasKey("GotchaTicket")) {
            FxRPlayerPrefs.SetInt("GotchaTicket", 0);
        }
        // 가챠 테이블 생성 시간
        if (!FxRPlayerPrefs.HasKey("GotchaTableCreateTime")) {
            FxRPlayerPrefs.SetDouble("GotchaTableCreateTime", 0d);
        }

        // 기본 인벤토리 카운트
        if (!FxRPlayerPrefs.HasKey("WeaponInvenCount")) {
            // A missing or too small capacity becomes 20, e.g. a stored 12 becomes 20. Larger
            // values are kept here and capped at 200 by the MaxCount getters.
            FxRPlayerPrefs.SetDouble("WeaponInvenCount", INVENTORY_MIN);
        }
        else {
            if (FxRPlayerPrefs.GetDouble("WeaponInvenCount") < INVENTORY_MIN) {
                FxRPlayerPrefs.SetDouble("WeaponInvenCount", INVENTORY_MIN);
            }
        }

        if (!FxRPlayerPrefs.HasKey("CharacterInvenCount")) {
            FxRPlayerPrefs.SetDouble("CharacterInvenCount", INVENTORY_MIN);
        }
        else {
            if (FxRPlayerPrefs.GetDouble("CharacterInvenCount") < INVENTORY_MIN) {
                FxRPlayerPrefs.SetDouble("CharacterInvenCount", INVENTORY_MIN);
            }
        }

        if (!FxRPlayerPrefs.HasKey("InventoryIndex")) {
            // Starting counter for generated item keys; AddInventoryIndex advances it after each
            // new item.
            FxRPlayerPrefs.SetDouble("InventoryIndex", INVENTORY_START_INDEX);
        }

        if (!FxRPlayerPrefs.HasKey("InstallDateTime")) {
            // Recorded once, on the first run, as DateTime.Now.Ticks in text form.
            FxRPlayerPrefs.SetString("InstallDateTime", DateTime.Now.Ticks.ToString());
        }

        if (!FxRPlayerPrefs.HasKey("PackageBuyCheck")) {
            // The placeholder is the four-letter text "null", not a null reference.
            FxRPlayerPrefs.SetString("PackageBuyCheck", "null");
        }

        if (!FxRPlayerPrefs.HasKey("PackageBuyCheckNew")) {
            FxRPlayerPrefs.SetString("PackageBuyCheckNew", "null");
        }
        if (!FxRPlayerPrefs.HasKey("PackageShopOpenCheckCount")) {
            FxRPlayerPrefs.SetInt("PackageShopOpenCheckCount", 0);
        }
        else
        {
            // A stored count of 5 or more is reset to 4, one below PackageShopOpenCount.
            if (FxRPlayerPrefs.GetInt("PackageShopOpenCheckCount") >= PackageShopOpenCount)
            {
                FxRPlayerPrefs.SetInt("PackageShopOpenCheckCount", 4);
            }
        }

        if (!FxRPlayerPrefs.HasKey("showCouponCheck"))
        {
            FxRPlayerPrefs.SetInt("showCouponCheck", 1);
        }
    }

    /// <summary>
    /// Counts the missing files of offlieDataList in the Data folder and picks one of three
    /// outcomes. If some but not all are missing, notFoundData is only recorded. If all are
    /// missing, the files are created from BasicData; if none are, they are loaded. With four
    /// names, 2 missing gives notFoundData, 4 init and 0 load; an empty list counts as all missing
    /// and goes to init.
    /// </summary>
    public void DataFileChecker(bool isOffline) {
        int noFile = 0;
        foreach (string dataTitle in offlieDataList) {
            if (!FileManager.Instance.FileCheck(FileManager.Folder_Type.Data, dataTitle)) {
				noFile++;
            }
        }
        if (noFile != 0 && noFile < offlieDataList.Count)
        {
            DataController(SaveResultCode.notFoundData);
            return;
        }
        else if (noFile == offlieDataList.Count) {
            DataController(isOffline ? SaveResultCode.initDataForOfflne : SaveResultCode.initDataForOnline);
        }
        else {
            DataController(isOffline ? SaveResultCode.loadDataForOffline : SaveResultCode.loadDataForOnline);
        }
    }

    /// <summary>
    /// Reapplies the default prefs, then overwrites every data file with its bundled BasicData copy
    /// and applies all of them to the API cache, as in offline mode.
    /// </summary>
    public void InitializeOfflineData()
    {
        InitializePlayerPrefs();
        CreateOfflineData(true);
    }

    /// <summary>
    /// For each data file name it loads the bundled TextAsset, stores an encrypted copy and decodes
    /// it. The four known files are kept in their cached fields, and the table goes to ApiManager's
    /// cache: every file in offline mode, only onlineDataList names online. A name with no bundled
    /// asset leaves db null, and db.text throws.
    /// </summary>
    private void CreateOfflineData(bool isOffline) {
        foreach (string dataName in offlieDataList) {
            TextAsset db = Resources.Load("BasicData/" + dataName) as TextAsset;

            SaveOfflieData(dataName, db.text);

            Hashtable hashTable = MiniJSON.jsonDecode(db.text) as Hashtable;
            if (dataName == "OfflineData.json")
            {
                // Shallow clone, then every value except ApGetTime is replaced by a SecureInt
                // parsed from its text, e.g. an AP of 5 becomes SecureInt(5). A value that is not
                // an integer makes int.Parse throw. ApGetTime keeps its decoded value.
                offlineData = hashTable.Clone() as Hashtable;
                foreach (DictionaryEntry item in hashTable)
                {
                    if (!item.Key.ToString().Equals("ApGetTime"))
                    {
                        offlineData[item.Key] = new SecureInt(int.Parse(hashTable[item.Key].ToString()));
                    }
                }
            }
            else if (dataName == "Slot.json")
            {
                slotData = hashTable;
            }
            else if (dataName == "CharacterInventory.json")
            {
                CharacterInventory = hashTable;
            }
            else if (dataName == "WeaponInventory.json")
            {
                WeaponInventory = hashTable;
            }

            if (isOffline) {
                ApiManager.Instance.Cache.Apply(hashTable);
            }
            else {
                // List.Find returns null when no name matches, so only files listed in
                // onlineDataList reach the cache in online mode.
                if (onlineDataList.Find((name) => { return name == dataName; }) != null)
                {
                    ApiManager.Instance.Cache.Apply(hashTable);
                }
            }
            // Releases the TextAsset once its text has been stored and decoded; the decoded
            // Hashtable does not depend on it.
            Resources.UnloadAsset(db);
        }
        // User info and inventory capacities come from prefs rather than files, so they are
        // applied to the cache separately, and only in offline mode.
        if (isOffline) {
            ApplyUserInfo();
            ApplyInventoryCount();
        }
    }

    /// <summary>
    /// Reads each listed file and caches it like CreateOfflineData, but every file read with code
    /// none is applied to the cache, online or not. A file that fails its hash check goes to
    /// DataController, which only records inValidMd5Hash, and the loop continues with the remaining
    /// files.
    /// </summary>
    private void LoadData(bool isOffline) {
        List<string> fileNameList = isOffline ? offlieDataList : onlineDataList;
        foreach (string fileName in fileNameList) {
            string outputData;
            SaveResultCode result = LoadOfflineData(fileName, out outputData);
            if (result == SaveResultCode.none)
            {
                Hashtable hashTable = MiniJSON.jsonDecode(outputData) as Hashtable;
                if (fileName == "OfflineData.json")
                {
                    offlineData = hashTable.Clone() as Hashtable;
                    foreach (DictionaryEntry item in hashTable)
                    {
                        if (!item.Key.ToString().Equals("ApGetTime"))
                        {
                            offlineData[item.Key] = new SecureInt(int.Parse(hashTable[item.Key].ToString()));
                        }
                    }
                }
                else if (fileName == "Slot.json")
                {
                    slotData = hashTable;
                }
                else if (fileName == "CharacterInventory.json")
                {
                    CharacterInventory = hashTable;
                }
                else if (fileName == "WeaponInventory.json")
                {
                    WeaponInventory = hashTable;
                }
                ApiManager.Instance.Cache.Apply(hashTable);
            }
            else {
                // Only inValidMd5Hash reaches here, because LoadOfflineData returns none for a
                // missing file as well as for a good one.
                DataController(result);
            }
        }
        if (isOffline) {
            ApplyUserInfo();
            ApplyInventoryCount();
        }
    }

    /// <summary>
    /// Stores the code in SaveResult before acting, so callers can read the outcome afterwards. The
    /// init and load cases create or read the files. none, notFoundData and inValidMd5Hash only
    /// leave the code behind.
    /// </summary>
    private void DataController(SaveResultCode saveCode) {
        saveResultCode = saveCode;
        switch (saveCode) {
            case SaveResultCode.none: {
                    break;
                }
            case SaveResultCode.initDataForOfflne: {
                    CreateOfflineData(true);
                    break;
                }
            case SaveResultCode.initDataForOnline: {
                    CreateOfflineData(false);
                    break;
                }
            case SaveResultCode.inValidMd5Hash: {
                    break;
                }
            case SaveResultCode.notFoundData: {
                    break;
                }
            case SaveResultCode.loadDataForOffline: {
                    LoadData(true);
                    break;
                }
            case SaveResultCode.loadDataForOnline: {
                    LoadData(false);
                    break;
                }
        }
    }
    #endregion

    #region [FunctionList]
    Dictionary<string, Hashtable> saveHashTableList = new Dictionary<string, Hashtable>();

    private Hashtable EncodeItemSecureData(Hashtable data) {
        return null;
    }

    /// <summary>
    /// offlineData keeps SecureInt wrappers in memory. The file gets a shallow clone in which each
    /// SecureInt is replaced by its int value, so JSON encoding sees plain numbers; offlineData
    /// itself is not changed.
    /// </summary>
    private void ChangedOfflineDataUnSecureSave() {
        Hashtable nonSecureOfflineDataHashTable = offlineData.Clone() as Hashtable;
        foreach (DictionaryEntry item in offlineData) {
            // GetType equality matches SecureInt exactly; ApGetTime and any other unwrapped value
            // are copied as they are.
            if (offlineData[item.Key].GetType() == typeof(SecureInt)) {
                nonSecureOfflineDataHashTable[item.Key] = (offlineData[item.Key] as SecureInt).Value;
            }
        }
        SaveOfflieData("OfflineData.json", MiniJSON.jsonEncode(nonSecureOfflineDataHashTable));
    }

    /// <summary>
    /// Same conversion as ChangedOfflineDataUnSecureSave. The plain-number table is also applied to
    /// ApiManager's cache, so the cache matches the file just written.
    /// </summary>
    private void ChangedOfflineDataUnSecureSaveAndApply() {
        Hashtable nonSecureOfflineDataHashTable = offlineData.Clone() as Hashtable;
        foreach (DictionaryEntry item in offlineData) {
            if (offlineData[item.Key].GetType() == typeof(SecureInt)) {
                nonSecureOfflineDataHashTable[item.Key] = (offlineData[item.Key] as SecureInt).Value;
            }
        }
        SaveOfflieData("OfflineData.json", MiniJSON.jsonEncode(nonSecureOfflineDataHashTable));
        ApiManager.Instance.Cache.Apply(nonSecureOfflineDataHashTable);
    }

    public void BackupApplyOfflineData() {
    }

    /// <summary>
    /// Pushes the prefs-held user values (nickname, Crystal, Ruby, present points) to ApiManager's
    /// cache together with shSuccess 0. Summon stone keys are added only while they exist in prefs;
    /// after SummonStoneToMoney deletes them, they are left out.
    /// </summary>
    public void ApplyUserInfo() {
        Hashtable data = new Hashtable() {
			{ "NickName", LoadNickName() }, 
			{ "Crystal", Crystal }, 
			{ "Ruby", Ruby }, 
			{ "PresentPoint", FxRPlayerPrefs.GetInt("PresentPoint") },
            { "shSuccess", 0d }
		};
        if (FxRPlayerPrefs.HasKey("SummonStone_Gold")) {
            data.Add("SummonStone_Gold", FxRPlayerPrefs.GetInt("SummonStone_Gold"));
        }
        if (FxRPlayerPrefs.HasKey("SummonStone_Ruby")) {
            data.Add("SummonStone_Ruby", FxRPlayerPrefs.GetInt("SummonStone_Ruby"));
        }
        ApiManager.Instance.Cache.Apply(data);
    }

    /// <summary>
    /// Falls back to "NONE" when no nickname entry exists; the read passes the same extra flag that
    /// SaveNickName passes when writing.
    /// </summary>
    public string LoadNickName() {
        if (FxRPlayerPrefs.HasKey("NickName")) {
            return FxRPlayerPrefs.GetString("NickName", true);
        }
        return "NONE";
    }

    /// <summary>
    /// A null nickname is ignored. Otherwise the entry is written only when the stored text, read
    /// without the extra flag, differs from it.
    /// </summary>
    public void SaveNickName(string nickName) {
        if (nickName != null) {
            if (!FxRPlayerPrefs.GetString("NickName").Equals(nickName)) {
                FxRPlayerPrefs.SetString("NickName", nickName, true);
            }
        }
    }

    /// <summary>
    /// Like the Save methods below it, writes only when the value changes, which skips a prefs
    /// write for a repeated identical value.
    /// </summary>
    public void SavePresentPoint(int count) {
        if (FxRPlayerPrefs.GetInt("PresentPoint") != count) {
            FxRPlayerPrefs.SetInt("PresentPoint", count);
        }
    }

    public void SaveGotchaMileage(int count, int max) {
        if (FxRPlayerPrefs.GetInt("GotchaMileage") != count) {
            FxRPlayerPrefs.SetInt("GotchaMileage", count);
        }
    }

    public void SaveGotchaTicket(int count) {
        if (FxRPlayerPrefs.GetInt("GotchaTicket") != count) {
            FxRPlayerPrefs.SetInt("GotchaTicket", count);
        }
    }

    public void SaveGotchaTableCreateTime(double curtime) {
        if (FxRPlayerPrefs.GetDouble("GotchaTableCreateTime") != curtime) {
            FxRPlayerPrefs.SetDouble("GotchaTableCreateTime", curtime);
        }
    }

    /// <summary>
    /// One-shot flag: set by SummonStoneToMoney when a conversion produced currency, cleared by the
    /// first read of IsSummonStoneToMoney.
    /// </summary>
    private bool isSummonStoneToMoney;
    public bool IsSummonStoneToMoney
    {
        get
        {
            // Reading clears the flag, so a second read returns false until another conversion
            // sets it.
            bool ret = isSummonStoneToMoney;
            isSummonStoneToMoney = false;
            return ret;
        }
    }
    /// <summary>
    /// Stone counts and the currency they produced in the last conversion; each keeps its value
    /// until the next conversion of the same stone type overwrites it.
    /// </summary>
    private int summonStoneGoldCount;
    public int SummonStoneGoldCount
    {
        get
        {
            return summonStoneGoldCount;
        }
    }
    private int summonStoneRubyCount;
    public int SummonStoneRubyCount
    {
        get
        {
            return summonStoneRubyCount;
        }
    }
    private int summonStoneGoldToCrystal;
    public int SummonStoneGoldToCrystal
    {
        get
        {
            return summonStoneGoldToCrystal;
        }
    }
    private int summonStoneRubyToRuby;
    public int SummonStoneRubyToRuby
    {
        get
        {
            return summonStoneRubyToRuby;
        }
    }
    /// <summary>
    /// Turns stored gold summon stones into Crystal at 30 each and ruby summon stones into Ruby at
    /// 600 each; e.g. 3 gold stones add 90 Crystal and 2 ruby stones add 1200 Ruby. Each prefs key
    /// is deleted and removed from the API cache, so stones are converted once. Silver stones are
    /// not converted here.
    /// </summary>
    public void SummonStoneToMoney()
    {
        if (FxRPlayerPrefs.HasKey("SummonStone_Gold"))
        {
            summonStoneGoldCount = FxRPlayerPrefs.GetInt("SummonStone_Gold");
            summonStoneGoldToCrystal = summonStoneGoldCount * 30;
            Crystal += summonStoneGoldToCrystal;
            FxRPlayerPrefs.SetInt("SummonStone_Gold", 0);
            // SetInt to 0 followed by DeleteKey leaves no key, so HasKey is false on the next call
            // and ApplyUserInfo omits the field.
            FxRPlayerPrefs.DeleteKey("SummonStone_Gold");
            ApiManager.Instance.Cache.Remove("SummonStone_Gold");

            if (summonStoneGoldToCrystal > 0)
            {
                isSummonStoneToMoney = true;
            }
        }
        if (FxRPlayerPrefs.HasKey("SummonStone_Ruby"))
        {
            summonStoneRubyCount = FxRPlayerPrefs.GetInt("SummonStone_Ruby");
            summonStoneRubyToRuby = summonStoneRubyCount * 600;
            Ruby += summonStoneRubyToRuby;
            FxRPlayerPrefs.SetInt("SummonStone_Ruby", 0);
            FxRPlayerPrefs.DeleteKey("SummonStone_Ruby");
            ApiManager.Instance.Cache.Remove("SummonStone_Ruby");

            if (summonStoneRubyToRuby > 0)
            {
                isSummonStoneToMoney = true;
            }
        }

        // The flag is not cleared at the start of this method, so an earlier conversion whose flag
        // was never read also triggers this refresh.
        if (isSummonStoneToMoney)
        {
            ApplyUserInfo();
        }
    }

    /// <summary>
    /// Overwrites the stored count. Gold and ruby values written here are turned into currency by
    /// the next SummonStoneToMoney call, such as the one in InitializePlayerPrefs.
    /// </summary>
    public void SaveSummonStone_Ruby(int count) {
        FxRPlayerPrefs.SetInt("SummonStone_Ruby", count);
    }

    public void SaveSummonStone_Silver(int count) {
        FxRPlayerPrefs.SetInt("SummonStone_Silver", count);
    }

    public void SaveSummonStone_Gold(int count) {
        FxRPlayerPrefs.SetInt("SummonStone_Gold", count);
    }

    /// <summary>
    /// Requires offlineData to be loaded with an AP entry. AP goes into its SecureInt and ApGetTime
    /// is stored unwrapped. The update time goes to prefs, and OfflineData.json is rewritten.
    /// </summary>
    public void SaveApInfo(int ap, double apGetTime, double lastApUpdateTime) {
        (offlineData["AP"] as SecureInt).Value = ap;
        offlineData["ApGetTime"] = apGetTime;
        FxRPlayerPrefs.SetDouble("LastApUpdateTime", lastApUpdateTime);
        ChangedOfflineDataUnSecureSave();
    }
    #endregion [FunctionList]
    #endregion [U3D Structure]

    #region [OfflineModeFuctions]
    /// <summary>
    /// Adds value to the stored Ruby and returns the new total; a negative value spends. No lower
    /// bound is applied here: InsertRuby(-50) on a balance of 30 stores -20.
    /// </summary>
    public int InsertRuby(int value) {
        Ruby += value;
        return Ruby;
    }

    private Hashtable slotData = null;
    public Hashtable SlotData
    {
        get { return slotData; }
        set { slotData = value; }
    }

    /// <summary>
    /// Swaps slot buttonIndex with the next slot and keeps the representative pointing at the same
    /// slot content. Example: with buttonIndex 1 and RepresentSlotNum 2, slots 1 and 2 swap and the
    /// representative becomes 1; a representative of 1 would become 2. buttonIndex + 1 must lie
    /// inside the list, or the indexer throws.
    /// </summary>
    public Hashtable ChangeSlotData(byte buttonIndex) {
        ArrayList list = slotData["SlotList"] as ArrayList;
        if (list != null) {
            Hashtable tmp = list[buttonIndex] as Hashtable;
            list[buttonIndex] = list[buttonIndex + 1];
            list[buttonIndex + 1] = tmp;

            byte representSlotNum = byte.Parse(slotData["RepresentSlotNum"].ToString());
            if (representSlotNum == buttonIndex || representSlotNum - 1 == buttonIndex) {
                representSlotNum = representSlotNum == buttonIndex ? (byte)(buttonIndex + 1) : buttonIndex;
                slotData["RepresentSlotNum"] = representSlotNum;
            }
        }
        return slotData;
    }

    /// <summary>
    /// Sets the representative slot on the shared slotData and returns that same table; readers
    /// parse the value through ToString, so both the byte stored here and decoded numbers work.
    /// </summary>
    public Hashtable ChangeRepresentSlotNum(byte index) {
        byte prevNum = byte.Parse(slotData["RepresentSlotNum"].ToString());
        if (slotData.ContainsKey("RepresentSlotNum")) {
            slotData["RepresentSlotNum"] = index;
        }
        return slotData;
    }

    public void ChangeSlotData(int slot, string equipType, int characterIndex, int weaponIndex) {
        ArrayList list = slotData["SlotList"] as ArrayList;
        if (list != null) {
            Hashtable table = list[slot] as Hashtable;
        }

    }

    /// <summary>
    /// Type 0 equips into CharactorIdx, any other Type into WeaponIdx, and ItemIdx -1 empties the
    /// slot. Equipping an item that another slot already holds swaps them: that slot receives this
    /// slot's previous item. Example: if slot 0 holds character 5 and slot 1 holds 7, equipping 7
    /// into slot 0 leaves slot 0 = 7 and slot 1 = 5.
    /// </summary>
    public Hashtable ChangeEquipData(Hashtable req) {
        int type = int.Parse(req["Type"].ToString());
        long itemIdx = long.Parse(req["ItemIdx"].ToString());
        byte slot = byte.Parse(req["SlotNum"].ToString());
        string equipType = type == 0 ? "CharactorIdx" : "WeaponIdx";

        ArrayList list = slotData["SlotList"] as ArrayList;
        if (list != null) {
            Hashtable table = list[slot] as Hashtable;

            long prevIdx = long.Parse(table[equipType].ToString());

            table[equipType] = itemIdx;

            // Unequip
            if (itemIdx == -1) {
                // Removing the character from the representative slot resets RepresentSlotNum to
                // 0; removing a weapon does not change it.
                if (type == 0) {
                    byte representSlot = byte.Parse(slotData["RepresentSlotNum"].ToString());
                    if (representSlot == slot) {
                        slotData["RepresentSlotNum"] = 0;
                    }
                }
            }
            else {
                // count tracks the list position so the target slot itself is skipped; only the
                // first other slot holding the item is changed.
                int count = 0;
                foreach (Hashtable target in list) {
                    if (count != slot && long.Parse(target[equipType].ToString()) == itemIdx) {
                        target[equipType] = prevIdx;
                        break;
                    }
                    count++;
                }
            }
        }
        return slotData;
    }


    /// <summary>
    /// Levels an item up by one offline. It reloads the inventory file, finds the item and checks
    /// the stored next-level price against the request's Ruby or the stored Crystal. It then
    /// rewrites the item's stats and price in place and returns the shared template, with the item,
    /// new balances and slot data. Null when the index is not found; balances are reported, not
    /// written.
    /// </summary>
    public Hashtable ItemTraning(Hashtable req) {
        string itemIdx = req["ItemIdx"].ToString();
        int type = int.Parse(req["Type"].ToString());
        int ruby = int.Parse(req["Ruby"].ToString());
        int crystal = Crystal;

        var phase = TutorialManager.TutorialPhase.NOTUTORIAL;
        if (req.ContainsKey("TutorialPhase")) {
			phase = EnumParser.Parse(req["TutorialPhase"].ToString(), TutorialManager.TutorialPhase.NOTUTORIAL);
        }

        string result;
        LoadOfflineData(type == 0 ? "CharacterInventory.json" : "WeaponInventory.json", out result);

        Hashtable levelUpTable = type == 0 ? actorLevelUp_OptionChange : weaponLevelUp_OptionChange;
        Hashtable inventoryData = MiniJSON.jsonDecode(result) as Hashtable;
        if (type == 0) {
            // The decoded table becomes the cached inventory, so the in-place edits below also
            // change what WeaponInventory or CharacterInventory return.
            CharacterInventory = inventoryData;
        }
        else {
            WeaponInventory = inventoryData;
        }

        ArrayList inventoryDataList = inventoryData[type == 0 ? "CharacterInventory" : "WeaponInventory"] as ArrayList;
        foreach (Hashtable data in inventoryDataList) {
            if (data["Key"].ToString() == itemIdx) {
                // The template's first update entry is reused: its Key becomes the full
                // "<table>.<index>" key and its Value is the item's own Value table, the same
                // object as in the cached inventory.
                Hashtable item = (levelUpTable["update"] as ArrayList)[0] as Hashtable;
                string key = string.Format("{0}.{1}", type == 0 ? "CharacterInventory" : "WeaponInventory", itemIdx);
                item["Key"] = key;
                if (item.ContainsKey("Value")) {
                    item.Remove("Value");
                }
                item.Add("Value", data["Value"]);

                Hashtable value = item["Value"] as Hashtable;

                ArrayList priceInfoList = value["TrainingPriceInfo"] as ArrayList;
                if (int.Parse((priceInfoList[0] as Hashtable)["PriceType"].ToString())
                    ==
                    (int)TraningPriceType.Ruby) {
                    // Ruby prices are not checked during the INVEN tutorial phase; Crystal prices
                    // are checked in every phase.
                    if (TutorialManager.Instance.currenPhaseType != TutorialManager.PhaseType.INVEN) {
                        if (ruby < int.Parse((priceInfoList[0] as Hashtable)["Price"].ToString()))
                        {
                            return new Hashtable() { { "shSuccess", ApiManager.NOT_ENOUGH_PAYMENT } };
                        }
                    }
                }
                else {
                    if (crystal < int.Parse((priceInfoList[0] as Hashtable)["Price"].ToString()))
                    {
                        return new Hashtable() { { "shSuccess", ApiManager.NOT_ENOUGH_PAYMENT } };
                    }
                }

                // Stats are recomputed for the new level with the existing reinforcement; Speed
                // only when the item already has one.
                int level = int.Parse(value["Level"].ToString()) + 1;
                int reinforceVal = value.ContainsKey("ReinforceVal") ? int.Parse(value["ReinforceVal"].ToString()) : 0;

                string itemName = value["Name"].ToString();
                string itemRank = value["Rank"].ToString();

                value["Level"] = level;
                value["Attack"] = GetCalcAttack(itemName, level, reinforceVal, type);
                if (value.ContainsKey("Speed")) {
                    value["Speed"] = GetCalcSpeed(itemName, level, reinforceVal);
                }
                value["IsTrainingMax"] = IsTraningMax(itemRank, level);
                value["SellPrice"] = GetCalcSellPrice(itemRank, level);

                (priceInfoList[0] as Hashtable)["Price"] = GetCalcTrainingPrice(level + 1);
                (priceInfoList[0] as Hashtable)["PriceType"] = (int)GetCalcTrainingPriceType(level + 1);

                // The item now stores the price of the level after this one: after going from
                // level 3 to 4 it holds the cost for 5. The amount charged is looked up again from
                // the table for level 4, and nothing is charged during the INVEN tutorial phase.
                // Cost type 0 comes out of Ruby, any other type out of Crystal.
                if (TutorialManager.Instance.currenPhaseType != TutorialManager.PhaseType.INVEN) {
                    if ((int)GetCalcTrainingPriceType(level) == 0) {
                        ruby -= GetCalcTrainingPrice(level);
                    }
                    else {
                        crystal -= GetCalcTrainingPrice(level);
                    }
                }
                levelUpTable["Crystal"] = crystal;
                levelUpTable["Ruby"] = ruby;
                levelUpTable["shSuccess"] = 0;

                // Add-or-overwrite keeps the shared template valid both on its first use and on
                // later calls, where the keys already exist.
                if (!levelUpTable.ContainsKey("SlotList")) {
                    levelUpTable.Add("SlotList", slotData["SlotList"]);
                }
                else {
                    levelUpTable["SlotList"] = slotData["SlotList"];
                }
                if (!levelUpTable.ContainsKey("RepresentSlotNum")) {
                    levelUpTable.Add("RepresentSlotNum", slotData["RepresentSlotNum"]);
                }
                else {
                    levelUpTable["RepresentSlotNum"] = slotData["RepresentSlotNum"];
                }
                return levelUpTable;
            }
        }
        return null;
    }

    private string GetRank(string name, int type) {
        Hashtable baseInfo = type == 0 ? ModelManager.Instance.LocalDataStorage.GetActorBaseInfo(name) : ModelManager.Instance.LocalDataStorage.GetWeaponBaseInfo(name);
        return baseInfo["Rank"].ToString();
    }

    private string GetCoolTime(string name) {
        Hashtable baseInfo = ModelManager.Instance.LocalDataStorage.GetWeaponBaseInfo(name);
        return baseInfo["Cooltime"].ToString();
    }

    private string GetCritical(string name) {
        Hashtable baseInfo = ModelManager.Instance.LocalDataStorage.GetWeaponBaseInfo(name);
        return baseInfo["Critical"].ToString();
    }

    /// <summary>
    /// Level-one value is the base plus one growth step, e.g. Attack 100 and AttackGrowth 10 give
    /// 110.
    /// </summary>
    public int GetCalcAttackForLevelOne(Hashtable baseInfo) {
        int power = int.Parse(baseInfo["Attack"].ToString());
        int powerGrowth = int.Parse(baseInfo["AttackGrowth"].ToString());
        int result = power + powerGrowth * 1;
        return result;
    }

    /// <summary>
    /// Base plus growth per level, then 10% per reinforcement with integer division. Example:
    /// Attack 100, growth 10, level 5 and reinforceVal 2 give 150, then 150 * 20 / 100 = 30 more,
    /// 180. Type 0 reads actor base info, other types weapon base info.
    /// </summary>
    public int GetCalcAttack(string name, int level, int reinforceVal, int type) {
        Hashtable baseInfo = type == 0 ? ModelManager.Instance.LocalDataStorage.GetActorBaseInfo(name) : ModelManager.Instance.LocalDataStorage.GetWeaponBaseInfo(name);
        int power = int.Parse(baseInfo["Attack"].ToString());
        int powerGrowth = int.Parse(baseInfo["AttackGrowth"].ToString());
        int result = power + powerGrowth * level;
        result = result + ((result * (10 * reinforceVal)) / 100);
        return result;
    }

    private int GetCalcCrytalLevelRange(int level) {
        int range = 0;

        for (int i = 1; i <= level; i++) {
            if ((double)ModelManager.Instance.LocalDataStorage.GetItemLvUpCost(i)["CostType"] == 1.0) {
                range = range + 1;
            }
        }

        return range;
    }

    /// <summary>
    /// Level-one speed, e.g. Speed 5 and SpeedGrowth 0.5 give 5.5.
    /// </summary>
    public float GetCalcSpeedForLevelOne(Hashtable baseInfo) {
        float speed = System.Convert.ToSingle(baseInfo["Speed"].ToString());
        float speedGrowth = System.Convert.ToSingle(baseInfo["SpeedGrowth"].ToString());
        float result = speed + speedGrowth * 1;
        return result;
    }

    /// <summary>
    /// Same shape as GetCalcAttack but in float, so nothing is truncated: Speed 5, growth 0.5,
    /// level 4 and reinforceVal 1 give 7, plus 7 * 10 / 100 = 0.7, so 7.7. Reads actor base info
    /// only.
    /// </summary>
    public float GetCalcSpeed(string name, int level, int reinforceVal) {
        Hashtable baseInfo = ModelManager.Instance.LocalDataStorage.GetActorBaseInfo(name);
        float speed = System.Convert.ToSingle(baseInfo["Speed"].ToString());
        float speedGrowth = System.Convert.ToSingle(baseInfo["SpeedGrowth"].ToString());
        float result = speed + speedGrowth * level;
        result = result + (result * (10 * reinforceVal)) / 100;
        return result;
    }

    /// <summary>
    /// Returns the base info's Options list object itself, which MakeCharacter stores in the new
    /// item.
    /// </summary>
    private ArrayList GetOptionList_Actor(string name) {
        Hashtable baseInfo = ModelManager.Instance.LocalDataStorage.GetActorBaseInfo(name);
        return baseInfo["Options"] as ArrayList;
    }

    private ArrayList GetOptionList_Weapon(string name) {
        Hashtable baseInfo = ModelManager.Instance.LocalDataStorage.GetWeaponBaseInfo(name);
        return baseInfo["Options"] as ArrayList;
    }


    /// <summary>
    /// Returns the base info's BestWeapon text, or an empty string when it has no characters.
    /// </summary>
    private string GetBestWeaponList(string name) {
        Hashtable baseInfo = ModelManager.Instance.LocalDataStorage.GetActorBaseInfo(name);
        string bestWeapon = baseInfo["BestWeapon"] as string;

        if (bestWeapon.Length > 0) {
            return bestWeapon;
        }

        return string.Empty;
    }

    /// <summary>
    /// Training cap by rank: S at level 25, A at 20, B at 15, C at 10; e.g. an A item reaching 20
    /// is marked max. Any other rank is never reported as max.
    /// </summary>
    private bool IsTraningMax(string rank, int level) {

        bool isMax = false;
        switch (rank) {
            case "S": {
                    if (level >= 25) {
                        isMax = true;
                    }
                    break;
                }
            case "A": {
                    if (level >= 20) {
                        isMax = true;
                    }
                    break;
                }
            case "B": {
                    if (level >= 15) {
                        isMax = true;
                    }
                    break;
                }
            case "C": {
                    if (level >= 10) {
                        isMax = true;
                    }
                    break;
                }
        }
        return isMax;
    }

    /// <summary>
    /// Base sell cost for the rank plus a tenth of it per level, truncated: base 100 at level 3
    /// gives 100 + 10 * 3 = 130.
    /// </summary>
    private int GetCalcSellPrice(string rank, int level) {
        float sellCost = ModelManager.Instance.LocalDataStorage.GetItemSellCost(rank);
        return (int)(sellCost + ((sellCost / 10f) * level));
    }

    /// <summary>
    /// -1 when the cost table has no row for the level.
    /// </summary>
    private int GetCalcTrainingPrice(int level) {
        Hashtable curLevelInfo = ModelManager.Instance.LocalDataStorage.GetItemLvUpCost(level);
        if (curLevelInfo != null) {
            return int.Parse(curLevelInfo["Cost"].ToString());
        }

        return (-1);
    }

    /// <summary>
    /// Falls back to Ruby when the level has no cost row, paired with the -1 price from
    /// GetCalcTrainingPrice.
    /// </summary>
    private TraningPriceType GetCalcTrainingPriceType(int level) {
        Hashtable curLevelInfo = ModelManager.Instance.LocalDataStorage.GetItemLvUpCost(level);
        if (curLevelInfo != null) {
            return (TraningPriceType)(int.Parse(curLevelInfo["CostType"].ToString()));
        }

        return TraningPriceType.Ruby;
    }

    /// <summary>
    /// Prices a sale without removing the item. The reply carries Ruby (request value plus
    /// SellPrice), slot data and a del list with the item's full key; SaveOfflieDataByURL applies
    /// that list for ReqItemSellProcessor. Example: Ruby 500 and SellPrice 130 report 630. An
    /// unknown index gets INVALID_VALUE.
    /// </summary>
    public Hashtable ItemSell(Hashtable req) {
        string itemIdx = req["ItemIdx"].ToString();
        int type = int.Parse(req["Type"].ToString());
        int ruby = int.Parse(req["Ruby"].ToString());

        string result;
        LoadOfflineData(type == 0 ? "CharacterInventory.json" : "WeaponInventory.json", out result);
        Hashtable inventoryData = MiniJSON.jsonDecode(result) as Hashtable;
        ArrayList inventoryDataList = inventoryData[type == 0 ? "CharacterInventory" : "WeaponInventory"] as ArrayList;

        if (type == 0) {
            CharacterInventory = inventoryData;
        }
        else {
            WeaponInventory = inventoryData;
        }

        foreach (Hashtable data in inventoryDataList) {
            if (data["Key"].ToString() == itemIdx) {
                Hashtable value = data["Value"] as Hashtable;
                ruby = ruby + int.Parse(value["SellPrice"].ToString());
                Hashtable temp = new Hashtable();
                temp.Add("RepresentSlotNum", slotData["RepresentSlotNum"]);
                temp.Add("Ruby", ruby);
                temp.Add("SlotList", slotData["SlotList"]);
                temp.Add("del", new ArrayList() { string.Format("{0}.{1}", (type == 0 ? "CharacterInventory" : "WeaponInventory"), itemIdx) });
                temp.Add("shSuccess", 0);
                return temp;
            }
        }

        return new Hashtable() { { "shSuccess", ApiManager.INVALID_VALUE } };
    }

    /// <summary>
    /// Rerolls an item's options for a Crystal fee. The fee is checked against stored Crystal
    /// before any change. New options come from GotchaStorage for the item's rank, or C when it has
    /// none. The reply is the shared template with the item, the reduced Crystal and the request's
    /// Ruby; null when the index is not found.
    /// </summary>
    public Hashtable ItemChangeOption(Hashtable req) {
        string itemIdx = req["ItemIdx"].ToString();
        int type = int.Parse(req["Type"].ToString());
        int ruby = int.Parse(req["Ruby"].ToString());
        int crystal = Crystal;

        string result;
        LoadOfflineData(type == 0 ? "CharacterInventory.json" : "WeaponInventory.json", out result);

        Hashtable levelUpTable = type == 0 ? actorLevelUp_OptionChange : weaponLevelUp_OptionChange;
        Hashtable inventoryData = MiniJSON.jsonDecode(result) as Hashtable;
        ArrayList inventoryDataList = inventoryData[type == 0 ? "CharacterInventory" : "WeaponInventory"] as ArrayList;

        if (type == 0) {
            CharacterInventory = inventoryData;
        }
        else {
            WeaponInventory = inventoryData;
        }

        foreach (Hashtable data in inventoryDataList) {
            if (data["Key"].ToString() == itemIdx) {
                Hashtable item = (levelUpTable["update"] as ArrayList)[0] as Hashtable;
                string key = string.Format("{0}.{1}", type == 0 ? "CharacterInventory" : "WeaponInventory", itemIdx);
                item["Key"] = key;
                if (item.ContainsKey("Value")) {
                    item.Remove("Value");
                }
                item.Add("Value", data["Value"]);

                Hashtable value = item["Value"] as Hashtable;

                if (crystal < ModelManager.Instance.InventoryStorage.OptionChangePrice) {
                    return new Hashtable() { { "shSuccess", ApiManager.NOT_ENOUGH_PAYMENT } };
                }

                string rank = value.ContainsKey("Rank") ? value["Rank"] as string : "C";
                ArrayList options = ModelManager.Instance.GotchaStorage.getOption(type, value["Name"] as string, ModelManager.Instance.GotchaStorage.getChangeOptionCount(rank));
                value["Options"] = options;


                crystal -= (int)ModelManager.Instance.InventoryStorage.OptionChangePrice;
                // Analytics are sent only when the analytics library reports that it is
                // initialized.
                if (CPIManager.Instance.GetTalkingDataInitState()) {
                    TDGAItem.OnPurchase("change_option", 1, ModelManager.Instance.InventoryStorage.OptionChangePrice);
                    TDGAItem.OnUse("change_option", 1);
                }
                levelUpTable["Crystal"] = crystal;
                levelUpTable["Ruby"] = ruby;
                levelUpTable["shSuccess"] = 0;

                if (!levelUpTable.ContainsKey("SlotList")) {
                    levelUpTable.Add("SlotList", slotData["SlotList"]);
                }
                else {
                    levelUpTable["SlotList"] = slotData["SlotList"];
                }
                if (!levelUpTable.ContainsKey("RepresentSlotNum")) {
                    levelUpTable.Add("RepresentSlotNum", slotData["RepresentSlotNum"]);
                }
                else {
                    levelUpTable["RepresentSlotNum"] = slotData["RepresentSlotNum"];
                }
                return levelUpTable;
            }
        }
        return null;
    }

    /// <summary>
    /// Reinforces item ItemIdx_1 by consuming ItemIdx_2; the caller decides the outcome through
    /// reinforceResult. The fee is checked against stored Ruby and reported as Ruby - price without
    /// being written. On success the first item's ReinforceVal rises by one and Attack and Speed
    /// are recomputed. The second item is put in del whether or not it succeeded.
    /// </summary>
    public Hashtable ItemReinforce(Hashtable req) {
        int type = int.Parse(req["ItemType"].ToString());
        string itemId1 = req["ItemIdx_1"].ToString();
        string itemId2 = req["ItemIdx_2"].ToString();
        int price = int.Parse(req["price"].ToString());
        // Direct unboxing: reinforceResult must be a boxed bool, or this cast throws.
        bool isSuccess = (bool)req["reinforceResult"];

        if (Ruby < price) {
			return new Hashtable() { { "shSuccess", ApiManager.NOT_ENOUGH_PAYMENT } };
        }

        string result;
        LoadOfflineData(type == 0 ? "CharacterInventory.json" : "WeaponInventory.json", out result);
        Hashtable levelUpTable = type == 0 ? actorLevelUp_OptionChange : weaponLevelUp_OptionChange;
        Hashtable inventoryData = MiniJSON.jsonDecode(result) as Hashtable;
        ArrayList inventoryDataList = inventoryData[type == 0 ? "CharacterInventory" : "WeaponInventory"] as ArrayList;
        if (type == 0) {
            CharacterInventory = inventoryData;
        }
        else {
            WeaponInventory = inventoryData;
        }
        foreach (Hashtable data in inventoryDataList) {
            if (data["Key"].ToString() == itemId1) {
                if (isSuccess) {
                    Hashtable item = (levelUpTable["update"] as ArrayList)[0] as Hashtable;
                    string key = string.Format("{0}.{1}", type == 0 ? "CharacterInventory" : "WeaponInventory", itemId1);
                    item["Key"] = key;
                    if (item.ContainsKey("Value")) {
                        item.Remove("Value");
                    }
                    item.Add("Value", data["Value"]);

                    Hashtable value = item["Value"] as Hashtable;
                    if (type == 0) {
                        ActorModel model = ModelManager.Instance.InventoryStorage.GetActorByKey(itemId1);
                        // The new value is based on the model held by InventoryStorage, not on the
                        // ReinforceVal stored in the file.
                        value["ReinforceVal"] = model.ReinforceVal + 1;
                    }
                    else {
                        WeaponModel model = ModelManager.Instance.InventoryStorage.GetWeaponByKey(itemId1);
                        value["ReinforceVal"] = model.ReinforceVal + 1;
                    }
                    int level = int.Parse(value["Level"].ToString());
                    int reinforceVal = int.Parse(value["ReinforceVal"].ToString());
                    string name = value["Name"].ToString();
                    string rank = value["Rank"].ToString();

                    value["Attack"] = GetCalcAttack(name, level, reinforceVal, type);
                    if (value.ContainsKey("Speed")) {
                        value["Speed"] = GetCalcSpeed(name, level, reinforceVal);
                    }
                }
                // continue skips the material check for this entry, so one entry is never both the
                // target and the material.
                continue;
            }
            if (data["Key"].ToString() == itemId2) {
                levelUpTable["del"] = new ArrayList() { string.Format("{0}.{1}", type == 0 ? "CharacterInventory" : "WeaponInventory", itemId2) };
            }
        }


        levelUpTable["Ruby"] = Ruby - price;
        levelUpTable["Crystal"] = Crystal;

        if (!levelUpTable.ContainsKey("SlotList")) {
            levelUpTable.Add("SlotList", slotData["SlotList"]);
        }
        else {
            levelUpTable["SlotList"] = slotData["SlotList"];
        }
        if (!levelUpTable.ContainsKey("RepresentSlotNum")) {
            levelUpTable.Add("RepresentSlotNum", slotData["RepresentSlotNum"]);
        }
        else {
            levelUpTable["RepresentSlotNum"] = slotData["RepresentSlotNum"];
        }

        levelUpTable["shSuccess"] = 0;
        // On failure a shallow copy is returned with an empty update list, so the reply still
        // deletes the material but leaves the target unchanged; the shared template keeps its
        // update entry.
        if (!isSuccess) {
            Hashtable failTable = new Hashtable(levelUpTable);
            failTable["update"] = new ArrayList();
            return failTable;
        }
        return levelUpTable;
    }

    /// <summary>
    /// Merges two items into a new one. Both indexes go into del, and a new item of the compose
    /// rank is drawn from GotchaStorage and put in update. The fee is reported as Ruby - price.
    /// Type 0 draws gotcha type 1, other types gotcha type 2.
    /// </summary>
    public Hashtable ItemCompose(Hashtable req) {
        int type = int.Parse(req["ItemType"].ToString());
        string itemId1 = req["ItemIdx_1"].ToString();
        string itemId2 = req["ItemIdx_2"].ToString();
        int price = int.Parse(req["price"].ToString());

        if (Ruby < price) {
            return new Hashtable() { { "shSuccess", ApiManager.NOT_ENOUGH_PAYMENT } };
        }

        string result;
        LoadOfflineData(type == 0 ? "CharacterInventory.json" : "WeaponInventory.json", out result);
        Hashtable levelUpTable = type == 0 ? actorLevelUp_OptionChange : weaponLevelUp_OptionChange;
        Hashtable inventoryData = MiniJSON.jsonDecode(result) as Hashtable;
        ArrayList inventoryDataList = inventoryData[type == 0 ? "CharacterInventory" : "WeaponInventory"] as ArrayList;
        if (type == 0) {
            CharacterInventory = inventoryData;
        }
        else {
            WeaponInventory = inventoryData;
        }

        // Delete
        ArrayList del = new ArrayList();
        // An index not present in the inventory is simply left out of del.
        foreach (Hashtable data in inventoryDataList) {
            if (data["Key"].ToString() == itemId1) {
                del.Add(string.Format("{0}.{1}", type == 0 ? "CharacterInventory" : "WeaponInventory", itemId1));
            }
            else if (data["Key"].ToString() == itemId2) {
                del.Add(string.Format("{0}.{1}", type == 0 ? "CharacterInventory" : "WeaponInventory", itemId2));
            }
        }
        levelUpTable["del"] = del;

        // Add
        ArrayList update = new ArrayList();
        Hashtable gotchaInfo = ModelManager.Instance.GotchaStorage.DrawTargetRank(GotchaStorage.GotchaInfoType.TargetRankDrawGotcha, (GotchaType)(type == 0 ? 1 : 2), ModelManager.Instance.InventoryStorage.GetComposeRank());
        update.Add(ModelManager.Instance.GotchaStorage.updateSet((GotchaType)(type == 0 ? 1 : 2), int.Parse(gotchaInfo["InventoryIdx"].ToString()), gotchaInfo["GotchaInfo"] as Hashtable));
        // Tells InventoryStorage which inventory index was drawn; the update entry is built from
        // the same gotchaInfo.
        ModelManager.Instance.InventoryStorage.Set_drawTarget_Id(gotchaInfo["InventoryIdx"].ToString());
        levelUpTable["update"] = update;

        levelUpTable["Ruby"] = Ruby - price;
        levelUpTable["Crystal"] = Crystal;
        if (!levelUpTable.ContainsKey("SlotList")) {
            levelUpTable.Add("SlotList", slotData["SlotList"]);
        }
        else {
            levelUpTable["SlotList"] = slotData["SlotList"];
        }
        if (!levelUpTable.ContainsKey("RepresentSlotNum")) {
            levelUpTable.Add("RepresentSlotNum", slotData["RepresentSlotNum"]);
        }
        else {
            levelUpTable["RepresentSlotNum"] = slotData["RepresentSlotNum"];
        }

        levelUpTable["shSuccess"] = 0;
        return levelUpTable;
    }

    // Item 보유량 관리
    public int AddItem(string key) {
        return InsertItem(key, 1);
    }

    /// <summary>
    /// Adds addValue (negative to consume) to the item's SecureInt count and saves
    /// OfflineData.json, unless the new count exceeds the cap; then nothing changes and -1 is
    /// returned. Example: count 8, cap 10: adding 3 gives 11, so -1; adding 2 gives 10 and is
    /// stored. There is no lower bound. A key missing from offlineData or from the cap list throws.
    /// </summary>
    public int InsertItem(string key, int addValue) {
        int result = (offlineData[key] as SecureInt).Value;
        result += addValue;
        if (!IsOverCount(key, result)) {
            (offlineData[key] as SecureInt).Value = result;
            ChangedOfflineDataUnSecureSave();
            return result;
        }
        return -1;
    }

    /// <summary>
    /// Calls Update on the SecureInt before reading it, as the AP getter does.
    /// </summary>
    public int GetItemCount(string key) {
        (offlineData[key] as SecureInt).Update();
        return (offlineData[key] as SecureInt).Value;
    }

    /// <summary>
    /// Consumes one when the count is positive and returns whether it did. The change is not saved
    /// here; GetGameStartBooster saves after its loop.
    /// </summary>
    public bool IsItemUsed(string key) {
        int result = (offlineData[key] as SecureInt).Value;
        if (result > 0) {
            (offlineData[key] as SecureInt).Value--;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Throws KeyNotFoundException when key is not in itemMoneyMaxList.
    /// </summary>
    public int GetItemMaxCount(string key) {
        SecureInt max = sercureMaxCountList[key];
        max.Update();
        return max.Value;
    }

    /// <summary>
    /// True only when value is strictly above the cap; reaching the cap exactly is allowed.
    /// </summary>
    public bool IsOverCount(string key, int value) {
        if (GetItemMaxCount(key) < value) {
            return true;
        }
        return false;
    }
    // Item 상점 연동
    /* shSuccess Key List
     * 206 : 가격 부족
     * 212 : 인벤토리 용량 부족
     * 218 : 이미 팔린 아이템입니다
     * 220 : 아이템 보유량 초과
     */
    public Hashtable TryBuyItem(Hashtable req) {
        // Checks Price against stored Ruby and adds one of item ID. Only when that stays within
        // the cap is Ruby deducted and the new count and balance returned. An item already at its
        // cap gets USEABLE_ITEM_MAX and is not charged. The item is added before the Ruby is
        // deducted.
        string id = req["ID"].ToString();
        int price = int.Parse(req["Price"].ToString());
        int ruby = Ruby;

        Hashtable result = new Hashtable();
        if (price > Ruby) {
            result.Add("shSuccess", ApiManager.NOT_ENOUGH_PAYMENT); //not enough
        }
        else {
            int count = AddItem(id);
            if (count == -1) {
                result.Add("shSuccess", ApiManager.USEABLE_ITEM_MAX); //over max count
            }
            else {
                result.Add(id, count);
                result.Add("Ruby", InsertRuby(-price));
                result.Add("shSuccess", 0d); //buy success
            }
        }

        return result;
    }

    /// <summary>
    /// The affordability check uses the Ruby sent in the request, while the deduction goes through
    /// InsertRuby against the stored balance.
    /// </summary>
    public Hashtable TryUpgradeItem(Hashtable req) {
        int price = Convert.ToInt32(req["Price"]);
        int ruby = Convert.ToInt32(req["Ruby"]);
        Hashtable result = new Hashtable();
        if (price > ruby) {
            result.Add("shSuccess", (double)ApiManager.NOT_ENOUGH_PAYMENT); //not enough
        }
        else {
            result.Add("Ruby", InsertRuby(-price));
            // The success code is the int 0 here, while the failure code above is cast to double.
            result.Add("shSuccess", 0); //buy success
        }
        return result;
    }

    /// <summary>
    /// Consumes one each of shield, rubyplus and magnet where available and returns Key/Value pairs
    /// saying which were used. It then saves OfflineData.json and applies it to the cache once for
    /// all three.
    /// </summary>
    public ArrayList GetGameStartBooster() {
        ArrayList list = new ArrayList();
        for (int i = 2; i < USEABLE_ITEM_KEYS.Length; i++) {
            list.Add(new Hashtable() { { "Key", USEABLE_ITEM_KEYS[i] }, { "Value", IsItemUsed(USEABLE_ITEM_KEYS[i]) } });
        }

        ChangedOfflineDataUnSecureSaveAndApply();
        return list;
    }

    /// <summary>
    /// Records the current Unix time for userId in JoinRaceInfo.json. It starts an empty table when
    /// the file does not exist, and overwrites an existing entry with the new time.
    /// </summary>
    public void AddJoinRaceInfo(string userId) {
        Hashtable joinRaceInfo = null;
        if (FileManager.Instance.FileCheck(FileManager.Folder_Type.Data, "JoinRaceInfo.json")) {
            string result;
            Instance.LoadOfflineData("JoinRaceInfo.json", out result);
            joinRaceInfo = MiniJSON.jsonDecode(result) as Hashtable;
        }
        else {
            joinRaceInfo = new Hashtable();
        }

        if (joinRaceInfo.ContainsKey(userId)) {
            joinRaceInfo[userId] = TimeUtil.UnixTimeNow();
        }
        else {
            joinRaceInfo.Add(userId, TimeUtil.UnixTimeNow());
        }
        Instance.SaveOfflieData("JoinRaceInfo.json", joinRaceInfo);
    }

    /// <summary>
    /// Null when the file does not exist.
    /// </summary>
    public Hashtable LoadJoinRaceInfo() {
        if (FileManager.Instance.FileCheck(FileManager.Folder_Type.Data, "JoinRaceInfo.json")) {
            string result;
            Instance.LoadOfflineData("JoinRaceInfo.json", out result);
            return MiniJSON.jsonDecode(result) as Hashtable;
        }
        return null;
    }

    /// <summary>
    /// Drops entries whose cooldown has passed. The cooldown comes from the friend's current actor
    /// rank: S, A or B use FriendsStorage values, and any other rank uses 0, so any elapsed time
    /// removes it. Example: rank A with a 3600 cooldown, joined 4000 seconds ago, is removed. Every
    /// stored user id must exist in FriendsStorage.
    /// </summary>
    public void OverOutJoinRaceInfo() {
        if (FileManager.Instance.FileCheck(FileManager.Folder_Type.Data, "JoinRaceInfo.json")) {
            string result;
            Instance.LoadOfflineData("JoinRaceInfo.json", out result);
            Hashtable joinRaceInfo = MiniJSON.jsonDecode(result) as Hashtable;

            double now = TimeUtil.UnixTimeNow();
            // Removals are collected first because a Hashtable cannot be changed while it is being
            // enumerated.
            List<string> removeItem = new List<string>();
            foreach (DictionaryEntry dataEntity in joinRaceInfo) {
                string userId = dataEntity.Key as string;
                // Direct unboxing: join times must decode as double, or the cast throws.
                double joinTime = (double)dataEntity.Value;
                string actorRank = ModelManager.Instance.FriendsStorage[userId].ActorRank;

                long targetJoinRaceCoolTime = 0;
                if (actorRank.Equals("S")) {
                    targetJoinRaceCoolTime = ModelManager.Instance.FriendsStorage.JoinRaceCoolTime_S;
                }
                else if (actorRank.Equals("A")) {
                    targetJoinRaceCoolTime = ModelManager.Instance.FriendsStorage.JoinRaceCoolTime_A;
                }
                else if (actorRank.Equals("B")) {
                    targetJoinRaceCoolTime = ModelManager.Instance.FriendsStorage.JoinRaceCoolTime_B;
                }

                if (now - joinTime > targetJoinRaceCoolTime) {
                    removeItem.Add(userId);
                }
            }
            foreach (string remove in removeItem) {
                joinRaceInfo.Remove(remove);
            }
            Instance.SaveOfflieData("JoinRaceInfo.json", joinRaceInfo);
        }
    }

    /// <summary>
    /// Builds a race-start reply for joining with a friend. The friend UID is the part after the
    /// last '_' of userId, e.g. "guest_12345" gives 12345, and it must parse as a long. Rank C
    /// friends are not recorded in JoinRaceInfo. The reply's cooldown is 0 for any rank other than
    /// S, A or B.
    /// </summary>
    public Hashtable GetGameStart(string userId, string actorRank) {
        Hashtable responseBody = new Hashtable();

        string[] userIdSplit = userId.Split('_');
        long friendUin = long.Parse(userIdSplit[userIdSplit.Length - 1]);

        long targetJoinRaceCoolTime = 0;
        if (actorRank.Equals("S")) {
            targetJoinRaceCoolTime = ModelManager.Instance.FriendsStorage.JoinRaceCoolTime_S;
        }
        else if (actorRank.Equals("A")) {
            targetJoinRaceCoolTime = ModelManager.Instance.FriendsStorage.JoinRaceCoolTime_A;
        }
        else if (actorRank.Equals("B")) {
            targetJoinRaceCoolTime = ModelManager.Instance.FriendsStorage.JoinRaceCoolTime_B;
        }

        responseBody.Add("ActivatedPartyName", string.Empty);
        responseBody.Add("JoinRaceInfo", new Hashtable() {
            {"FriendType", 3},
            {"FriendUID", friendUin},
            {"JoinRaceCoolTime", targetJoinRaceCoolTime}
        });
        responseBody.Add("shSuccess", (short)0);

        if (!actorRank.Equals("C")) {
            AddJoinRaceInfo(userId);
        }

        return responseBody;
    }
    /// <summary>
    /// END RACE
    /// </summary>
    public Hashtable GetGameEnd(Hashtable req) {
        // Scores a finished race: total = Score + Distance * 10 + Combo * 1000, plus an upgrade
        // bonus of total times the upgrade factor, truncated to long. Example: Score 5000,
        // Distance 300 and Combo 4 give 12000, and a factor of 0.1 adds 1200, for 13200. Score
        // must be a boxed long, or this unboxing cast throws.
        long score = (long)req["Score"];

        int combo = int.Parse(req["Combo"].ToString());
        int distance = int.Parse(req["Distance"].ToString());
        bool gameMode = int.Parse(req["GameMode"].ToString()) == 0 ? false : true;



        Hashtable temp = new Hashtable();
        long totalScore = GetTotalScore(score, distance, combo, gameMode);

        float value = (float)ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByLevel("Score", ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelScore);
        value += ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByAchievement("Score");
        long uPScore = (long)((double)totalScore * value);

        // The stored high score is raised only when this race's total including the bonus beats
        // it.
        if (ModelManager.Instance.SettingStorage.UserRecord.HighScore < totalScore + uPScore) ModelManager.Instance.SettingStorage.UserRecord.HighScore = (totalScore + uPScore);

        // The used counts are subtracted with negative InsertItem calls, each of which also
        // rewrites OfflineData.json.
        InsertItem("berserk", -int.Parse(req["berserk"].ToString()));
        InsertItem("revival", -int.Parse(req["revival"].ToString()));

        temp.Add("Ruby", Ruby);
        temp.Add("Crystal", Crystal);
        temp.Add("MaxWeeklyRankingScore", (long)ModelManager.Instance.SettingStorage.UserRecord.HighScore);
        temp.Add("ScoreInfo", new Hashtable() {
                                    { "ComboScore", GetComboScore(combo, gameMode)},
                                    { "Distance", distance},
                                    { "DistanceScore", GetDistanceScore(distance, gameMode)},
                                    { "UpgradeScore", uPScore},
                                    { "RaceTotalScore", totalScore + uPScore},
    });

        // A due daily quest reset is signalled to the client with QuestAllRefresh.
        if (ModelManager.Instance.QuestStorage.IsDailyUpdateChecker()) {
            temp.Add("QuestAllRefresh", 0);
        }

        temp.Add("shSuccess", (short)0);

        return temp;

    }

    /// <summary>
    /// 1000 points per combo, e.g. 4 combos give 4000; the game mode does not change the result.
    /// </summary>
    private long GetComboScore(int combo, bool isGameMode) {
        return isGameMode ? combo * 1000 : combo * 1000;
    }

    /// <summary>
    /// 10 points per distance unit, e.g. 300 gives 3000; the game mode does not change the result.
    /// </summary>
    private long GetDistanceScore(int distance, bool isGameMode) {
        return isGameMode ? distance * 10 : distance * 10;
    }

    /// <summary>
    /// The products are computed in int before being added to the long score, so very large
    /// distance or combo values overflow int.
    /// </summary>
    private long GetTotalScore(long score, int distance, int combo, bool isGameMode) {
        if (!isGameMode) {
            return score + distance * 10 + combo * 1000;
        }
        return score + distance * 10 + combo * 1000;
    }

    /// <summary>
    /// The ruby argument is added to the stored Ruby and the new total is reported. Item counts are
    /// keyed by the UseableItemType values themselves, not by their names.
    /// </summary>
    public Hashtable GetClientSaveList(int ruby) {
        Hashtable result = new Hashtable();
        result.Add("AP", Instance.AP);
        result.Add("Ruby", Instance.InsertRuby(ruby));

        Hashtable clientData = new Hashtable();
        clientData.Add(UseableItemType.berserk, Instance.GetItemCount(UseableItemType.berserk.ToString()));
        clientData.Add(UseableItemType.revival, Instance.GetItemCount(UseableItemType.revival.ToString()));
        clientData.Add(UseableItemType.shield, Instance.GetItemCount(UseableItemType.shield.ToString()));
        clientData.Add(UseableItemType.rubyplus, Instance.GetItemCount(UseableItemType.rubyplus.ToString()));
        clientData.Add(UseableItemType.magnet, Instance.GetItemCount(UseableItemType.magnet.ToString()));
        result.Add("ClientSaveData", clientData);

        return result;
    }
    #endregion [OfflineModeFuctions]

    #region [ConnectionAndPopupFuctions]
    /// <summary>
    /// The action the player tried before going online; ChangedOnline maps each value to a page or
    /// popup, and quest and achievement open nothing.
    /// </summary>
    public enum ConnectionReasons
    {
        none,
        gotcha,
        mail,
        present,
        invite,
        notice,
        quest,
        achievement,
        sell,
        train,
        ap,
        ruby,
        crystal,
    };

    /// <summary>
    /// Of these, only connectedOnline is set in this class, at the end of ChangedOnline.
    /// </summary>
    public enum ConnectionStates
    {
        none,
        connectingOnline,
        connectedOnline,
        disConnectingOnline,
        disConnectedOnline,
    };

    /// <summary>
    /// none means both a good read and a missing file in LoadOfflineData. The init and load values
    /// make DataController create or read files; notFoundData and inValidMd5Hash are only recorded.
    /// </summary>
    public enum SaveResultCode
    {
        none,
        initDataForOfflne,
        initDataForOnline,
        loadDataForOffline,
        loadDataForOnline,
        notFoundData,
        inValidMd5Hash,
    };

    /// <summary>
    /// Stores reason only while the device has network access, and returns false in either case.
    /// </summary>
    public bool OnlineConnectionPopup(ConnectionReasons reason)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            connectionReason = reason;
        }
        else
        {
            return false;
        }

        return false;
    }

    private void OpenLoginMessageProcess() {

    }

    /// <summary>
    /// Closes every open popup, then opens what connectionReason asks for, first loading the needed
    /// data where a loader callback is used. It finally marks the connection as connectedOnline,
    /// right after dispatch and before any asynchronous loader calls back.
    /// </summary>
    public void ChangedOnline()
    {
        // Closes the front popup until PopupAmount reaches 0; each close has to lower that count
        // for this loop to end.
        while (GUIController.Instance.PopupAmount > 0) {
            GUIController.Instance.CloseEntityPopup(GUIController.Instance.FrontPopupPanel);
        }

        switch (connectionReason)
        {
            case ConnectionReasons.gotcha:
                {
					// An active tutorial is ended before the gotcha page opens.
					if (TutorialManager.Instance.Phase != TutorialManager.TutorialPhase.NOTUTORIAL) {
						TutorialManager.Instance.EndScene();
					}
                    PageInfoUtil.LoadGotchaInfo(() => {
						GUIController.Instance.OpenEntityPage(gotchaPath);
                    });
                    break;
                }
            case ConnectionReasons.invite:
                {
                    // The three loaders run in sequence through nested callbacks, and the friend
                    // page opens only after the last one finishes.
                    PageInfoUtil.LoadInviteInfo(() => {
						// Recommend
                        PageInfoUtil.LoadRecommendInfo(() => {
							// Ap send cooltime
                            PageInfoUtil.LoadApSendCooltime(() => {
								GUIController.Instance.OpenEntityPage(friendPath);
                            });
                        }, 10);
                    });
                    break;
                }
            case ConnectionReasons.notice:
                {
					GUIController.Instance.OpenEntityPage(noticePath);
                    break;
                }
            case ConnectionReasons.mail:
                {
                    ModelManager.Instance.SettingStorage.messageBoxAni = false;
                    PageInfoUtil.LoadMessageInfo(() => {
						GUIController.Instance.OpenEntityPage(mailBoxPath);
                    });
                    break;
                }
            case ConnectionReasons.present:
                {
					// The popup's controllers are searched for the PresentInfoController, which a
					// coroutine then drives.
					GameObject popup = GUIController.Instance.OpenEntityPopup(presentPointPath);
					ControllerBase[] controllers = popup.GetComponentsInChildren<ControllerBase>();
					foreach (ControllerBase item in controllers) {
						PresentInfoController presentPoint = item as PresentInfoController;
						if (presentPoint != null) {
							PresentPopupOnline(presentPoint);
						}
					}
					break;
                }
            case ConnectionReasons.quest:
                {
                    break;
                }
            case ConnectionReasons.achievement:
                {
                    break;
                }
            case ConnectionReasons.ap:
                {
                    // The ap, ruby and crystal cases differ only in the PressedPlus tag and in the
                    // shop category loaded before the shop popup opens.
                    EntityMetaData e = new PopupEntityMetaData() { PressedPlus = "coin", SoundType = SoundType.NORMAL_POPUP.ToString() };
                    PageInfoUtil.LoadShopInfo("ap", () => {
                        GUIController.Instance.OpenEntityShopPopup(e);
                    });
                    break;
                }
            case ConnectionReasons.ruby:
                {
                    EntityMetaData e = new PopupEntityMetaData() { PressedPlus = "ruby2", SoundType = SoundType.NORMAL_POPUP.ToString() };
                    PageInfoUtil.LoadShopInfo("money", () => {
                        GUIController.Instance.OpenEntityShopPopup(e);
                    });
                    break;
                }
            case ConnectionReasons.crystal:
                {
                    EntityMetaData e = new PopupEntityMetaData() { PressedPlus = "crystal", SoundType = SoundType.NORMAL_POPUP.ToString() };
                    PageInfoUtil.LoadShopInfo("cash", () => {
                        GUIController.Instance.OpenEntityShopPopup(e);
                    });
                    break;
                }
            case ConnectionReasons.sell:
                {
					// Sell and train reopen the inventory popup with the saved InventoryMetaData
					// and drive its controller toward the matching dialog.
					GameObject popup = GUIController.Instance.OpenEntityPopup(inventoryPopupPath, Instance.InventoryMetaData);
					ControllerBase[] controllers = popup.GetComponentsInChildren<ControllerBase>();
					foreach (ControllerBase item in controllers) {
						InventoryPopupController inventory = item as InventoryPopupController;
						if (inventory != null) {
							InventoryPopupOnline(inventory, connectionReason);
						}
					}
					break;
                }
            case ConnectionReasons.train:
                {
					GameObject popup = GUIController.Instance.OpenEntityPopup(inventoryPopupPath, Instance.InventoryMetaData);
					ControllerBase[] controllers = popup.GetComponentsInChildren<ControllerBase>();
					foreach (ControllerBase item in controllers) {
						InventoryPopupController inventory = item as InventoryPopupController;
						if (inventory != null) {
							InventoryPopupOnline(inventory, connectionReason);
						}
					}
					break;
                }
        }

        Instance.ConnectionState = ConnectionStates.connectedOnline;
    }

    public void PresentPopupOnline(PresentInfoController control) {
        StartCoroutine(StartCoroutinePresent(control));
    }

    /// <summary>
    /// Each frame, while the front popup is not PresentPointPopupPanel, waits a frame and presses
    /// the receive button again; it ends once that panel is in front.
    /// </summary>
    IEnumerator StartCoroutinePresent(PresentInfoController control) {
        while (GUIController.Instance.FrontPopupPanel.name != "PresentPointPopupPanel") {
            yield return new WaitForSeconds(0);
            control.OnReceiveButtonPressed();
        }
    }

    public void InventoryPopupOnline(InventoryPopupController control, ConnectionReasons reason) {
        StartCoroutine(StartCoroutineTrain(control, reason));
    }

    /// <summary>
    /// Sell waits for AlertPopupPanel and train for TrainPopupPanel; until that panel is in front,
    /// the matching button is pressed once per frame.
    /// </summary>
    IEnumerator StartCoroutineTrain(InventoryPopupController control, ConnectionReasons reason) {
        string name = reason == ConnectionReasons.sell ? "AlertPopupPanel" : "TrainPopupPanel";
        while (GUIController.Instance.FrontPopupPanel.name != name) {
			yield return new WaitForSeconds(0);
			if(reason == ConnectionReasons.sell){
				control.OnSellButtonPressed(null);
			}else{
				control.OnTrainButtonPressed();
			}
		}
	}

    #endregion [ConnectionAndPopupFuctions]

    #region user_info_manager
    /// <summary>
    /// Read as text and parsed as long; InitializePlayerPrefs creates the entry with
    /// INVENTORY_START_INDEX.
    /// </summary>
    public long InventoryIndex {
        get {
            return long.Parse(FxRPlayerPrefs.GetString("InventoryIndex"));
        }
    }

    /// <summary>
    /// Advances the counter after each generated item key, so keys stay distinct across calls.
    /// </summary>
    public void AddInventoryIndex() {
        long idx = long.Parse(FxRPlayerPrefs.GetString("InventoryIndex"));
        idx++;
        FxRPlayerPrefs.SetString("InventoryIndex", idx.ToString());
    }

    /// <summary>
    /// The stored capacity capped at 200, e.g. a stored 230 reads as 200.
    /// </summary>
    public int WeaponInventoryMaxCount {
        get {
			return Math.Min(FxRPlayerPrefs.GetInt("WeaponInvenCount"), INVENTORY_MAX);
        }
    }

    public int CharacterInventoryMaxCount {
        get {
			return Math.Min(FxRPlayerPrefs.GetInt("CharacterInvenCount"), INVENTORY_MAX);
        }
    }

    /// <summary>
    /// True only when the stored capacity equals 200 exactly.
    /// </summary>
    public bool IsWeaponInventoryCountMax {
        get {
			return FxRPlayerPrefs.GetInt("WeaponInvenCount") == INVENTORY_MAX ? true : false;
        }
    }

    public bool IsCharacterInventoryCountMax {
        get {
			return FxRPlayerPrefs.GetInt("CharacterInvenCount") == INVENTORY_MAX ? true : false;
        }
    }

    private Hashtable weaponInventory = null;
    /// <summary>
    /// Decoded from WeaponInventory.json on first use and cached; assigning null makes the next
    /// read load the file again.
    /// </summary>
    public Hashtable WeaponInventory {
        get {
            if (weaponInventory == null) {
                string result;
				Instance.LoadOfflineData("WeaponInventory.json", out result);
                weaponInventory = MiniJSON.jsonDecode(result) as Hashtable;
            }
            return weaponInventory;
        }
        set {
            weaponInventory = value;
        }
    }
    /// <summary>
    /// Number of items in the inner list; the inventory is loaded first if needed.
    /// </summary>
    public int WeaponInventoryCount {
        get {
            return (WeaponInventory["WeaponInventory"] as ArrayList).Count;
        }
    }

    private Hashtable characterInventory = null;
    public Hashtable CharacterInventory {
        get {
            if (characterInventory == null) {
                string result;
                Instance.LoadOfflineData("CharacterInventory.json", out result);
                characterInventory = MiniJSON.jsonDecode(result) as Hashtable;
            }
            return characterInventory;
        }
        set {
            characterInventory = value;
        }
    }
    public int CharacterInventoryCount {
        get {
            return (CharacterInventory["CharacterInventory"] as ArrayList).Count;
        }
    }

    private Hashtable offlineData = null;
    /// <summary>
    /// The setter stores a shallow clone with every value except ApGetTime wrapped in a SecureInt,
    /// as the load path does; the getter returns the wrapped table itself.
    /// </summary>
    public Hashtable OfflineData {
        get {
            return offlineData;
        }
        set {
            offlineData = value.Clone() as Hashtable;
            foreach (DictionaryEntry item in value) {
				if (!item.Key.ToString().Equals("ApGetTime")) {
					offlineData[item.Key] = new SecureInt(int.Parse(value[item.Key].ToString()));
				}
            }
        }
    }

    /// <summary>
    /// Requires offlineData to be loaded; the SecureInt is updated before reading, as in
    /// GetItemCount.
    /// </summary>
    public int AP {
        get {
            (offlineData["AP"] as SecureInt).Update();
            return (offlineData["AP"] as SecureInt).Value;
        }
    }

    /// <summary>
    /// Kept as text in FxRPlayerPrefs with two extra flags, and created as "0" by the first read. A
    /// stored value outside int range makes Convert.ToInt32 throw.
    /// </summary>
    public int Ruby {
        get {
			if (!FxRPlayerPrefs.HasKey("Ruby")) {
				FxRPlayerPrefs.SetString("Ruby", "0", true, true);
			}
			return Convert.ToInt32(FxRPlayerPrefs.GetString("Ruby", true));
        }
        set {
			FxRPlayerPrefs.SetString("Ruby", value.ToString(), true, true);
        }
    }

    /// <summary>
    /// Stored and read the same way as Ruby.
    /// </summary>
    public int Crystal {
        get {
			if (!FxRPlayerPrefs.HasKey("Crystal")) {
				FxRPlayerPrefs.SetString("Crystal", "0", true, true);
			}
			return Convert.ToInt32(FxRPlayerPrefs.GetString("Crystal", true));
        }
        set {
			FxRPlayerPrefs.SetString("Crystal", value.ToString(), true, true);
        }
    }
    #endregion

    #region User_Data_Saving

    private InventoryEntityMetaData inventoryMetadata = null;
    public InventoryEntityMetaData InventoryMetaData
    {
        get {
            return inventoryMetadata;
        }
    }
    /// <summary>
    /// Creates the metadata on first use and changes only the given fields; slot -1, a null key or
    /// a null type leave the current value.
    /// </summary>
    public void SetInventoryMetaData(int slot, string key, string type = null) {
        if (inventoryMetadata == null) {
            inventoryMetadata = new InventoryEntityMetaData();
        }
        if (key != null) {
            inventoryMetadata.InventoryKey = key;
        }
        if (type != null) {
            inventoryMetadata.InventoryType = type;
        }
        if (slot != -1) {
            inventoryMetadata.TargetSlot = slot;
        }
    }


    private bool isShowPromotionPopup = false;
    /// <summary>
    /// The setter persists the flag as 0 or 1, which InitializePlayerPrefs reads back through
    /// Convert.ToBoolean.
    /// </summary>
    public bool IsShowPromotionPopup {
        get {
            return isShowPromotionPopup;
        }
        set {
            isShowPromotionPopup = value;
            FxRPlayerPrefs.SetInt("isShowPromotionEventPopup", Convert.ToInt32(isShowPromotionPopup), false);
        }
    }

    #endregion


    /// <summary>
    /// Lists products whose product_type text equals the request's ProductType text, e.g. "3";
    /// AwardType and ProductType in each entry carry the enum's text instead. ProductIdx is the
    /// part of the product key after the last '_', e.g. "product_12" gives "12". RibbonText is
    /// "+20%" for a bonus_percent of 20, and null when the bonus is 0 or less.
    /// </summary>
    public Hashtable GetProductList(Hashtable req) {
        string ptype = req["ProductType"].ToString();
        string type = ((ProductType)int.Parse(ptype)).ToString();

        Hashtable products = ModelManager.Instance.LocalDataStorage.GetPruductItemList();

        Hashtable result = new Hashtable()
            {
                { "ProductList", new ArrayList()},
                {"ProductType", type },
                { "shSuccess", 0 }
            };
        foreach (DictionaryEntry item in products) {
            Hashtable product = item.Value as Hashtable;
            if (product["product_type"].ToString() == ptype) {
				// RibbonText
				int bonus = int.Parse(product["bonus_percent"].ToString());
				string ribbonText = bonus > 0 ? "+" + bonus + "%" : null;

				// result
                (result["ProductList"] as ArrayList).Add(new Hashtable() 
					{ 
						{ "Amount" , product["amount"]  },    
						{ "AwardType" , type },
						{ "BonusAmount" , product["amount_bonus"] },
						{ "Price" , product["price"] },
						{ "PriceType" , product["price_type"] },
						{ "ProductId" , product["product_id"] },
						{ "ProductIdx" , item.Key.ToString().Split('_').Last() },
						{ "ProductType" , type},
                        { "DirectPayment" , product["directPayment"]},
                        { "DirectPaymentTelecom" , product["directPaymentTelecom"]},
                        { "DirectPaymentUnicom" , product["directPaymentUnicom"]},
                        { "DirectPaymentMobileMM" , product["directPaymentMobileMM"]},
                        { "DirectPaymentTelecomUnion" , product["directPaymentTelecomUnion"]},
						{ "RibbonText" , ribbonText }
					}) ;
            }
        }
        return result;
    }

    private void OnPhasePassed(MarketPurchasePhase marketPurchasePhase) {
    }

    /// <summary>
    /// Failure callback for market purchases. It sets billingResult to "2", or "3" when canceled,
    /// which ends the waiting coroutine. Overlay panels are closed when the out-game scene is
    /// loaded, and every error other than Canceled shows an alert.
    /// </summary>
    public void OnFailed(MarketErrorCode marketErrorCode) {
        billingResult = "2";
        if (SceneLoadManager.Instance.IsOutGameLoaded) {
            GUIController.Instance.CloseEntityAllOverlayPanels();
        }
        switch (marketErrorCode) {
            case MarketErrorCode.Canceled: {
                    billingResult = "3";
                    break;
                }
            case MarketErrorCode.ApiErrorByDuplicatePayment: {
                    PopupUtil.ShowAlertPopupTextKey("Shop.ShopDuplicatedRequest");
                    break;
                }
            case MarketErrorCode.ApiErrorByInvalidRequest: {
                    PopupUtil.ShowAlertPopupTextKey("Shop.ShopDuplicatedRequest");
                    break;
                }
            case MarketErrorCode.ApiErrorByNetwork: {
                    PopupUtil.ShowAlertPopupTextKey("Shop.ShopPurchaseUnkwonError");
                    break;
                }
            default: {
                    PopupUtil.ShowAlertPopupTextKey("Shop.ShopPurchaseFailInStore");
                    break;
                }
        }
    }

    /// <summary>
    /// Starts the purchase coroutine; the result arrives through responseHashtable, not as a return
    /// value.
    /// </summary>
    public void GetProductPurchase(Hashtable req, HttpConnector.OnResponseHashtable responseHashtable) {
        StartCoroutine(StartCoroutineGetProductPurchase(req, responseHashtable));
    }

    /// <summary>
    /// Buys product ProductIdx with Ruby from the request and Crystal from prefs. The price is
    /// taken by price type (Ruby, Crystal or market payment), then amount plus bonus is credited by
    /// product type. New balances are only reported, not written. Errors: 206 for too little
    /// currency, 212 when an inventory extension hits the cap, 999 when the market payment fails or
    /// is canceled.
    /// </summary>
    IEnumerator StartCoroutineGetProductPurchase(Hashtable req, HttpConnector.OnResponseHashtable responseHashtable) {

        int crystal = Crystal;
        int ruby = int.Parse(req["Ruby"].ToString());
        int productIndex = int.Parse(req["ProductIdx"].ToString());
        var tutorialPhase = TutorialManager.TutorialPhase.NOTUTORIAL;
        var tutorialCondition = IngameTutorialCondition.NONE;
        if (req.ContainsKey("TutorialPhase")) {
			tutorialPhase = EnumParser.Parse(req["TutorialPhase"].ToString(), TutorialManager.TutorialPhase.NOTUTORIAL);
        }
        if (req.ContainsKey("TutorialCondition")) {
            tutorialCondition = EnumParser.Parse(req["TutorialCondition"].ToString(), IngameTutorialCondition.NONE);
        }

        Hashtable productItem = ModelManager.Instance.LocalDataStorage.GetPruductItem(productIndex);
        ProductType productType = (ProductType)int.Parse(productItem["product_type"].ToString());
        ProductType priceType = (ProductType)int.Parse(productItem["price_type"].ToString());
        string productId = productItem["product_id"].ToString();

        // For in-game tutorial item purchases paid with Crystal or market payment, the unchanged
        // balances are returned with Tutorial true and nothing is charged.
        if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.IN_GAME_NORMAL
            && IsTutorialChecker(tutorialPhase, priceType, tutorialCondition)) {
            responseHashtable(new Hashtable() {
                { "Crystal", crystal},
                { "Ruby", ruby},
                { "Tutorial", true},
                { "shSuccess", 0 }
            });
            yield break;
        }


        // Consume
        switch (priceType) {
            case ProductType.SHOP_RUBY:
            {
                    int price = int.Parse(productItem["price"].ToString());
                    if (price > ruby) {
                        responseHashtable(new Hashtable() { { "shSuccess", 206 } });
                        yield break;
                    }
                ruby -= int.Parse(productItem["price"].ToString());
                break;
            }
            case ProductType.SHOP_CRYSTAL: {
                int price = int.Parse(productItem["price"].ToString());
                if (price > crystal) {
                    responseHashtable(new Hashtable() { { "shSuccess", 206 } });
                    yield break;
                }
                crystal -= int.Parse(productItem["price"].ToString());
                break;
            }
            // The payment code column is chosen by the current store name; any other store uses
            // directPayment.
            case ProductType.SHOP_DICRECT_PAYMENT: {
                string talkingdatastore = String.Empty;
                string paymentcode = String.Empty;
                bool isRealMarket = false;
                talkingdatastore = CPIManager.Instance.TalkingDataChannelCode;

                if (ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinamobilemm"))
                {
                    paymentcode = productItem["directPaymentMobileMM"].ToString();
                }
                else if (ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinatelecomofficial"))
                {
                    paymentcode = productItem["directPaymentTelecom"].ToString();
                }
                else if (ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinaunicomofficial"))
                {
                    paymentcode = productItem["directPaymentUnicom"].ToString();
                }
                else
                {
                    paymentcode = productItem["directPayment"].ToString();
                }
                isRealMarket = true;

                if (isRealMarket)
                {
                    if (CPIManager.Instance.GetTalkingDataInitState())
                    {
                        TDGAVirtualCurrency.OnChargeRequest(ModelManager.Instance.ShopStorage.GetStartTalkingDataOrderID(), productType.ToString(), double.Parse(productItem["price"].ToString()), "CNY",
                            double.Parse(productItem["amount"].ToString()) + double.Parse(productItem["amount_bonus"].ToString()), talkingdatastore);
                    }

                    billingResult = "0";
                    MarketManager.Instance.PurchaseProduct(paymentcode, null, () =>
                        {
                            billingResult = "1";
                        }, OnFailed, productItem["item_name"].ToString(), productItem["price"].ToString()
                    );
                    // Yields one frame at a time until a callback changes billingResult; "1" from
                    // the success callback continues to crediting.
                    while (billingResult.Equals("0"))
                    {
                        yield return true;
                    }

                    if (billingResult.Equals("2") || billingResult.Equals("3"))
                    {
                        responseHashtable(new Hashtable() { { "shSuccess", 999 } });
                        yield break;
                    }

                    CPIManager.Instance.TalkingDataOnPay(ModelManager.Instance.ShopStorage.GetCurrentTalkingDataOrderIDNotSave(), (int)double.Parse(productItem["price"].ToString()), "CNY");
                }
                break;
            }
        }

        // Add
        int amount = int.Parse(productItem["amount"].ToString());
        // The credited amount includes the bonus, e.g. amount 100 and amount_bonus 20 credit 120.
        amount += int.Parse(productItem["amount_bonus"].ToString());
        if (priceType == ProductType.SHOP_CRYSTAL && CPIManager.Instance.GetTalkingDataInitState()) {
            TDGAItem.OnPurchase(productType.ToString() + "_" + priceType, 1, double.Parse(productItem["price"].ToString()));
        }
        Hashtable returnData = new Hashtable();
        switch (productType) {
            case ProductType.SHOP_RUBY: {
                ruby += amount;
                break;
            }
            case ProductType.SHOP_CRYSTAL: {
                crystal += amount;
                break;
            }
            case ProductType.SHOP_GOTCHA: {
                break;
            }
            case ProductType.SHOP_FRIEND_COOLTIME_REFRESH: {
                break;
            }
            case ProductType.SHOP_WEAPON_INVENTORY_LIMIT_EXTEND: {
					// Refuses with 212 when the capacity is already 200; otherwise the amount is
					// added under the 200 cap, e.g. 190 + 20 stores 200.
					Hashtable rData = InventoryMaxCountChecker(InventoryType.weapon);
					if (rData != null) {
						responseHashtable(rData);
						yield break;
					}

                    AddInventoryMaxCount(amount, 0);
                    returnData.Add("WeaponInvenCount", FxRPlayerPrefs.GetInt("WeaponInvenCount"));
                    break;
                }
            case ProductType.SHOP_CHARACTER_INVENTORY_LIMIT_EXTEND: {
					Hashtable rData = InventoryMaxCountChecker(InventoryType.character);
					if (rData != null) {
						responseHashtable(rData);
						yield break;
					}

                    AddInventoryMaxCount(0, amount);
                    returnData.Add("CharacterInvenCount", FxRPlayerPrefs.GetInt("CharacterInvenCount"));
                    break;
                }
            case ProductType.SHOP_OPTION_CHANGE_REFRESH: {
                break;
            }
            case ProductType.SHOP_REVIVAL: {
				// Only this one revival product credits Crystal; other revival products credit
				// nothing here.
				if (productId.Equals("revival_money_iOS1")) {
					crystal += amount;
				}
                break;
            }
        }

        returnData.Add("Crystal", crystal);
        returnData.Add("Ruby", ruby);
        returnData.Add("shSuccess", 0);

        responseHashtable(returnData);
    }
	
	/// <summary>
	/// Returns a 212 reply when the capacity itself is at 200 and null otherwise; used before
	/// extending capacity.
	/// </summary>
	private Hashtable InventoryMaxCountChecker(InventoryType type) {
		Hashtable rData = null;
        if(type == InventoryType.weapon) {
			if (WeaponInventoryMaxCount >= INVENTORY_MAX) {
				rData = new Hashtable() { { "shSuccess", 212 } };
			}
        }
        else {
			if (CharacterInventoryMaxCount >= INVENTORY_MAX) {
				rData = new Hashtable() { { "shSuccess", 212 } };
			}
        }
		return rData;
	}

	/// <summary>
	/// Returns an INVENTORY_MAX reply when the inventory already holds as many items as its
	/// capacity, e.g. 50 items with capacity 50, and null otherwise.
	/// </summary>
	private Hashtable InventoryOverCountChecker(InventoryType type) {
		Hashtable rData = null;
        if(type == InventoryType.weapon) {
			if (WeaponInventoryCount >= WeaponInventoryMaxCount) {
				rData = new Hashtable() { { "shSuccess", ApiManager.INVENTORY_MAX } };
			}
        }
        else {
			if (CharacterInventoryCount >= CharacterInventoryMaxCount) {
				rData = new Hashtable() { { "shSuccess", ApiManager.INVENTORY_MAX } };
			}
        }
		return rData;
	}

    /// <summary>
    /// Current capacities, already capped, in the shape that the API cache and replies use.
    /// </summary>
    private Hashtable GetInventoryCount() {
        return new Hashtable() {                
                    { "WeaponInvenCount", WeaponInventoryMaxCount },
				    { "CharacterInvenCount", CharacterInventoryMaxCount },
                    { "shSuccess", 0 }
                };
    }
    /// <summary>
    /// Adds to both capacities under the 200 cap and writes both entries, e.g. 180 + 30 stores 200;
    /// a zero addition still rewrites its entry, capped.
    /// </summary>
    private void AddInventoryMaxCount(int addWeaponeInventoryCount, int addCharacterInventoryCount) {
        FxRPlayerPrefs.SetInt("WeaponInvenCount", (int)Math.Min(WeaponInventoryMaxCount + addWeaponeInventoryCount, INVENTORY_MAX));

        FxRPlayerPrefs.SetInt("CharacterInvenCount", (int)Math.Min(CharacterInventoryMaxCount + addCharacterInventoryCount, INVENTORY_MAX));
    }
    public void ApplyInventoryCount() {
        ApiManager.Instance.Cache.Apply(GetInventoryCount());
    }

    // CoolTime Init
    public void InitJoinRaceCoolTimeProc(Hashtable req, HttpConnector.OnResponseHashtable responseHashtable) {
        StartCoroutine(StartCoroutineInitJoinRaceCoolTimeProc(req, responseHashtable));
    }

    /// <summary>
    /// ProductIdx picks one of three ways to reset the friend race cooldown. The
    /// init_friend_cooltime refresh product is paid in Ruby, deducted at once. Product 68 is paid
    /// through the market. Any other index uses a Crystal price from product 20, which is only
    /// reported. Replies 206 when the balance is short, 999 when the market payment fails.
    /// </summary>
    IEnumerator StartCoroutineInitJoinRaceCoolTimeProc(Hashtable request, HttpConnector.OnResponseHashtable responseHashtable) {

        Hashtable temp = new Hashtable();

        ShopStorage.ProductInfo unlockProduct = ModelManager.Instance.ShopStorage.RefreshProducts["init_friend_cooltime"];
        if (int.Parse(request["ProductIdx"].ToString()) == unlockProduct.ProductIdx) {
            // Ruby is checked against the stored balance, and InsertRuby writes the deduction at
            // once.
            if (Ruby < (int)unlockProduct.Price)
            {
                temp.Add("shSuccess", 206);
                responseHashtable(temp);
				yield break;
            }
			temp.Add("Ruby", Instance.InsertRuby(-(int)unlockProduct.Price));
        }
        else if (int.Parse(request["ProductIdx"].ToString()) == 68) {
            Hashtable productItem = ModelManager.Instance.LocalDataStorage.GetPruductItem(68);

            string talkingdatastore = String.Empty;
            string paymentcode = String.Empty;
            bool isRealMarket = false;
            talkingdatastore = CPIManager.Instance.TalkingDataChannelCode;

            if (ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinamobilemm"))
            {
                paymentcode = productItem["directPaymentMobileMM"].ToString();
            }
            else if (ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinatelecomofficial"))
            {
                paymentcode = productItem["directPaymentTelecom"].ToString();
            }
            else if (ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinaunicomofficial"))
            {
                paymentcode = productItem["directPaymentUnicom"].ToString();
            }
            else
            {
                paymentcode = productItem["directPayment"].ToString();
            }
            isRealMarket = true;

            if (isRealMarket)
            {
                if (CPIManager.Instance.GetTalkingDataInitState())
                {
                    TDGAVirtualCurrency.OnChargeRequest(ModelManager.Instance.ShopStorage.GetStartTalkingDataOrderID(), "init_Sfriend_cooltime_cash", double.Parse(productItem["price"].ToString()), "CNY",
                        double.Parse(productItem["amount"].ToString()) + double.Parse(productItem["amount_bonus"].ToString()), talkingdatastore);
                }

                billingResult = "0";
                MarketManager.Instance.PurchaseProduct(paymentcode, null, () =>
                    {
                        billingResult = "1";
                    }, OnFailed, productItem["item_name"].ToString(), productItem["price"].ToString()
                );
                while (billingResult.Equals("0"))
                {
                    yield return true;
                }

                if (billingResult.Equals("2") || billingResult.Equals("3"))
                {
                    responseHashtable(new Hashtable() { { "shSuccess", 999 } });
                    yield break;
                }

                CPIManager.Instance.TalkingDataOnPay(ModelManager.Instance.ShopStorage.GetCurrentTalkingDataOrderIDNotSave(), (int)double.Parse(productItem["price"].ToString()), "CNY");
            }
        }
        else {
            if (Crystal < (int)ModelManager.Instance.LocalDataStorage.GetPruductItemPrice(20))
                {
                temp.Add("shSuccess", 206);
                responseHashtable(temp);
                yield break;
            }
            else {
                if (CPIManager.Instance.GetTalkingDataInitState()) {
                    TDGAItem.OnPurchase("init_Sfriend_cooltime", 1, ModelManager.Instance.LocalDataStorage.GetPruductItemPrice(20));
                    TDGAItem.OnUse("init_Sfriend_cooltime", 1);
                }

				// InsertRuby(0) only reads the current balance for the reply.
				temp.Add("Ruby", Instance.InsertRuby(0));
				temp.Add("Crystal", Crystal - (int)ModelManager.Instance.LocalDataStorage.GetPruductItemPrice(20));
            }
        }
        temp.Add("shSuccess", 0);
        responseHashtable(temp);
        yield break;
    }


    /// <summary>
    /// Resolves the reward of a quest or achievement; when a daily reset is due, only
    /// QuestAllRefresh is returned and nothing is granted. Otherwise the reply carries the reward's
    /// new total (Ruby from the request, others from prefs) or a new item record. Useable items are
    /// stored at once with InsertItem. Full inventories refuse characters or weapons with
    /// INVENTORY_MAX.
    /// </summary>
    public Hashtable GetQuestReward(Hashtable req) {
        QuestType questType = (QuestType)Convert.ToInt32(req["QuestType"]);
        string questIdx = req["QuestIdx"].ToString();
        int ruby = int.Parse(req["Ruby"].ToString());

        Hashtable rewardData = null;
        if (questType == QuestType.Quest) {
            rewardData = (ModelManager.Instance.LocalDataStorage.GetQuestInfo("quests")[questIdx] as Hashtable)["reward"] as Hashtable;
        }
        else {
            rewardData = (ModelManager.Instance.LocalDataStorage.GetAchievementInfo("achievements")[questIdx] as Hashtable)["reward"] as Hashtable;
        }
        // Unknown type text parses to none, which matches no case and yields a reply with only
        // QuestId, IsReward and shSuccess.
        RewardType rewardType = EnumParser.Parse(rewardData["type"].ToString(), RewardType.none);

        Hashtable result = new Hashtable();
        if (ModelManager.Instance.QuestStorage.IsDailyUpdateChecker()) {
            result.Add("QuestAllRefresh", 0);
            result.Add("shSuccess", 0);
            return result;
        }

        switch (rewardType) {
            case RewardType.ruby: {
					result.Add("Ruby", ruby + int.Parse(rewardData["value"].ToString()));
					break;
				}
			case RewardType.crystal: {
				    if (questType == QuestType.Quest) {
						if (CPIManager.Instance.GetTalkingDataInitState()) {
							TDGAVirtualCurrency.OnReward(double.Parse(rewardData["value"].ToString()),"QuestCrystal");
						}
					} else {
						if (questType == QuestType.Unique) {
							if (CPIManager.Instance.GetTalkingDataInitState()) {
								TDGAVirtualCurrency.OnReward(double.Parse(rewardData["value"].ToString()),"AchievementCrystal");
							}
						}
					}
					result.Add("Crystal", Crystal + int.Parse(rewardData["value"].ToString()));
					break;
				}

            case RewardType.gotcha_Ticket: {
					result.Add("GotchaTicket", FxRPlayerPrefs.GetInt("GotchaTicket") + int.Parse(rewardData["value"].ToString()));
					break;
				}
			case RewardType.gotcha_Mileage: {
					result.Add("GotchaMileage", FxRPlayerPrefs.GetInt("GotchaMileage") + int.Parse(rewardData["value"].ToString()));
					break;
				}
			case RewardType.present_Point: {
					result.Add("PresentPoint", FxRPlayerPrefs.GetInt("PresentPoint") + int.Parse(rewardData["value"].ToString()));
					break;
				}
			case RewardType.summon_Stone_Gold: {
					result.Add("SummonStone_Gold", FxRPlayerPrefs.GetInt("SummonStone_Gold") + int.Parse(rewardData["value"].ToString()));
					break;
				}
			case RewardType.summon_Stone_Silver: {
					result.Add("SummonStone_Silver", FxRPlayerPrefs.GetInt("SummonStone_Silver") + int.Parse(rewardData["value"].ToString()));
					break;
				}
			case RewardType.summon_Stone_Ruby: {
					result.Add("SummonStone_Ruby", FxRPlayerPrefs.GetInt("SummonStone_Ruby") + int.Parse(rewardData["value"].ToString()));
					break;
				}
			case RewardType.item: {
					InventoryType itemType = (InventoryType)(int.Parse(rewardData["index1"].ToString()));
					switch (itemType) {
						case InventoryType.character: {
					    	Hashtable rData = InventoryOverCountChecker(InventoryType.character);
							if (rData != null) {
				                return rData;
							}

							string id = rewardData["index2"].ToString();
							MakeCharacterData(id, result);
							break;
						}
						case InventoryType.weapon: {
							Hashtable rData = InventoryOverCountChecker(InventoryType.weapon);
							if (rData != null) {
				                return rData;
							}

							string id = rewardData["index2"].ToString();
							MakeWeaponData(id, result);
							break;
						}
						case InventoryType.useable: {
							string id = rewardData["index2"].ToString();
							InsertItem(id, int.Parse(rewardData["value"].ToString()));
							result.Add(id, int.Parse(rewardData["value"].ToString()));
							break;
						}
					}
					break;
				}
        }
        result.Add("QuestId", questIdx);
		// IsReward is sent as the text "True", not as a bool.
		result.Add("IsReward", true.ToString());
        result.Add("shSuccess", 0);
        return result;
    }

    /// <summary>
    /// Completes an achievement for a Crystal price. The price must be 0 or more and affordable,
    /// the reward comes from GetQuestReward, and the price is taken off the reply's Crystal.
    /// Example: with Crystal 100, a 50-crystal reward and a price of 30 report 120; a non-crystal
    /// reward reports 70.
    /// </summary>
    public Hashtable AchievementInstantlyComplete(Hashtable req) {
        int productIdx = int.Parse(req["ProductIdx"].ToString());

        Hashtable shopProduct = ModelManager.Instance.LocalDataStorage.GetPruductItem(productIdx);
        int price = Convert.ToInt32(shopProduct["price"]);

        if (price < 0 || Crystal < price) {
            return new Hashtable() { { "shSuccess", ApiManager.NOT_ENOUGH_PAYMENT } };
        }
        Hashtable result = GetQuestReward(req);

        // The early replies of GetQuestReward (daily reset, full inventory) also pass through here
        // and get a Crystal value.
        if (result.ContainsKey("Crystal")) {
            result["Crystal"] = Convert.ToInt32(result["Crystal"]) - price;
        }
        else {
            result.Add("Crystal", Crystal - price);
        }

        if (CPIManager.Instance.GetTalkingDataInitState()) {
            TDGAItem.OnPurchase("achievements_complete", 1, price);
            TDGAItem.OnUse("achievements_complete", 1);
        }
        return result;
    }

    /// <summary>
    /// Adds slot data and a one-item update list to data; Hashtable.Add throws if data already
    /// holds any of these keys.
    /// </summary>
    private Hashtable MakeCharacterData(string id, Hashtable data) {
        data.Add("SlotList", slotData["SlotList"]);
        data.Add("RepresentSlotNum", slotData["RepresentSlotNum"]);
        data.Add("update", new ArrayList());
        (data["update"] as ArrayList).Add(MakeCharacter(id));
        return data;
    }

    private Hashtable MakeCharacter(string id) {
        return MakeCharacter(id, 1);
    }
    /// <summary>
    /// Builds a character record keyed "CharacterInventory.&lt;n&gt;" from the current
    /// InventoryIndex, which is then advanced; e.g. index 6 gives "CharacterInventory.6" and the
    /// next call uses 7. Stats come from actor base info at the given level with no reinforcement.
    /// TrainingPriceInfo holds the price for level + 1.
    /// </summary>
    public Hashtable MakeCharacter(string id, int level) {
        Hashtable tmp = new Hashtable();
		tmp.Add("Key", "CharacterInventory." + InventoryIndex);
		AddInventoryIndex();

        Hashtable value = new Hashtable();
        int reinforceVal = 0;
        string rank = GetRank(id, 0);
        value.Add("Name", id);
        value.Add("Rank", rank);
        value.Add("Level", level);
        value.Add("Attack", GetCalcAttack(id, level, reinforceVal, 0));
        value.Add("Speed", GetCalcSpeed(id, level, reinforceVal));
        value.Add("IsTrainingMax", false);
        value.Add("SellPrice", GetCalcSellPrice(rank, level));

        ArrayList option = GetOptionList_Actor(id);

        value.Add("Options", option);
        value.Add("BestWeapon", GetBestWeaponList(id));

        ArrayList temp = new ArrayList();
        temp.Add(new Hashtable() { 
            { "Price",  GetCalcTrainingPrice(level + 1) },
            { "PriceType", (int)GetCalcTrainingPriceType(level + 1) }
        });
        value.Add("TrainingPriceInfo", temp);
        tmp.Add("Value", value);

        return tmp;
    }

    public Hashtable MakeWeaponData(string id, Hashtable data) {
        data.Add("SlotList", slotData["SlotList"]);
        data.Add("RepresentSlotNum", slotData["RepresentSlotNum"]);
        data.Add("update", new ArrayList());
        (data["update"] as ArrayList).Add(MakeWeapon(id));
        return data;
    }

    private Hashtable MakeWeapon(string id) {
        return MakeWeapon(id, 1);
    }
    /// <summary>
    /// Weapon counterpart of MakeCharacter: the same key scheme with the WeaponInventory prefix,
    /// cooldown and critical copied from weapon base info, and no Speed or BestWeapon.
    /// </summary>
    public Hashtable MakeWeapon(string id, int level) {
        Hashtable tmp = new Hashtable();
        tmp.Add("Key", "WeaponInventory." + InventoryIndex);
        AddInventoryIndex();

        Hashtable value = new Hashtable();
        int reinforceVal = 0;
        string rank = GetRank(id, 1);
        value.Add("Name", id);
        value.Add("Rank", rank);
        value.Add("Level", level);
        value.Add("Attack", GetCalcAttack(id, level, reinforceVal, 1));
        value.Add("Cooltime", GetCoolTime(id));
        value.Add("Critical", GetCritical(id));
        value.Add("IsTrainingMax", false);
        value.Add("SellPrice", GetCalcSellPrice(rank, level));

        ArrayList option = GetOptionList_Weapon(id);

        value.Add("Options", option);

        ArrayList temp = new ArrayList();
        temp.Add(new Hashtable() { 
            { "Price",  GetCalcTrainingPrice(level + 1) },
            { "PriceType", (int)GetCalcTrainingPriceType(level + 1) }
        });
        value.Add("TrainingPriceInfo", temp);
        tmp.Add("Value", value);

        return tmp;
    }
	
	/// <summary>
	/// Builds a level-one record for every actor key in the base data, each taking the next
	/// InventoryIndex, and returns them in one update list with capacities and slot data.
	/// </summary>
	public Hashtable MakeAllCharacterData() {
		AddInventoryMaxCount(INVENTORY_MAX, 0);
		Hashtable data = GetInventoryCount();
        data.Add("SlotList", slotData["SlotList"]);
        data.Add("RepresentSlotNum", slotData["RepresentSlotNum"]);
        ArrayList list = new ArrayList();
        foreach (string key in (ModelManager.Instance.LocalDataStorage.ActorBaseHashTable["actor"] as Hashtable).Keys) {
            list.Add(MakeCharacter(key));
        }
        data.Add("update", list);
        return data;
    }

    /// <summary>
    /// Weapon counterpart of MakeAllCharacterData over every weapon base key.
    /// </summary>
    public Hashtable MakeAllWeaponData() {
		AddInventoryMaxCount(0, INVENTORY_MAX);
		Hashtable data = GetInventoryCount();
        data.Add("SlotList", slotData["SlotList"]);
        data.Add("RepresentSlotNum", slotData["RepresentSlotNum"]);
        ArrayList list = new ArrayList();
        foreach (string key in (ModelManager.Instance.LocalDataStorage.WeaponBaseHashTable["weapon"] as Hashtable).Keys) {
            list.Add(MakeWeapon(key));
        }
        data.Add("update", list);
        return data;
    }

    /// <summary>
    /// Rerolls one quest for a Ruby or Crystal price, checked first. If a daily reset is due, only
    /// QuestAllRefresh is returned, without the charged balances. Otherwise the reply names the
    /// quest to refresh and carries the reduced balances. Any other price type charges nothing.
    /// </summary>
    public Hashtable GetQuestRefreshData(Hashtable req) {
        int crystal = Crystal;
        int ruby = int.Parse(req["Ruby"].ToString());
        string refreshQuestId = req["QuestIdx"].ToString();
        int productIndex = Convert.ToInt32(req["ProductIdx"]);

        Hashtable productItem = ModelManager.Instance.LocalDataStorage.GetPruductItem(productIndex);
        ProductType priceType = (ProductType)int.Parse(productItem["price_type"].ToString());

        // Consume
        switch (priceType) {
            case ProductType.SHOP_RUBY: {
                    int price = int.Parse(productItem["price"].ToString());
                    if (price > ruby) {
                        return new Hashtable() { { "shSuccess", ApiManager.NOT_ENOUGH_PAYMENT } };
                    }
                    ruby -= int.Parse(productItem["price"].ToString());
                    break;
                }
            case ProductType.SHOP_CRYSTAL: {
                    int price = int.Parse(productItem["price"].ToString());
                    if (price > crystal) {
                        return new Hashtable() { { "shSuccess", ApiManager.NOT_ENOUGH_PAYMENT } };
                    }
                    crystal -= int.Parse(productItem["price"].ToString());
                    break;
                }
        }

        if (priceType == ProductType.SHOP_CRYSTAL && CPIManager.Instance.GetTalkingDataInitState()) {
            TDGAItem.OnPurchase("quest_renewal", 1, double.Parse(productItem["price"].ToString()));
            TDGAItem.OnUse("quest_renewal", 1);
        }

        Hashtable data = new Hashtable();

        if (ModelManager.Instance.QuestStorage.IsDailyUpdateChecker()) {
            data.Add("QuestAllRefresh", 0);
            data.Add("shSuccess", 0);
            return data;
        }
        else {
            data.Add("QuestIndexRefresh", refreshQuestId);
            data.Add("Ruby", ruby);
            data.Add("Crystal", crystal);
            data.Add("shSuccess", 0);
            return data;
        }
    }

    /// <summary>
    /// Sells summon stones. price_type 0 charges Ruby, written at once through InsertRuby, and 1
    /// charges Crystal, only reported. product_type 11 adds gold, 10 silver and 9 ruby stones, each
    /// amount plus bonus on top of the stored count. Numeric fields must decode as double and price
    /// as text, or the casts throw.
    /// </summary>
    public Hashtable BuySummonStone(Hashtable req) {
        Hashtable result = new Hashtable();
        Hashtable productItemType = req["productItemType"] as Hashtable;
        int productType = (int)((double)productItemType["product_type"]);
        int amount = (int)((double)productItemType["amount"]);
        int priceType = (int)((double)productItemType["price_type"]);
        int amountBonus = (int)((double)productItemType["amount_bonus"]);
        string price = productItemType["price"] as string;

        var intPrice = Convert.ToInt32(price);
        if ((priceType == 0 && Ruby < intPrice) || (priceType == 1 && Crystal < intPrice)) {
            return new Hashtable() { { "shSuccess", ApiManager.NOT_ENOUGH_PAYMENT } };
        }

        if (priceType == 0) {
            result.Add("Ruby", Instance.InsertRuby(-intPrice));
        }
        else if (priceType == 1) {
            result.Add("Crystal", Crystal - intPrice);
        }

        if (productType == 11) {
            result.Add("SummonStone_Gold", FxRPlayerPrefs.GetInt("SummonStone_Gold") + amount + amountBonus);
        }
        else if (productType == 10) {
            result.Add("SummonStone_Silver", FxRPlayerPrefs.GetInt("SummonStone_Silver") + amount + amountBonus);
        }
        else if (productType == 9) {
            result.Add("SummonStone_Ruby", FxRPlayerPrefs.GetInt("SummonStone_Ruby") + amount + amountBonus);
        }
        result.Add("shSuccess", 0);
        return result;
    }

    /// <summary>
    /// Reports stored Crystal plus amount and bonus; no price is checked or charged here.
    /// </summary>
    public Hashtable SaleBuyCrystal(Hashtable req) {
        Hashtable result = new Hashtable();
        Hashtable productItemType = req["productItemType"] as Hashtable;
        int productType = (int)((double)productItemType["product_type"]);
        int amount = (int)((double)productItemType["amount"]);
        int priceType = (int)((double)productItemType["price_type"]);
        int amountBonus = (int)((double)productItemType["amount_bonus"]);
        string price = productItemType["price"] as string;

        result.Add("Crystal", Crystal + amount + amountBonus);
        result.Add("shSuccess", 0);
        return result;
    }

    /// <summary>
    /// Credits Ruby at once with amount plus bonus. A Crystal price (price_type 1) is checked
    /// against the balance, while the reported Crystal is reduced by the price for any price type.
    /// </summary>
    public Hashtable SaleBuyRuby(Hashtable req) {
        Hashtable result = new Hashtable();
        Hashtable productItemType = req["productItemType"] as Hashtable;
        int productType = (int)((double)productItemType["product_type"]);
        int amount = (int)((double)productItemType["amount"]);
        int priceType = (int)((double)productItemType["price_type"]);
        int amountBonus = (int)((double)productItemType["amount_bonus"]);
        string price = productItemType["price"] as string;
        var intPrice = Convert.ToInt32(price);
        if (1 == priceType && Crystal < intPrice) {
            return new Hashtable() { { "shSuccess", ApiManager.NOT_ENOUGH_PAYMENT } };
        }

        result.Add("Crystal", Crystal - intPrice);
        result.Add("Ruby", Instance.InsertRuby(amount + amountBonus));
        result.Add("shSuccess", 0);
        return result;
    }

    public void BuyPackage(Hashtable req, HttpConnector.OnResponseHashtable responseHashtable) {
        StartCoroutine(StartCoroutineBuyPackage(req, responseHashtable));
    }

    /// <summary>
    /// Buys package PackageIndex. It refuses with 212 when a reward would not fit the inventory,
    /// with 206 for an unaffordable crystal package and with 999 for a failed cash payment. Rewards
    /// are summed from the package entries: Ruby is written at once, Crystal and stones only
    /// reported. The package is marked bought under PackageIndex - 1.
    /// </summary>
    IEnumerator StartCoroutineBuyPackage(Hashtable req, HttpConnector.OnResponseHashtable responseHashtable) {
        Hashtable returnData = new Hashtable();
        int packIdx = int.Parse(req["PackageIndex"].ToString());
        string packType = req["PackageBuyType"].ToString();

        int invenChkType = ModelManager.Instance.PackageStorage.rewardInvenCheck(packIdx);
        if (invenChkType > 0) {
            returnData.Add("shSuccess", 212);
            responseHashtable(returnData);
            yield break;
        }


        if (packType.Equals("crystal")) {
            int priceCrystal = ModelManager.Instance.PackageStorage.GetPackagePricePriceCrystal(packIdx);
            if (Crystal < priceCrystal) {
                returnData.Add("shSuccess", 206);
                responseHashtable(returnData);
                yield break;
            }
        }
        else if (packType.Equals("cash")) {
            string talkingdatastore = String.Empty;
            bool isRealMarket = false;
            talkingdatastore = CPIManager.Instance.TalkingDataChannelCode;

            isRealMarket = true;

            if (isRealMarket) {
                string dirPaymentCode = ModelManager.Instance.PackageStorage.GetPackageDirectPaymentCode(packIdx);
                string itemName = ModelManager.Instance.PackageStorage.GetPackageItemName(packIdx);
                string itemPrice = ModelManager.Instance.PackageStorage.GetPackagePriceCash(packIdx);

                if (CPIManager.Instance.GetTalkingDataInitState()) {
                    TDGAVirtualCurrency.OnChargeRequest(ModelManager.Instance.ShopStorage.GetStartTalkingDataOrderID(), "Package" + packIdx, double.Parse(ModelManager.Instance.PackageStorage.GetPackagePriceCash(packIdx)), "CNY",
                        0, talkingdatastore);
                }

                billingResult = "0";
                MarketManager.Instance.PurchaseProduct(dirPaymentCode, null, () =>
                    {
                        billingResult = "1";
                    }, OnFailed, itemName, itemPrice
                    );

                while (billingResult.Equals("0"))
                {
                    yield return true;
                }

                if (billingResult.Equals("2") || billingResult.Equals("3"))
                {
                    responseHashtable(new Hashtable() { { "shSuccess", 999 } });
                    yield break;
                }

                CPIManager.Instance.TalkingDataOnPay(ModelManager.Instance.ShopStorage.GetCurrentTalkingDataOrderIDNotSave(), (int)double.Parse(ModelManager.Instance.PackageStorage.GetPackagePriceCash(packIdx)), "CNY");
            }
        }

        Hashtable package = ModelManager.Instance.PackageStorage.GetPackageProduct(packIdx);

        int tmpCrystal = 0;
        int tmpRuby = 0;
        int tmpSummon_Stone_Gold = 0;
        int tmpSummon_Stone_Silver = 0;
        // Entries are keyed "1" to "n", where n is package.Count; a key missing from that range
        // gives a null tmp, which throws on the next line.
        for (int i = 0; i < package.Count; i++) {
            Hashtable tmp = package["" + (i + 1)] as Hashtable;
            int type = int.Parse(tmp["ProductType"].ToString());
            int rewardNum = int.Parse(tmp["RewardNum"].ToString());

            // Entry types: 0 Ruby, 1 Crystal, 2 character and 3 weapon created at level RewardNum,
            // 4 silver and 5 gold summon stones.
            if (type == 0) {
                tmpRuby += rewardNum;
            }
            else if (type == 1) {
                tmpCrystal += rewardNum;
            }
            else if (type == 2) {
                if (!returnData.ContainsKey("SlotList")) {
                    returnData.Add("SlotList", slotData["SlotList"]);
                }
                if (!returnData.ContainsKey("RepresentSlotNum")) {
                    returnData.Add("RepresentSlotNum", slotData["RepresentSlotNum"]);
                }
                if (!returnData.ContainsKey("update")) {
                    returnData.Add("update", new ArrayList());
                }
                (returnData["update"] as ArrayList).Add(MakeCharacter(tmp["RewardStr"].ToString(), rewardNum));
            }
            else if (type == 3) {
                if (!returnData.ContainsKey("SlotList")) {
                    returnData.Add("SlotList", slotData["SlotList"]);
                }
                if (!returnData.ContainsKey("RepresentSlotNum")) {
                    returnData.Add("RepresentSlotNum", slotData["RepresentSlotNum"]);
                }
                if (!returnData.ContainsKey("update")) {
                    returnData.Add("update", new ArrayList());
                }
                (returnData["update"] as ArrayList).Add(MakeWeapon(tmp["RewardStr"].ToString(), rewardNum));
            }
            else if (type == 4) {
                tmpSummon_Stone_Silver += rewardNum;
            }
            else if (type == 5) {
                tmpSummon_Stone_Gold += rewardNum;
            }
        }
        if (packType.Equals("crystal")) {
            int priceCrystal = ModelManager.Instance.PackageStorage.GetPackagePricePriceCrystal(packIdx);
            // A crystal package's price is netted against its crystal rewards, e.g. a reward of
            // 500 and a price of 300 report Crystal + 200.
            tmpCrystal -= priceCrystal;
            if (CPIManager.Instance.GetTalkingDataInitState()) {
                TDGAItem.OnPurchase("packagebuy" + packIdx, 1, priceCrystal);
            }
        }

        if (CPIManager.Instance.GetTalkingDataInitState()) {
            TDGAVirtualCurrency.OnReward(tmpCrystal, "PackageCrystal");
        }

        returnData.Add("Ruby", Instance.InsertRuby(tmpRuby));
        returnData.Add("Crystal", Crystal + tmpCrystal);
        if (tmpSummon_Stone_Gold != 0) {
            returnData.Add("SummonStone_Gold", FxRPlayerPrefs.GetInt("SummonStone_Gold") + tmpSummon_Stone_Gold);
        }
        if (tmpSummon_Stone_Silver != 0) {
            returnData.Add("SummonStone_Silver", FxRPlayerPrefs.GetInt("SummonStone_Silver") + tmpSummon_Stone_Silver);
        }
        returnData.Add("shSuccess", 0);

        // Recorded with the zero-based index, one less than PackageIndex.
        ModelManager.Instance.PackageStorage.saveBuyPack(packIdx - 1, true);

        responseHashtable(returnData);

        yield break;
    }

    /// <summary>
    /// Uses the same reward mapping as GetQuestReward, for a given amount and item id. Currencies
    /// and counters are reported as new totals, characters and weapons are built after a capacity
    /// check, and useable items are stored at once.
    /// </summary>
    private Hashtable GetRewardData(int ruby, RewardType rewardType, InventoryType inventoryType, int amount, string itemId) {
        Hashtable result = new Hashtable();
        switch (rewardType) {
            case RewardType.ruby: {
					result.Add("Ruby", ruby + amount);
					break;
				}
			case RewardType.crystal: {
					if (CPIManager.Instance.GetTalkingDataInitState()) {
						TDGAVirtualCurrency.OnReward(amount, "MailCrystal");
					}
					result.Add("Crystal", Crystal + amount);
					break;
				}
			case RewardType.gotcha_Ticket: {
					result.Add("GotchaTicket", FxRPlayerPrefs.GetInt("GotchaTicket") + amount);
					break;
				}
			case RewardType.gotcha_Mileage: {
					result.Add("GotchaMileage", FxRPlayerPrefs.GetInt("GotchaMileage") + amount);
					break;
				}
			case RewardType.present_Point: {
					result.Add("PresentPoint", FxRPlayerPrefs.GetInt("PresentPoint") + amount);
					break;
				}
			case RewardType.summon_Stone_Gold: {
					result.Add("SummonStone_Gold", FxRPlayerPrefs.GetInt("SummonStone_Gold") + amount);
					break;
				}
			case RewardType.summon_Stone_Silver: {
					result.Add("SummonStone_Silver", FxRPlayerPrefs.GetInt("SummonStone_Silver") + amount);
					break;
				}
			case RewardType.summon_Stone_Ruby: {
					result.Add("SummonStone_Ruby", FxRPlayerPrefs.GetInt("SummonStone_Ruby") + amount);
					break;
				}
			case RewardType.item: {
					switch (inventoryType) {
						case InventoryType.character: {
					    	Hashtable rData = InventoryOverCountChecker(InventoryType.character);
							if (rData != null) {
				                return rData;
							}

							MakeCharacterData(itemId, result);
							break;
						}
						case InventoryType.weapon: {
							Hashtable rData = InventoryOverCountChecker(InventoryType.weapon);
							if (rData != null) {
				                return rData;
							}

							MakeWeaponData(itemId, result);
							break;
						}
						case InventoryType.useable: {
							InsertItem(itemId, amount);
							result.Add(itemId, amount);
							break;
						}
					}
					break;
				}
        }
        return result;
    }
    /// <summary>
    /// Claims one mail present by PostIdx: its reward is resolved through GetRewardData, and the
    /// reply tells the client to delete that post.
    /// </summary>
    public Hashtable GetMessageReward(Hashtable req) {
        int index = Convert.ToInt32(req["PostIdx"]);
        int ruby = Convert.ToInt32(req["Ruby"]);

        PresentModel present = ModelManager.Instance.PresentStorage.Presents.Find((param) => param.Id == index);
        int amount = present.Amount;
        RewardType type = present.RewardType;
        InventoryType itemType = present.InventoryType;
        string itemId = present.Item_id;

        Hashtable result = GetRewardData(ruby, type, itemType, amount, itemId);
        result.Add("DeletePost", index);
        result.Add("shSuccess", 0);
        return result;
    }

    /// <summary>
    /// Claims every present at once. Currency and counter amounts are summed per reward type,
    /// useable items are summed per id and stored, and characters and weapons are built one by one.
    /// Example: two ruby presents of 100 and 50 with a request Ruby of 1000 report 1150. A full
    /// inventory stops the whole claim with INVENTORY_MAX.
    /// </summary>
    public Hashtable GetMessageAllReward(Hashtable req) {
        int ruby = Convert.ToInt32(req["Ruby"]);
        Dictionary<RewardType, int> rewardTotals = new Dictionary<RewardType, int>();
        Dictionary<string, int> useableData = new Dictionary<string, int>();
        ArrayList newItems = new ArrayList();
        foreach (PresentModel present in ModelManager.Instance.PresentStorage.Presents) {
			if (present != null) {
			    RewardType type = present.RewardType;
                if (type == RewardType.item) {
                    switch (present.InventoryType) {
                        case InventoryType.character: {
						        // The check compares the stored inventory count with capacity;
						        // records built earlier in this loop are not counted.
						        Hashtable rData = InventoryOverCountChecker(InventoryType.character);
								if (rData != null) {
					                return rData;
								}

                                string id = present.Item_id;
                                newItems.Add(MakeCharacter(id));
                                break;
                            }
                        case InventoryType.weapon: {
							        Hashtable rData = InventoryOverCountChecker(InventoryType.weapon);
									if (rData != null) {
						                return rData;
									}

                                string id = present.Item_id;
                                newItems.Add(MakeWeapon(id));
                                break;
                            }
                        case InventoryType.useable: {
                                if (!useableData.ContainsKey(present.Item_id)) {
                                    useableData.Add(present.Item_id, 0);
                                }
                                useableData[present.Item_id] += present.Amount;
                                break;
                            }
                    }
                }
                else {
                    if (!rewardTotals.ContainsKey(present.RewardType)) {
                        rewardTotals.Add(present.RewardType, 0);
                    }

                    rewardTotals[present.RewardType] += present.Amount;
                }
            }
        }

        Hashtable data = new Hashtable();
        foreach (KeyValuePair<RewardType, int> value in rewardTotals) {
            if (value.Key == RewardType.ruby) {
                data.Add("Ruby", ruby + value.Value);
            }
            else if (value.Key == RewardType.crystal) {
				if (CPIManager.Instance.GetTalkingDataInitState()) {
					TDGAVirtualCurrency.OnReward(value.Value,"MailCrystal");
				}

				data.Add("Crystal", Crystal + value.Value);
            }
            else if (value.Key == RewardType.gotcha_Mileage) {
                data.Add("GotchaMileage", FxRPlayerPrefs.GetInt("GotchaMileage") + value.Value);
            }
            else if (value.Key == RewardType.gotcha_Ticket) {
                data.Add("GotchaTicket", FxRPlayerPrefs.GetInt("GotchaTicket") + value.Value);
            }
            else if (value.Key == RewardType.present_Point) {
                data.Add("PresentPoint", FxRPlayerPrefs.GetInt("PresentPoint") + value.Value);
            }
            else if (value.Key == RewardType.summon_Stone_Gold) {
                data.Add("SummonStone_Gold", FxRPlayerPrefs.GetInt("SummonStone_Gold") + value.Value);
            }
            else if (value.Key == RewardType.summon_Stone_Silver) {
                data.Add("SummonStone_Silver", FxRPlayerPrefs.GetInt("SummonStone_Silver") + value.Value);
            }
            else if (value.Key == RewardType.summon_Stone_Ruby) {
                data.Add("SummonStone_Ruby", FxRPlayerPrefs.GetInt("SummonStone_Ruby") + value.Value);
            }
        }

        // Useable totals are stored only after the loop, so an early INVENTORY_MAX return leaves
        // their counts unchanged, though InventoryIndex may already have advanced for records
        // built before it.
        foreach (KeyValuePair<string, int> value in useableData) {
            InsertItem(value.Key, value.Value);
            data.Add(value.Key, value.Value);
        }

        if (newItems.Count > 0) {
            data.Add("SlotList", slotData["SlotList"]);
            data.Add("RepresentSlotNum", slotData["RepresentSlotNum"]);
            data.Add("update", newItems);
        }
        data.Add("shSuccess", 0);
        return data;
    }


    /// <summary>
    /// True only in the in-game tutorial phase, with the ITEM condition, for products paid with
    /// Crystal or market payment; the phase argument is not consulted.
    /// </summary>
    private bool IsTutorialChecker(TutorialManager.TutorialPhase phase, ProductType priceType,
        IngameTutorialCondition condition) {
        if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.IN_GAME_NORMAL
            && condition == IngameTutorialCondition.ITEM
            && (priceType == ProductType.SHOP_CRYSTAL || priceType == ProductType.SHOP_DICRECT_PAYMENT)) {
            return true;
        }

        return false;
    }

}
