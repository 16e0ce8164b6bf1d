using UnityEngine;
using System;
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.Util;
using Telreto.FxR.Common;


namespace Telreto.FxR
{
	/// <summary>
	/// AP 관련 유틸리티를 처리하는 클래스.
	/// AP 모델은 하나만 생성합니다.
	/// 해당 클래스를 엔진의 게임오브젝트에 프리팹으로 추가하거나, 외부에서 동적 생성하여 관리합니다.
	/// </summary>
	public class ApStorage : StorageBase
	{
		/// <summary>
		/// 시간에 따라 충전될 수 있는 AP의 최대치.
		/// </summary>
		public int MaxAp;

		/// <summary>
		/// 현재 유저가 보유하고 있는 AP의 수.
		/// 오프라인 처리 등으로 이미 만료된 AP가 있다면 Update 시에 AP를 추가합니다.
		/// </summary>
		public SecureInt Ap = new SecureInt();
		
		/// <summary>
		/// Ap 1개의 생성주기 까지 남은 시간.(초단위)
		/// </summary>
		public double ApGetTimer = -1;
		
		/// <summary>
		/// Ap가 늘었을 때 엔진에 통지하기 이전에 갖고 있었던 ApGetTimer의 값.
		/// </summary>
		public double ApGetTimerWhenCallbacked = -1;
		
		/// <summary>
		/// AP의 생성주기.
		/// 해당 로직은 태그 DATA_ENV 를 통해 값대입 됨.
		/// </summary>
		public double ApRefreshPeriod = -1;
		
		////////////////////////////////////////////////////////////
		#region 이벤트 처리부

		/// <summary>
		/// AP가 늘어났을 때 이벤트 브로드캐스팅.
		/// </summary>
		public event System.Action ApChanged;

		#endregion

		////////////////////////////////////////////////////////////
		#region 변경 통지 처리부
		
		/// <summary>
		/// 변경 통지.
		/// </summary>
		protected virtual void OnApChanged()
		{
			// ApGetTimerWhenCallbacked is recorded after the listeners run. Update compares the
			// timer against this value to decide when to notify again.
			if (ApChanged != null)
				ApChanged();

			ApGetTimerWhenCallbacked = ApGetTimer;
		}

		#endregion

		////////////////////////////////////////////////////////////
		#region 초기화 처리

		/// <summary>
		/// 캐시에 Ap 정보 변경을 등록해둔다.
		/// 게임을 오프라인으로 한 번 구동할 때 이 모델을 생성할 때 이벤트가 생기면,
		/// 그 때 API Response를 메모리 캐시에 등록하여 모델에 값을 전달해줍니다.
		/// </summary>
		public override void Init()
		{
			base.Init();
			
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			// "AP" fills the snapshot once. "BuyAP" adds purchased AP on top of the saved data.
			cache.Register(OnSingleChanged, new string[] { "AP" });	// 최초 한 번 업데이트
			cache.Register(OnSessionChanged, new string[] { "BuyAP" });		// 추후 갱신

			// Matches the notify baseline to the timer, so the first Update does not report a
			// change straight away.
			ApGetTimerWhenCallbacked = ApGetTimer;

			// Loads the saved time, so the first Update after a restart counts the offline gap as
			// elapsed time.
			_lastUpdatedTime = FxRPlayerPrefs.GetDouble("LastApUpdateTime");
		}
		
		public void OnDestroy()
		{
			ApiManager manager = ApiManager.Instance;
			if (manager != null && manager.Cache != null)
			{
				// The instance checks are there because the API manager may already be gone during
				// teardown.
				manager.Cache.Unregister(OnSingleChanged);
				manager.Cache.Unregister(OnSessionChanged);
			}
		}
		#endregion

		/// <summary>
		/// AP 사용에 대한 오프라인 처리.
		/// </summary>
		public void UseAP()
		{
			// Spending from full AP starts a new refill cycle. Below full, the running timer stays
			// as it is.
			if (Ap.Value == MaxAp)
			{
				ApGetTimer = ApRefreshPeriod;
			}
			
			// Only the saved copy drops by one. The in-memory Ap is left for the caller to change.
			OfflineManager.Instance.SaveApInfo(Ap.Value - 1, ApGetTimer, _lastUpdatedTime);
		}

		/// <summary>
		/// AP 정보를 처음 받은 이후에만 로컬 계산을 진행하기 위한 플래그.
		/// </summary>
		private bool isFirstSessionChanged = false;
		
		/// <summary>
		/// 게임 실행 후 개인 보관중이던 시각.
		/// </summary>
		private double _lastUpdatedTime = -1;

