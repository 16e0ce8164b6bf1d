/*
 * Acts as a persistent hub that exposes one cached reference per storage component attached to the
 * same GameObject. On first use, the static Instance finds that GameObject by name. Each storage
 * property then runs Init lazily, which fetches every component and calls Init on all StorageBase
 * components; Start does the same initialization if no property was read earlier. A flag guards
 * initialization, so the storages are initialized once, whichever path comes first.
 */
using UnityEngine;

using Telreto.FxR.Api;
using Telreto.FxR.Util;
using Telreto.FxR.Common;

namespace Telreto.FxR
{
	public class ModelManager : MonoBehaviour
	{
		#region 인스턴스 생성/접근 관련

		// static 으로 가져오려는 Manager 찾을 때, 한 번 뒤져보고 못 찾으면 안 찾아보기 위한 플래그
		private static bool didFindBefore = false;
		private static ModelManager instance = null;
		protected static string lookupName = "ModelManager";

		public static ModelManager Instance
		{
			get
			{
				// If no GameObject has the lookup name, null is returned without setting
				// didFindBefore, so the next access searches again. Once an object is found, the
				// flag is set and later calls return the cached result, even when that result is
				// null.
				if (instance == null && !didFindBefore)
				{
					GameObject obj = GameObject.Find(lookupName);

					if (obj != null)
						instance = obj.GetComponent<ModelManager>(); // 특정 게임씬인 경우 씬에 껴있네요.
					else
						return null; // 없으면 알려주지 않아요~

					// This covers an object that has the right name but no ModelManager component;
					// the null result is then kept for good.
					if (instance == null)
						Debug.Log("Couldn't find GameObject: " + lookupName);
					didFindBefore = true;

					return instance;
				}
				else
				{
					return instance;
				}
			}
		}
		#endregion

		/// <summary>
		/// This flag is set at the start of Init, so any property read a storage makes during its
		/// own Init returns the already fetched field instead of repeating the work.
		/// </summary>
		private bool _isInited = false;

		// Model 인스턴스 선언부
		private SettingStorage settingStorage = null;
		private GamePlayStorage gamePlayStorage = null;
		private ApStorage apStorage = null;
		private FriendsStorage friendStorage = null;
		private RankingPeriodStorage rankingStorage = null;
		private UserDataStorage userDataStorage = null;
		private TextureStorage textureStorage = null;
		private LocalDataStorage localDataStorage = null;
		private PresentStorage presentStorage = null;
		private ShopStorage shopStorage = null;
		private ItemStorage itemStorage = null;
		private InventoryStorage inventoryStorage = null;
		private GotchaStorage gotchaStorage = null;
		private DailyRewardStorage dailyRewardStorage = null;
		private GuidebookStorage guidebookStorage = null;
		private PartyStorage partyStorage = null;
		private QuestStorage questStorage = null;
		private GlobalRankingStorage globalRankingStorage = null;
		private PackageStorage packageStorage = null;
		private TestStorage testStorage = null;
		private NoticeStorage noticeStorage = null;
		private AlramStorage alramStorage = null;
		private OtherSlotInfoStorage otherSlotInfoStorage = null;
		private SMSInviteStorage smsInviteStorage = null;

