/*
 * Keeps the player's ranking list and the top ranking list in memory, filled from the API cache
 * when online and from a saved JSON file otherwise. Init registers OnSessionChanged for the two
 * ranking keys. When both keys are in the cache, that handler refills both lists, stores the
 * player's nickname, writes the lists to Rankinginfo.json, may set the promotion popup flag and
 * raises RankingChanged. OnSaveSessionChanged refills the same lists from that file, and OnDestroy
 * unregisters the handler.
 */
using System;
using UnityEngine;
using System.Collections;

using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FileSystem;


namespace Telreto.FxR {
	public class GlobalRankingStorage : StorageBase {

		/// <summary>
		/// Both lists are cleared and refilled in place rather than replaced, so code holding these
		/// references sees the new contents.
		/// </summary>
		public ArrayList MyRanking = new ArrayList();
		public ArrayList TopRanking = new ArrayList();


		/// <summary>
		/// Raised only after both lists have been refilled and saved.
		/// </summary>
		public event Action RankingChanged;

		// init
		// -----------------------------------------------------
		public override void Init() {
			base.Init();

			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			// The handler can fire when either key changes, which is why it checks for both keys
			// before doing anything.
			cache.Register(OnSessionChanged, "MyRankingList", "TotalRankingList");
               
		}

		// dispose
		// -----------------------------------------------------
		public void OnDestroy() {

			// ApiManager may already be gone during teardown; in that case unregistering is
			// skipped.
			if (ApiManager.Instance != null) {
				MemoryKeyValueCache cache = ApiManager.Instance.Cache;
				cache.Unregister(OnSessionChanged);
			}
		}

		// Update
		// -----------------------------------------------------
		private void Update() {
		}
		//--------------------------------------------------
		//rank data json 파일에 저장
		//--------------------------------------------------
		void saveRanking (Hashtable dat)
		{
			OfflineManager.Instance.SaveOfflieData("Rankinginfo.json", dat);
		}
		//--------------------------------------------------
		//내부 저장 파일로부터 rank데이터 로드
		//--------------------------------------------------
		Hashtable loadRanking()
		{
			if (!FileManager.Instance.FileCheck(FileManager.Folder_Type.Data, "Rankinginfo.json"))
			{
				// A missing file gives null, and OnSaveSessionChanged then leaves both lists as
				// they were.
				return null;
			}
			string json;
			OfflineManager.Instance.LoadOfflineData("Rankinginfo.json", out json);
			
			return MiniJSON.jsonDecode(json) as Hashtable;
			
		}
		// 신규 데이터 수신시 호출 
		// -----------------------------------------------------
		private void OnSessionChanged(Hashtable previous, Hashtable changed) {

			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			// If only one list has arrived, nothing is touched, so the two lists are always
			// replaced together.
			if (cache.ContainsKey("MyRankingList") && cache.ContainsKey("TotalRankingList")) {
				
				//////////////////////////////////
				// Ranking Data 업데이트 
				/////////////////////////////////
				//로컬 저장용
				MyRanking.Clear();
				ArrayList my = cache["MyRankingList"] as ArrayList;
				foreach (Hashtable myUserInfo in my) {
					MyRanking.Add(myUserInfo);
					
					// The cast expects every entry to carry a boolean IsMine. The player's own row
					// updates the nickname both in memory and in offline storage.
					if ((bool)myUserInfo["IsMine"]){
						string nick = myUserInfo["NickName"].ToString();
						ModelManager.Instance.UserDataStorage.Nickname = nick;	
						OfflineManager.Instance.SaveNickName(nick);
					}
				}

				TopRanking.Clear();
				ArrayList top = cache["TotalRankingList"] as ArrayList;
				foreach (Hashtable info in top) {
					TopRanking.Add(info);
				}
				
				//로컬 저장
				Hashtable tempMyTotal = new Hashtable();
				// Saved under the same two keys that OnSaveSessionChanged checks for after
				// loading.
				tempMyTotal.Add("MyRankingList", cache["MyRankingList"]);
				tempMyTotal.Add("TotalRankingList", cache["TotalRankingList"]);
				saveRanking(tempMyTotal);

				//top1등이면 promotion popup띄우기
				if (cache.ContainsKey("IsAchieveScore") && Convert.ToBoolean(cache["IsAchieveScore"]))
				{
					// The flag is only ever set here, never cleared.
					OfflineManager.Instance.IsShowPromotionPopup = true;
				}
       
				//필요시 사용한다.
				if(RankingChanged != null) {
					RankingChanged();
				}
			}
		}//OnSessionChanged
		//네트워크가 불가할때 OnSaveSessionChangedd에서 점수 저장시 
		public void OnSaveSessionChanged ()
		{
			// Unlike OnSessionChanged, this path updates neither the nickname nor listeners
			// through RankingChanged.
			Hashtable rankdata = loadRanking ();
			if (rankdata!=null)
			{
				if (rankdata.ContainsKey("MyRankingList") && rankdata.ContainsKey("TotalRankingList")) {
					
					//////////////////////////////////
					// Ranking Data 업데이트 
					/////////////////////////////////
					MyRanking.Clear();
					ArrayList saveMy = rankdata["MyRankingList"] as ArrayList;
					foreach (Hashtable myUserInfo in saveMy) {
						MyRanking.Add(myUserInfo);
					}
					
					TopRanking.Clear();
					ArrayList saveTop = rankdata["TotalRankingList"] as ArrayList;
					foreach (Hashtable info in saveTop) {
						TopRanking.Add(info);
					}
				

				}
			}
		}
	}
}
