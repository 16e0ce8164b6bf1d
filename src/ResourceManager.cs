/*
 * Hands out text, sound, texture, prefab and stage assets, preferring asset bundles downloaded by
 * version and falling back to the built-in Resources folders. The Download methods start
 * coroutines that fetch a bundle through the WWW cache, store it in a field and record its version
 * in ModelManager settings. Later Load calls read from that bundle whenever its field is non-null.
 * Other code reaches the component through Instance, which locates it by the GameObject name that
 * Awake assigns. The hero and enemy loaders instantiate prefabs and run Init on each SlotModel and
 * on its actor and weapon parts before returning them.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;

public class ResourceManager : MonoBehaviour
{
    /// <summary>
    /// Awake renames the host object to this value so that GameObject.Find in Instance can locate
    /// it.
    /// </summary>
    static protected string lookupName = "ResourceManager";

    private static bool didFindBefore = false;

    private static ResourceManager instance;

    /// <summary>
    /// The lookup repeats until an object is found; didFindBefore is set only after a successful
    /// find. If GameObject.Find returns null, this logs and returns null.
    /// </summary>
    public static ResourceManager Instance
    {
        get
        {
            if (instance == null && didFindBefore == false)
            {
                GameObject found = GameObject.Find(lookupName);
                if (found != null)
                {
                    instance = found.GetComponent<ResourceManager>();
                }
                if (instance == null)
                {
                    Debug.Log("Couldn't find GameObject: " + lookupName);
                }
                didFindBefore = instance != null;
                return instance;
            }
            else
            {
                return instance;
            }
        }
    }

    void Awake()
    {
        // Instance searches by name, so this rename is what lets the lookup find this object
        // whatever it was called in the scene.
        gameObject.name = lookupName;
    }

    /// <summary>
    /// Clears the cached reference and didFindBefore, so Instance searches again after this object
    /// is destroyed.
    /// </summary>
    void OnDestroy()
    {
        instance = null;
        didFindBefore = false;
    }

    /// <summary>
    /// Init only sets this flag, on its first call; every later call returns early.
    /// </summary>
    private bool isInited;

    public bool IsInited
    {
        get
        {
            return isInited;
        }
    }

    private void Init()
    {
        if (IsInited == true)
        {
            return;
        }
        isInited = true;
    }

    /// <summary>
    /// Holds the most recent download request. Each bundle download replaces it in turn, and
    /// CurrentPhaseProgress reads its progress.
    /// </summary>
    private WWW www;

    /// <summary>
    /// Each bundle field stays null until its download succeeds. While it is null, the matching
    /// Load method reads from Resources instead.
    /// </summary>
    private AssetBundle dataTextBundle;
    private AssetBundle plainTextBundle;
    private AssetBundle soundBundle;
    private AssetBundle textureBundle;

    /// <summary>
    /// Shared by all download coroutines: each one sets it when it starts and clears it when it
    /// ends.
    /// </summary>
    private bool isDownloadingUpdate;

    public bool IsDownloadingUpdate
    {
        get
        {
            return isDownloadingUpdate;
        }
    }

    public float CurrentPhaseProgress
    {
        get
        {
            // Reads 0 before any download has started; after the last download ends, it still
            // reports that request's progress.
            if (www != null)
            {
                return www.progress;
            }
            return 0f;
        }
    }

    public void UnloadResources()
    {
        // SceneLoadManager calls this before and after scene loads.
        Resources.UnloadUnusedAssets();
    }

    // 텍스트 Asset Bundle을 다운로드하는 루틴

    public void DownloadText(string dataPath, int dataVersion, string plainPath, int plainVersion)
    {
        Init();

        // Returns at once; callers follow the download through CurrentPhaseProgress and
        // IsDownloadingUpdate.
        StartCoroutine(DownloadTextCoroutine(dataPath, dataVersion, plainPath, plainVersion));
    }

    /// <summary>
    /// Each bundle is fetched only when a version is given (-1 means skip) and it is no older than
    /// the stored one; a version already stored comes from the cache. The stored version is raised
    /// only on success, so a failed download is retried on the next call with the same version.
    /// </summary>
    private IEnumerator DownloadTextCoroutine(string dataPath, int dataVersion, string plainPath, int plainVersion)
    {
        isDownloadingUpdate = true;

        // Example: with a stored DataText of 3, a dataVersion of 5 downloads and a dataVersion of
        // 3 loads from the cache. A dataVersion of 2 or -1 skips this block.
        if (dataVersion != -1 && ModelManager.Instance.SettingStorage.Version.DataText <= dataVersion)
        {
            www = WWW.LoadFromCacheOrDownload(dataPath, dataVersion);
            // Suspends the coroutine until the request finishes, whether it succeeds or fails.
            yield return www;

            if (www.error == null)
            {
                Debug.Log("ResourceManager => Use downloaded Data Text (version: " + dataVersion + ")");

                dataTextBundle = www.assetBundle;
                ModelManager.Instance.SettingStorage.Version.DataText = dataVersion;
                // Runs only after dataTextBundle is assigned, so a reset that reloads data sees
                // the new bundle.
                ModelManager.Instance.LocalDataStorage.Reset();
            }
            else
            {
                Debug.Log("ResourceManager => Failed to download Data text: " + www.error);
            }
        }

        // The plain-text step starts only after the data-text step has finished, so the two use
        // www one after the other.
        if (plainVersion != -1 && ModelManager.Instance.SettingStorage.Version.PlainText <= plainVersion)
        {
            www = WWW.LoadFromCacheOrDownload(plainPath, plainVersion);
            yield return www;

            if (www.error == null)
            {
                Debug.Log("ResourceManager => Use downloaded Plain Text (version: " + plainVersion + ")");

                plainTextBundle = www.assetBundle;
                ModelManager.Instance.SettingStorage.Version.PlainText = plainVersion;
                // Called after plainTextBundle is set, so text read again afterwards comes from
                // the new bundle.
                TextManager.Instance.Reset();
            }
            else
            {
                Debug.Log("ResourceManager => Failed to download Plain text: " + www.error);
            }
        }

        isDownloadingUpdate = false;
    }

    // 텍스쳐 Asset Bundle을 다운로드하는 루틴

    public void DownloadTexture(string texturePath, int textureVersion)
    {
        Init();

        StartCoroutine(DownloadTextureCoroutine(texturePath, textureVersion));
    }

    /// <summary>
    /// Same version rule as the text downloads; -1 or a version older than the stored one leaves
    /// textureBundle untouched.
    /// </summary>
    private IEnumerator DownloadTextureCoroutine(string texturePath, int textureVersion)
    {
        isDownloadingUpdate = true;

        if (textureVersion != -1 && ModelManager.Instance.SettingStorage.Version.Texture <= textureVersion)
        {
            www = WWW.LoadFromCacheOrDownload(texturePath, textureVersion);
            yield return www;

            if (www.error == null)
            {
                Debug.Log("ResourceManager => Use downloaded Texture (version: " + textureVersion + ")");

                textureBundle = www.assetBundle;
                ModelManager.Instance.SettingStorage.Version.Texture = textureVersion;
            }
            else
            {
                Debug.Log("ResourceManager => Failed to download Texture: " + www.error);
            }
        }

        isDownloadingUpdate = false;
    }

    // 사운드 Asset Bundle을 다운로드하는 루틴

    public void DownloadSound(string soundPath, int soundVersion)
    {
        Init();

        StartCoroutine(DownloadSoundCoroutine(soundPath, soundVersion));
    }

    private IEnumerator DownloadSoundCoroutine(string soundPath, int soundVersion)
    {
        isDownloadingUpdate = true;

        // Same rule as the texture download: -1, or a version older than the stored one, skips the
        // fetch and leaves soundBundle as it was.
        if (soundVersion != -1 && ModelManager.Instance.SettingStorage.Version.Sound <= soundVersion)
        {
            www = WWW.LoadFromCacheOrDownload(soundPath, soundVersion);
            yield return www;

            if (www.error == null)
            {
                Debug.Log("ResourceManager => Use downloaded Sound (version: " + soundVersion + ")");

                soundBundle = www.assetBundle;
                ModelManager.Instance.SettingStorage.Version.Sound = soundVersion;
            }
            else
            {
                Debug.Log("ResourceManager => Failed to download Sound: " + www.error);
            }
        }

        isDownloadingUpdate = false;
    }

    // Plain Text

    public List<string> LoadContentsTextResource(List<string> plainTextNames)
    {
        Init();

        List<string> values = new List<string>();

        // With a bundle loaded, each name is read from it with no locale choice; otherwise the
        // folder depends on SettingStorage.Locale.
        if (plainTextBundle != null)
        {
            foreach (string plainTextName in plainTextNames)
            {
                // Output order matches plainTextNames. A name missing from the bundle makes the
                // cast null, and the .text access throws a NullReferenceException.
                values.Add((plainTextBundle.Load(plainTextName) as TextAsset).text);
            }
        }
        else
        {
            foreach (string plainTextName in plainTextNames)
            {
                // Locale is compared with enum names such as "Korean". Any locale other than
                // Korean or Chinese also reads from Lang_Chinese.
                if (ModelManager.Instance.SettingStorage.Locale == SystemLanguage.Korean.ToString())
                {
                    values.Add((Resources.Load("Texts/Lang_Korean/" + plainTextName) as TextAsset).text);
                }
                else if (ModelManager.Instance.SettingStorage.Locale == SystemLanguage.Chinese.ToString())
                {
                    values.Add((Resources.Load("Texts/Lang_Chinese/" + plainTextName) as TextAsset).text);
                }
                else
                {
                    values.Add((Resources.Load("Texts/Lang_Chinese/" + plainTextName) as TextAsset).text);
                }
            }
        }
        return values;
    }

    public string LoadContentsTextResource(string plainTextName)
    {
        Init();

        if (plainTextBundle != null)
        {
            return (plainTextBundle.Load(plainTextName) as TextAsset).text;
        }
        else
        {
            // Same locale rule as the list overload, compared here with literal strings equal to
            // the SystemLanguage names.
            if (ModelManager.Instance.SettingStorage.Locale == "Korean")
            {
                return (Resources.Load("Texts/Lang_Korean/" + plainTextName) as TextAsset).text;
            }
            else if (ModelManager.Instance.SettingStorage.Locale == "Chinese")
            {
                return (Resources.Load("Texts/Lang_Chinese/" + plainTextName) as TextAsset).text;
            }
            else
            {
                return (Resources.Load("Texts/Lang_Chinese/" + plainTextName) as TextAsset).text;
            }
        }
    }

    // Data Text

    public string LoadDataTextResource(string valueTextName, bool useOverrideFile = false)
    {
        Init();

        // With useOverrideFile, the text is read from disk at the location BasePath builds,
        // bypassing any bundle or Resources.
        if (useOverrideFile == true)
        {
            return LoadTileTextFromPath(valueTextName);
        }

        if (dataTextBundle != null)
        {
            return (dataTextBundle.Load(valueTextName) as TextAsset).text;
        }
        else
        {
            return (Resources.Load("Texts/Data/" + valueTextName) as TextAsset).text;
        }
    }

    /// <summary>
    /// Same lookup as LoadDataTextResource, except that the override flag has no default value.
    /// </summary>
    public string LoadTileText(string tileTextName, bool useOverrideFile)
    {
        Init();

        if (useOverrideFile == true)
        {
            return LoadTileTextFromPath(tileTextName);
        }

        if (dataTextBundle != null)
        {
            return (dataTextBundle.Load(tileTextName) as TextAsset).text;
        }
        else
        {
            return (Resources.Load("Texts/Data/" + tileTextName) as TextAsset).text;
        }
    }

    private string LoadTileTextFromPath(string tileTextName)
    {
        string path = BasePath(tileTextName);
        // File.ReadAllText throws if nothing exists at the path, so the override file must be
        // present.
        string f = File.ReadAllText(path);
        Debug.Log("Use Override: " + path);
        return f;
    }

    /// <summary>
    /// Rebuilds a folder from Application.dataPath without its last cutLength segments, then
    /// appends the file name with a .txt extension.
    /// </summary>
    public string BasePath(string tileTextName)
    {
        Init();

        string unity_path = Application.dataPath + "";
        string[] unity_pathArray = unity_path.Split(Path.AltDirectorySeparatorChar);
        int cutLength = 0;
        string path = string.Empty;

        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            cutLength = 1;
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            cutLength = 1;
        }
        else if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            cutLength = 2;
        }
        else
        {
            return (Resources.Load("Texts/Data/" + tileTextName) as TextAsset).text;
        }

        path = unity_pathArray[0];
        // Segment 0 is the root, and the loop stops cutLength segments short of the end. Example:
        // an OSX editor dataPath of /Work/Proj/Assets splits to "", Work, Proj, Assets. Cutting
        // one segment gives /Work/Proj, and the final path is /Work/Proj/name.txt.
        for (int idx = 1; idx < unity_pathArray.Length - cutLength; idx++)
        {
            path += Path.DirectorySeparatorChar + unity_pathArray[idx];
        }

        // In the editor the file sits beside the Assets folder. The players add an Assets folder
        // under the trimmed path: a Windows dataPath of C:/Game/Game_Data yields
        // C:\Game\Assets\name.txt.
        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            path += Path.DirectorySeparatorChar + tileTextName + ".txt";
        }
        else
        {
            path += Path.DirectorySeparatorChar + "Assets" + Path.DirectorySeparatorChar + tileTextName + ".txt";
        }

        return path;
    }

    // Sound

    public AudioClip LoadSoundResource(string path)
    {
        Init();

        // When a bundle is loaded it is used even if it lacks the clip. Resources is tried only
        // when no sound bundle exists.
        if (soundBundle != null)
        {
            return soundBundle.Load(path) as AudioClip;
        }
        else
        {
            return Resources.Load("Contents/Sound/" + path) as AudioClip;
        }
    }

    // Texture

    public Texture LoadSkinResource(string path, bool loadFromLocal = false)
    {
        Init();

        // loadFromLocal forces the built-in texture even when a texture bundle is loaded.
        if (textureBundle != null && loadFromLocal == false)
        {
            return textureBundle.Load(path) as Texture;
        }
        else
        {
            return Resources.Load("Contents/Texture/" + path) as Texture;
        }
    }

    public Texture LoadDefaultResource(string path)
    {
        Init();

        return Resources.Load("Contents/Texture/" + path) as Texture;
    }

    public Texture LoadThumbResource(string path)
    {
        Init();

        if (textureBundle != null)
        {
            // Thumbnails share the texture bundle and carry a Thumb_ prefix, so a path of Knight
            // reads Thumb_Knight.
            return textureBundle.Load("Thumb_" + path) as Texture;
        }
        else
        {
            return Resources.Load("Contents/Texture/Thumb_" + path) as Texture;
        }
    }

    // Effects

    public Transform LoadEffectResource(string path)
    {
        Init();

        // The path is relative to a Resources folder with no prefix added. A missing prefab throws
        // at .transform.
        return (Resources.Load(path) as GameObject).transform;
    }

    // GUI

    public Transform LoadGUIResource(string path)
    {
        Init();

        GameObject resource = Resources.Load("GUI" + '/' + path) as GameObject;
        // Unlike the effect and stage loaders, a missing GUI prefab returns null instead of
        // throwing.
        return resource == null ? null : resource.transform;
    }

    // Stage

    public Texture2D LoadStageTextureResource(string path)
    {
        Init();

        // Uses the stage name currently stored in GamePlayStorage.
        return LoadStageTextureResource(ModelManager.Instance.GamePlayStorage.StageName, path);
    }

    public Texture2D LoadStageTextureResource(string stageName, string path)
    {
        Init();

        return Resources.Load("Stages" + '/' + stageName + '/' + path) as Texture2D;
    }

    public Transform LoadStageResource(string path)
    {
        Init();

        return LoadStageResource(ModelManager.Instance.GamePlayStorage.StageName, path);
    }

    public Transform LoadStageResource(string stageName, string path)
    {
        Init();

        // A missing prefab makes the cast null, and .transform throws.
        return (Resources.Load("Stages" + '/' + stageName + '/' + path) as GameObject).transform;
    }

    public List<SlotModel> LoadStageEnemyModelList(string stageName)
    {
        List<SlotModel> ret = new List<SlotModel>();
        // Every asset under the folder must be a GameObject carrying a SlotModel; otherwise the
        // GetComponent call below throws.
        Object[] customSkins = Resources.LoadAll("Stages/" + stageName + "/Enemies");

        foreach (Object o in customSkins)
        {
            // Each entry is a new scene object that remains after this method returns.
            GameObject copyObject = Instantiate(o) as GameObject;
            SlotModel copyModel = copyObject.GetComponent<SlotModel>();
            // Init(null) runs on the slot first, then on its actor and weapon when present. Every
            // hero loader below uses the same order.
            copyModel.Init(null);

            if (copyModel.ActorModel != null)
            {
                copyModel.ActorModel.Init(null);
            }
            if (copyModel.WeaponModel != null)
            {
                copyModel.WeaponModel.Init(null);
            }
            ret.Add(copyModel);
        }
        return ret;
    }

    public SlotModel LoadInstructorSlotHeroModel(string rank)
    {
        // The full rank string selects the prefab: "A2" loads Slot_Hero_Instructor_A2. Only its
        // first letter, "A", is stored as the rank below.
        Object o = Resources.Load("Heroes/Slot_Hero_Instructor_" + rank);
        if (rank.Length > 1)
        {
            rank = rank.Substring(0, 1);
        }
        GameObject copyObject = Instantiate(o) as GameObject;
        SlotModel copyModel = copyObject.GetComponent<SlotModel>();
        copyModel.Init(null);
        if (copyModel.ActorModel != null)
        {
            copyModel.ActorModel.Init(null);
        }
        if (copyModel.WeaponModel != null)
        {
            copyModel.WeaponModel.Init(null);
        }
        // Unlike the null checks above, this line and the weapon rank line require the prefab to
        // have both an ActorModel and a WeaponModel.
        copyModel.ActorModel.Rank = rank;

        // B, A and S all set level 1; any other rank leaves Level as it is.
        switch (rank)
        {
            case "B":
                copyModel.ActorModel.Level = 1;
                break;
            case "A":
                copyModel.ActorModel.Level = 1;
                break;
            case "S":
                copyModel.ActorModel.Level = 1;
                break;
        }

        copyModel.WeaponModel.Rank = rank;
        return copyModel;
    }

    public SlotModel LoadEmptySlotHeroModel()
    {
        Object o = Resources.Load("Heroes/Slot_Hero_Empty");
        GameObject copyObject = Instantiate(o) as GameObject;
        SlotModel copyModel = copyObject.GetComponent<SlotModel>();
        copyModel.Init(null);
        if (copyModel.ActorModel != null)
        {
            copyModel.ActorModel.Init(null);
        }
        if (copyModel.WeaponModel != null)
        {
            copyModel.WeaponModel.Init(null);
        }
        return copyModel;
    }

    public List<SlotModel> LoadTestHeroModelList()
    {
        List<SlotModel> ret = new List<SlotModel>();
        // Loads every prefab under Heroes/Default, with the same instantiate-and-Init steps as the
        // enemy list.
        Object[] customSkins = Resources.LoadAll("Heroes/Default");

        foreach (Object o in customSkins)
        {
            GameObject copyObject = Instantiate(o) as GameObject;
            SlotModel copyModel = copyObject.GetComponent<SlotModel>();
            copyModel.Init(null);

            if (copyModel.ActorModel != null)
            {
                copyModel.ActorModel.Init(null);
            }
            if (copyModel.WeaponModel != null)
            {
                copyModel.WeaponModel.Init(null);
            }
            ret.Add(copyModel);
        }
        return ret;
    }
}
