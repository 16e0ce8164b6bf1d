/*
 * Builds and restores a compressed backup of the player's state: the tracked PlayerPrefs entries
 * plus the offline JSON files named in backupSaveList. MakeBackupData gathers both into one
 * Hashtable, JSON-encodes it, compresses it with BZip2 behind a length prefix and wraps it in a
 * packet with the UID. The restore path starts from the "BackUpData" entry of the API cache, to
 * which Start subscribes. SetBackupData turns the number array back into bytes, decompresses it,
 * and then writes PlayerPrefs before the files. The tracked key names live in keyData and are
 * persisted as one ';'-joined PlayerPrefs string under "backupKeys".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.BZip2;
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;
using Telreto.FxR.Util;
using UnityEngine;

/// <summary>
/// Backup Manager
/// </summary>
public partial class BackupManager : MonoBehaviour
{
    /// <summary>
    /// Stored as an int in the user record's TryBackUp field and acted on once, in Start.
    /// </summary>
    public enum backupState
    {
        none   = 0,
        upload = 1,
        delete = 2,
    }

    /// <summary>
    /// Makes the lookup in Instance run at most once: after a failed search, later calls return
    /// null without searching again.
    /// </summary>
    private static bool didFindBefore;
    private static BackupManager instance;
    private string inputCode;
    protected static string lookupName = "BackupManager";

    private readonly string BACKUP_DATA_KEY = "BackUpData";
    private readonly string PLAYER_PREFS_KEY = "UnityBackupData";

    /// <summary>
    /// Mirror of the "backupKeys" string; when loaded from it, the list ends with an empty entry,
    /// because AddKey writes every name followed by ';'.
    /// </summary>
    private List<string> keyData = new List<string>();

    //Sever에 Backup할 키값들
    [SerializeField]
    private List<string> backupSaveList = new List<string>();

    //암호화를 해야할 key 값들
    private List<string> cryptoList = new List<string>()
    {
        "Crystal", //크리스탈
        "Ruby",    //루비
        "NickName" //유저이름
    };

    public static BackupManager Instance
    {
        get
        {
            if (instance == null && !didFindBefore)
            {
                GameObject found = GameObject.Find(lookupName);
                instance = found != null ? found.GetComponent<BackupManager>() : null;

                if (instance == null)
                {
                    Debug.Log("Couldn't find GameObject: " + lookupName);
                }
                didFindBefore = true;
                return instance;
            }
            return instance;
        }
    }

    public string InputCode
    {

        get
        {
            return inputCode;
        }
        set
        {
            inputCode = value;
        }


    }

    void Awake()
    {
        if (PlayerPrefs.HasKey("backupKeys"))
        {
            keyData.AddRange(PlayerPrefs.GetString("backupKeys").Split(';'));
        }
    }

    // Use this for initialization
    void Start()
    {
        // A pending upload is just cleared, while a pending delete wipes local data first; either
        // way the flag ends as none.
        if (ModelManager.Instance.SettingStorage.UserRecord.TryBackUp == (int)backupState.upload)
        {
            ModelManager.Instance.SettingStorage.UserRecord.TryBackUp = (int)backupState.none;
        }
        else if (ModelManager.Instance.SettingStorage.UserRecord.TryBackUp == (int)backupState.delete)
        {
            DeleteBackupData();
            ModelManager.Instance.SettingStorage.UserRecord.TryBackUp = (int)backupState.none;
        }

        var MemoryKeyValueCache = ApiManager.Instance.Cache;

        // Any change to the cached "BackUpData" entry is treated as a restore and passed to
        // SetBackupData.
        MemoryKeyValueCache.Register(OnBackupChanged, new List<string>()
        {
            "BackUpData",
        });
    }

    private void OnBackupChanged(Hashtable previous, Hashtable changed)
    {
        SetBackupData(changed);
    }


    // Update is called once per frame
    void Update()
    {

        // The debug keys below work only in the out-game scene: L restores from the local
        // "BackUpData" file, S writes a fresh backup to it as formatted JSON, and D wipes
        // PlayerPrefs.
        if (!SceneLoadManager.Instance.IsOutGameLoaded)
            return;

        if (Input.GetKeyDown(KeyCode.L))
        {
            string serverData;
            OfflineManager.Instance.LoadOfflineData(BACKUP_DATA_KEY,out serverData);  
            var loadData = MiniJSON.jsonDecode(serverData) as Hashtable;
            SetBackupData(loadData);
        }
        else if (Input.GetKeyDown(KeyCode.S))
        {
            OfflineManager.Instance.SaveOfflieData(BACKUP_DATA_KEY, JsonTools.FormatJson(MiniJSON.jsonEncode(MakeBackupData())));
        }
        else if (Input.GetKeyDown(KeyCode.D))
        {
            DeleteFxrPlayerPerData();
        }
    }

    //새로운 키가 생성 됐을 때
    public void AddKey(string addKey)
    {
        // Empty names are rejected so this method never adds an extra empty entry.
        if (addKey == string.Empty)
            return;

        // Both branches append the key and rewrite the whole list, so keys A and B are stored as
        // "A;B;"; a name that is already present is not added twice.
        if (keyData.Count > 0 && !keyData.Contains(addKey))
        {
            keyData.Add(addKey);
            StringBuilder sb = new StringBuilder();
            foreach (var e in keyData)
            {
                sb.Append(e);
                sb.Append(";");
            }
            PlayerPrefs.SetString("backupKeys", sb.ToString());

        }
        else if (keyData.Count == 0)
        {
            keyData.Add(addKey);
            StringBuilder sb = new StringBuilder();
            foreach (string e in keyData)
            {
                sb.Append(e);
                sb.Append(";");
            }
            PlayerPrefs.SetString("backupKeys", sb.ToString());
        }
    }

    /// <summary>
    /// 클라이언트 데이터 UploadData 만드는 로직
    /// </summary>
    /// <returns></returns>
    private Hashtable MakeUnityBackupData()
    {
        var sendData = new Hashtable();
        // Reloads the names from PlayerPrefs rather than trusting keyData; the trailing empty
        // entry that Split produces is skipped below.
        var tempkeyData = PlayerPrefs.GetString("backupKeys").Split(';');
        keyData.Clear();
        keyData.AddRange(tempkeyData);

        foreach (string key in keyData)
        {
            if (key.Equals(string.Empty))
                continue;

            if (!sendData.ContainsKey(key))
            {
                // The crypto flag passed to FxRPlayerPrefs is true only for names found in
                // cryptoList.
                string value = FxRPlayerPrefs.GetString(key, cryptoList.Find(param => param.Equals(key)) == null ? false : true);
                sendData.Add(key, value);
            }
        }

        return sendData;
    }

    /// <summary>
    /// Writes the PlayerPrefs part of a backup back, the reverse of MakeUnityBackupData: keys in
    /// cryptoList are encrypted again.
    /// </summary>
    private void SetPlayerPrefsData(Hashtable data)
    {
        var prefData = data[PLAYER_PREFS_KEY] as Hashtable;
        if (prefData == null)
            return;

        foreach (DictionaryEntry entry in prefData)
        {
            string key = entry.Key.ToString();
            FxRPlayerPrefs.SetString(key, entry.Value as string, cryptoList.Find(param => param.Equals(key)) != null, true);
        }
    }

    /// <summary>
    /// 백업 데이터 정보 생성
    /// </summary>
    /// <returns></returns>
    public Hashtable MakeBackupData()
    {
        var packet = CHAPacketInfo.SendPacketInfo();//메타정보
        var sendData = new Hashtable();

        sendData.Add(PLAYER_PREFS_KEY, MakeUnityBackupData());

        foreach (var backupKey in backupSaveList)
        {
            string strTemp;
            OfflineManager.Instance.LoadOfflineData(backupKey, out strTemp);
            // Each file is stored under the part of its name before the first dot, so "Slot.json"
            // becomes "Slot"; SetFileData looks sections up by the same rule.
            sendData.Add(backupKey.Split('.').First(), MiniJSON.jsonDecode(strTemp) as Hashtable);
        }

        string str = MiniJSON.jsonEncode(sendData);
        // The whole backup travels as one compressed byte array under "BackUpData", not as nested
        // JSON.
        byte[] compdata = ZipString(str);
        
        packet.Add(BACKUP_DATA_KEY, compdata);
        packet.Add("UID", ModelManager.Instance.UserDataStorage.UID);

        return packet;
    }

    private byte[] ZipString(string sBuffer)
    {
        byte[] compbyte;
        byte[] Buffer;

        // The text is MiniJSON output, which writes every character outside printable ASCII as a
        // \u escape, so ASCII loses nothing.
        Buffer = Encoding.ASCII.GetBytes(sBuffer);
        int buflen = Buffer.Length;

        // Output layout: a 4-byte little-endian Int32 holding the uncompressed length, then the
        // BZip2 stream; UnzipString reads them back in the same order.
        MemoryStream fsCompressed = new MemoryStream(buflen);
        BinaryWriter writer = new BinaryWriter(fsCompressed, Encoding.ASCII);
        writer.Write(buflen);

        BZip2OutputStream zipOutStream = new BZip2OutputStream(fsCompressed);
        zipOutStream.Write(Buffer, 0, buflen);
        zipOutStream.Flush();
        zipOutStream.Close();

        // MemoryStream.ToArray still returns the data after the stream has been closed.
        compbyte = fsCompressed.ToArray();

        return compbyte;
    }

    private string UnzipString(Byte[] compbytes)
    {
        MemoryStream filestream = new MemoryStream(compbytes);
        BinaryReader reader = new BinaryReader(filestream, Encoding.ASCII);
        // The stored length sizes the output buffer before decompression starts.
        int buflen = reader.ReadInt32();

        BZip2InputStream zipInStream = new BZip2InputStream(filestream);
        byte[] buffer = new Byte[buflen];
        zipInStream.Read(buffer, 0, buffer.Length);
        zipInStream.Close();

        filestream.Close();

        string origdata = Encoding.ASCII.GetString(buffer);
        return origdata;
    }

    /// <summary>
    /// server data를 client 데이터화 하는 로직
    /// </summary>
    /// <param name="data"></param>
    public void SetFileData(Hashtable data)
    {

        foreach (var backupKey in backupSaveList)
        {

            // Sections are looked up by the short name built in MakeBackupData, while the full
            // file name is used for saving.
            var tempSaveData = data[backupKey.Split('.').First()] as Hashtable;
            OfflineManager.Instance.SaveOfflieData(backupKey, tempSaveData);
            // These four files also have in-memory copies in OfflineManager that are replaced
            // here, and their contents are applied to the API cache.
            if (backupKey == "WeaponInventory.json" || backupKey == "CharacterInventory.json" || backupKey == "OfflineData.json" || backupKey == "Slot.json")
            {
                if (backupKey == "Slot.json")
                {
                    OfflineManager.Instance.SlotData = tempSaveData;
                }
                else if (backupKey == "CharacterInventory.json")
                {
                    OfflineManager.Instance.CharacterInventory = tempSaveData;
                }
                else if (backupKey == "WeaponInventory.json")
                {
                    OfflineManager.Instance.WeaponInventory = tempSaveData;
                }
                else if (backupKey == "OfflineData.json")
                {
                    OfflineManager.Instance.OfflineData = tempSaveData;
                }
                ApiManager.Instance.Cache.Apply(tempSaveData);
            }
            if (backupKey == "CollectData.json")
            {
                // Collection data goes to the guidebook storage instead of the cache.
                ModelManager.Instance.GuidebookStorage.SetCollectData(tempSaveData);
            }
        }
    }

    public void SetBackupData(Hashtable data)
    {
        // The bytes arrive as a JSON number array, which MiniJSON decodes into doubles; each is
        // cast back to a byte, so [3.0, 200.0] becomes the bytes 3 and 200.
        var compbytelist = data[BACKUP_DATA_KEY] as ArrayList;
        var compbytedouble = (double[])compbytelist.ToArray(typeof(double));
        var compbytes = compbytedouble.Select(nn => (byte)nn).ToArray();
        var loadData = MiniJSON.jsonDecode(UnzipString(compbytes)) as Hashtable;
        SetPlayerPrefsData(loadData);
        SetFileData(loadData);

    }

    

    public void DeleteBackupData()
    {
        var cache = ApiManager.Instance.Cache;
        Hashtable info = new Hashtable ();
        // UID -1 is applied to the cache before the cache is cleared; PlayerPrefs, the user
        // record, quests and offline data are then reset in that order.
        info.Add("UID", -1.0d);
        cache.Apply (info);

        ApiManager.Instance.Cache.Clear();
        Instance.DeleteFxrPlayerPerData();
        ModelManager.Instance.SettingStorage.UserRecord.InitRecode();
        ModelManager.Instance.QuestStorage.MakeQuestModel();
        OfflineManager.Instance.InitializeOfflineData();
    }

    public void DeleteFxrPlayerPerData()
    {
        if (PlayerPrefs.HasKey("backupKeys"))
        {
            var tempkeyData = PlayerPrefs.GetString("backupKeys").Split(';');
            keyData.Clear();
            keyData.AddRange(tempkeyData);
            // List.Remove drops only the first empty entry, the one produced by the trailing ';'.
            keyData.Remove(string.Empty);
            foreach (string key in keyData)
            {
                PlayerPrefs.DeleteKey(key);
            }
        }
        var deleteKeys = new List<string>()
        {
            "Crystal", //크리스탈
            "Ruby", //루비
            "WeaponInvenCount", /// 무기 인벤 카운트
            "CharacterInvenCount" ,//캐릭터 인벤카운트
            "InventoryIndex",
        };

        foreach (var key in deleteKeys)
        {
            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }
        }

        PlayerPrefs.DeleteKey("Selected_Friend");
        PlayerPrefs.DeleteKey("backupKeys");
        // DeleteAll then removes every remaining PlayerPrefs entry; Tutorial_Progress is written
        // afterwards, so it ends set to the main-scene step.
        PlayerPrefs.DeleteAll();
        FxRPlayerPrefs.SetInt("Tutorial_Progress", (int)InGameTutorialManager.SCENEIDX.MainScene);
        // Keeps the in-memory list in line with the cleared "backupKeys".
        keyData.Clear();
    }
}