		/// <summary>
		/// Does nothing until the first "AP" snapshot has arrived, or while the in-game scene is
		/// loaded.
		/// </summary>
		private void Update()
		{
			// In-Game 씬이 로드 된 후에는.. 로컬단에서 AP계산을 진행합니다
			if (SceneLoadManager.Instance.IsInGameLoaded == true
			    || isFirstSessionChanged == false)
				return;

			// Secure Int값 갱신. 변조 조건 체크 등.
			Ap.Update();

			double nowUnixTime = TimeUtil.UnixTimeNow();

			// 게임에 처음 접속했을 때 시간을 설정해둔다
			if (_lastUpdatedTime < 0)
				_lastUpdatedTime = nowUnixTime;
			
			// _lastUpdatedTime와 nowUnixTime 사이의 시간 차이를 구한다
			double durationTime = nowUnixTime - _lastUpdatedTime;

			// 마지막에 update된 시간값을 최근값으로 바꾼다
			_lastUpdatedTime = nowUnixTime;

			// 마지막 통지 이후 타이머가 1초 이상 달라졌다면 변경을 통지함
			if (Math.Abs(ApGetTimer - ApGetTimerWhenCallbacked) >= 1)
			{
				OnApChanged();
			}
			
			// ApGetTimer가 음수라면 타이머를 진행하지 않음.
			if (ApGetTimer < 0)
			{
				return;
			}

			ApGetTimer -= durationTime;

			bool isSaveApData = false;
			
			// 타이머가 지났다는 것 = Ap가 늘었다는 것. (이어지는 정보.)
			while (ApGetTimer < 0 && MaxAp > Ap.Value)
			{
				Ap.Value++;
				ApGetTimer += ApRefreshPeriod;
				isSaveApData = true;
			}

			// 정보가 달라졌으면?
			if (isSaveApData)
			{
				// The save happens only when AP rose, so ordinary frames do not write.
				OfflineManager.Instance.SaveApInfo(Ap.Value, ApGetTimer, _lastUpdatedTime);
			}
		}
		
		/// <summary>
		/// tag = DATA_ENV만 변경되는 케이스.
		/// </summary>
		private void OnSingleChanged(System.Collections.Hashtable previous, System.Collections.Hashtable changed)
		{
			// 웹 api의 상황을 또는 최근에 저장된 데이터를 읽어옴(이 In-Game 씬 로드 이전의 로컬에서 계산된 정보를..), 
			// Offline Mode의 경우 메모리 캐시상의 정보가 배포 API 전문으로 세팅되고, 
			// Online Mode의 경우 엔진 켤 때 한 번 내려 받은 정보가 메모리 캐시에 셋팅 되어 있음.
			System.Collections.Hashtable offlineData = OfflineManager.Instance.OfflineData;

			// 로컬 update 시작
			this.isFirstSessionChanged = true;
			
			// 스냅샷 정보를 로컬에 저장된 정보로 갱신합니다
			Ap.Value	 = (offlineData["AP"] as SecureInt).Value;

			// 마지막으로 AP 충전 받은 시간을 스냅샷 정보로 갱신합니다
			ApGetTimer	 = (double)offlineData["ApGetTime"];

			// AP 정보 갱신 통지
			OnApChanged();
		}

		/// <summary>
		/// tag = TEAM_ADV만 변경되는 케이스. AP 구매 케이스이다. 기존 데이터에 더해줌.
		/// </summary>
		private void OnSessionChanged(System.Collections.Hashtable previous, System.Collections.Hashtable changed)
		{
			// The cache holds BuyAP as a double. Casting straight to int would throw.
			int buyAp = (int)((double)ApiManager.Instance.Cache["BuyAP"]);
			
			// 웹 api의 상황을 또는 최근에 저장된 데이터를 읽어옴(이 In-Game 씬 로드 이전의 로컬에서 계산된 정보를..), offline 모드의경우 메모리 캐시상의 정보가 배포 api 전문으로 세팅됨
			System.Collections.Hashtable offlineData = OfflineManager.Instance.OfflineData;

			// AP만 구매하였으므로 나머지 정보는 기존 로컬데이터를 사용한다
			// 바뀐 정보를 포함하여 저장한다.
			OfflineManager.Instance.SaveApInfo(
				(offlineData["AP"] as SecureInt).Value + buyAp, 
				(double)offlineData["ApGetTime"]
				, _lastUpdatedTime);

			// 게임에 시작할 때는 구매 이력이 없으므로 DATA_ENV의 정보만 갱신함;
			Ap.Value = (offlineData["AP"] as SecureInt).Value;

			// AP 정보 갱신 통지
			OnApChanged();
		}
	}
}