		// Model 프로퍼티 선언부
		public SettingStorage SettingStorage { get { Init(); return settingStorage; } }
		/// <summary>
		/// Every property triggers Init first, so reading any of them before Start still returns
		/// populated references. A storage not attached to this object comes back as null.
		/// </summary>
		public GamePlayStorage GamePlayStorage { get { Init(); return gamePlayStorage; } }
		public ApStorage ApModel { get { Init(); return apStorage; } }
		public FriendsStorage FriendsStorage { get { Init(); return friendStorage; } }
		public RankingPeriodStorage RankingPeriodStorage { get { Init(); return rankingStorage; } }
		public UserDataStorage UserDataStorage { get { Init(); return userDataStorage; } }
		public TextureStorage TextureStorage { get { Init(); return textureStorage; } }
		public LocalDataStorage LocalDataStorage { get { Init(); return localDataStorage; } }
		public PresentStorage PresentStorage { get { Init(); return presentStorage; } }
		public ShopStorage ShopStorage { get { Init(); return shopStorage; } }
		public ItemStorage ItemStorage { get { Init(); return itemStorage; } }
		public InventoryStorage InventoryStorage { get { Init(); return inventoryStorage; } }
		public GotchaStorage GotchaStorage { get { Init(); return gotchaStorage; } }
		public DailyRewardStorage DailyRewardStorage { get { Init(); return dailyRewardStorage; } }
		public GuidebookStorage GuidebookStorage { get { Init(); return guidebookStorage; } }
		public PartyStorage PartyStorage { get { Init(); return partyStorage; } }
		public QuestStorage QuestStorage { get { Init(); return questStorage; } }
		public GlobalRankingStorage GlobalRankingStorage { get { Init(); return globalRankingStorage; } }
		public PackageStorage PackageStorage { get { Init(); return packageStorage; } }
		public TestStorage TestStorage { get { Init(); return testStorage; } }
		public NoticeStorage NoticeStorage { get { Init(); return noticeStorage; } }
		public AlramStorage AlramStorage { get { Init(); return alramStorage; } }
		public SMSInviteStorage SmsInviteStorage { get { Init(); return smsInviteStorage; } }
		public OtherSlotInfoStorage OtherSlotInfoStorage { get { Init(); return otherSlotInfoStorage; } }


		#region 초기화 처리

		/// <summary>
		/// 해당 함수는 Instacne 를 통해 프로퍼티를 처음 사용할 때에 한 번 수행됩니다.
		/// 프로퍼티에 처음 접근할 때 인스턴스가 엔진에 올라가있지 않을 수 있기 때문에, 여기서 초기화를 진행합니다.
		/// </summary>
		void Init()
		{
			if (!_isInited)
			{
				_isInited = true;

				settingStorage = GetComponent<SettingStorage>();
				gamePlayStorage = GetComponent<GamePlayStorage>();
				apStorage = GetComponent<ApStorage>();
				friendStorage = GetComponent<FriendsStorage>();
				rankingStorage = GetComponent<RankingPeriodStorage>();
				userDataStorage = GetComponent<UserDataStorage>();
				textureStorage = GetComponent<TextureStorage>();
				localDataStorage = GetComponent<LocalDataStorage>();
				presentStorage = GetComponent<PresentStorage>();
				shopStorage = GetComponent<ShopStorage>();
				itemStorage = GetComponent<ItemStorage>();
				inventoryStorage = GetComponent<InventoryStorage>();
				gotchaStorage = GetComponent<GotchaStorage>();
				dailyRewardStorage = GetComponent<DailyRewardStorage>();
				guidebookStorage = GetComponent<GuidebookStorage>();
				partyStorage = GetComponent<PartyStorage>();
				questStorage = GetComponent<QuestStorage>();
				globalRankingStorage = GetComponent<GlobalRankingStorage>();
				testStorage = GetComponent<TestStorage>();
				noticeStorage = GetComponent<NoticeStorage>();
				alramStorage = GetComponent<AlramStorage>();
				packageStorage = GetComponent<PackageStorage>();
				otherSlotInfoStorage = GetComponent<OtherSlotInfoStorage>();
				smsInviteStorage = GetComponent<SMSInviteStorage>();

				// Initializes every StorageBase on this object, including any that have no field
				// above, in the order Unity returns the components. All fields are assigned
				// beforehand, so a storage can reach its siblings through the properties during
				// its own Init.
				StorageBase[] models = GetComponents<StorageBase>();
				foreach(StorageBase model in models)
				{
					model.Init();
				}
			}
		}

		/// <summary>
		/// Storeage(Model)는 게임 시작 시 해당 오브젝트에 Add Compnent 되어 있음.
		/// 게임 씬에서 ModelManager 생성대는거 아니고 이미 생성되어 있는 상태
		/// </summary>
		void Awake()
		{
			// Keeps the manager and its storages alive across scene loads, so the cached static
			// instance stays valid.
			DontDestroyOnLoad(this);
		}

		/// <summary>
		/// 프로퍼티 접근으로 아직 초기화되지 않았다면 여기서 초기화합니다.
		/// </summary>
		void Start()
		{
			// This is skipped when a property access has already run Init before Start.
			if (_isInited == false)
				Init();
		}

		#endregion
	}
}
