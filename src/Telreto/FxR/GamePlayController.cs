/*
 * Drives the server calls around a single run: starting a game, ending it, and feeding the result
 * into tutorial, play-count, quest and ranking state. CallGameStartApi first resends any cached
 * unfinished game-end request, then requests the start, applies returned boosters, shows the wing
 * popup and loads the in-game scene. CallGameEndApi computes the ruby total, caches the request,
 * sends it, and on success updates records and quest progress. Both public calls share the
 * isWorking flag, which only the delegates built by WrapCallbackAction clear.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telreto.FxR.Api;
using Telreto.FxR.Cache;
using Telreto.FxR.GUI;
using Telreto.FxR.Util;

namespace Telreto.FxR {


    /// <summary>
    /// 게임오버 서버 통신 관련 처리를 하는 부분
    /// </summary>
    public class GamePlayController : MonoBehaviour {
		protected static string lookupName = "GamePlayController";

		private static GamePlayController instance;
		public static GamePlayController Instance {
			get {
				if (GamePlayController.instance == null) {
					GameObject GameManagerInstanceObj = GameObject.Find(GamePlayController.lookupName);
					if (GameManagerInstanceObj == null) {
						return null;
					} else {
						GamePlayController.instance = GameManagerInstanceObj.GetComponent<GamePlayController>();
						return GamePlayController.instance;
					}
				} else {
					return GamePlayController.instance;
				}
			}
		}
		void Awake() {
			// Renaming the object here is what lets the Instance lookup by name find this
			// component.
			name = GamePlayController.lookupName;
		}

		// Use this for initialization
		void Start () {
			Init();
		}

		void OnDestroy() {
			// Clearing the static reference makes Instance search again instead of returning a
			// destroyed component.
			instance = null;
		}


		[SerializeField]
		private string mainPath;
		[SerializeField]
		private string androidStarCallPath;
		[SerializeField]
		private string iphoneStarCallPath;

		private bool isInited = false;
		private void Init() {
			if(isInited) return;
			isInited = true;
		}


		/// <summary>
		/// Shared busy flag for start and end requests: while true, both public Call methods return
		/// without doing anything, and only the delegates from WrapCallbackAction set it back to
		/// false.
		/// </summary>
		private bool isWorking = false;

		/// <summary>
		/// 게임 시작 요청하기
		/// 
		/// Request
		/// Int32 FriendId : 동료의 ID
		/// Int32 FriendType : 동료 종류. 현재는 0만 정상 동작.
		/// 
		/// Response
		/// string GameID : 플레이 게임 ID. 다음 게임 종료 시 계산 쿼리에서 동일 게임 레코드를 가리키는 키 역할
		/// </summary>
		/// <param name="friendId">Friend identifier.</param>
		/// <param name="friendType">Friend type.</param>
		/// <param name="succeedAction">Succeed action.</param>
		/// <param name="failedAction">Failed action.</param>
		public void CallGameStartApi(string friendId, int friendType, Action succeedAction, Action failedAction) {
			if(this.isWorking) return;
			this.isWorking = true;
	
			if(ModelManager.Instance.PartyStorage != null) {
				// The party list is refreshed from the current hero slots before the request, so
				// CallQuestProgress later reads the party that started this run.
				ModelManager.Instance.PartyStorage.PartyList = HeroController.GetSlotsToUse();
			}
			string Mode_partyname = ModelManager.Instance.PartyStorage != null ? ModelManager.Instance.PartyStorage.ActivatedPartyName : null;
			long Mode_hellmodestate = Convert.ToInt64(ModelManager.Instance.SettingStorage.hellModeActive);

			// FriendUID takes the second underscore-separated part of friendId, e.g. "f_42" gives
			// 42; an id without an underscore or with a non-numeric part throws before any request
			// is sent.
			Hashtable req = new Hashtable {
					{ "FriendType", friendType },
					{ "FriendUID", Convert.ToInt32(friendId.Split('_')[1])},
					{ "UID", ModelManager.Instance.UserDataStorage.UID },
			};

			Hashtable game_end_cache = null; 

			// A cached game-end request, left when an earlier CallGameEndApi did not succeed, is
			// read back here.
			CacheController cache = new CacheController();
			if (cache != null && cache.InstanceofGameEndCache != null)
			{
				game_end_cache = cache.InstanceofGameEndCache.GetCache();
			}

			if (game_end_cache != null)
			{
				// With a GameID present, the stored end request is resent first and the start
				// request is chained only after it succeeds; on failure the start is abandoned and
				// failedAction runs.
				if (game_end_cache.ContainsKey("GameID"))
				{
					PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameEnding");
					ApiManager.Instance.CallApi("ReqEndRaceProcessor", game_end_cache, delegate (Hashtable datas) {
						// The wrapper clears isWorking and closes popups before the starting
						// overlay is shown and the private overload sends the start request.
						WrapCallbackAction(delegate ()
						{
							GUIController.Instance.CloseEntityAllOverlayPanels();
							if (cache != null)
							{
								// Removing the cache after a successful resend keeps the next
								// start from sending it again.
								GameEndCache.RemoveCache();
							}
							PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameStarting");
							CallGameStartApi(req, succeedAction, failedAction);
						}, null)();
						return;
					}, delegate (int code, string message, Hashtable param) {
						GUIController.Instance.CloseEntityAllOverlayPanels();
						WrapCallbackAction(failedAction)();
						ErrorHandleUtil.ApiErrorHandler(code, message, param);
						return;
					});
				}
			}
			else
			{
				PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameStarting");
				this.CallGameStartApi( req, succeedAction, failedAction );
			}
			// The tutorial phase advances as soon as the request is issued, without waiting for
			// any response.
			if(TutorialManager.Instance.Phase == TutorialManager.TutorialPhase.READY) {
				TutorialManager.Instance.NextPhase();
			}
		}

        private void ReqStartRaceProcSuccess(Action succeedAction) {
            // StartCoroutine runs the effect up to its first wait immediately, so the popup and
            // sound come first; the boosters below are applied before the 1.2 second wait ends and
            // before the scene loads.
            StartCoroutine(ShowReduceWingEffect(succeedAction));

			ArrayList booster = OfflineManager.Instance.GetGameStartBooster();
            if(booster != null) {
                foreach(Hashtable ht in booster) {
                    // Each entry holds a Key string and a bool Value; keys other than shield,
                    // rubyplus and magnet are ignored, and a non-bool Value throws on the cast.
                    switch((ht["Key"] as string)) {
                        case "shield": {
							ModelManager.Instance.ItemStorage.ShieldApply = (bool) ht["Value"];
                            break;
                        }
                        case "rubyplus": {
							ModelManager.Instance.ItemStorage.RubyplusApply = (bool) ht["Value"];
                            break;
                        }
                        case "magnet": {
							ModelManager.Instance.ItemStorage.MagnetApply = (bool) ht["Value"];
                            break;
                        }
                    }
                }
            }
        }

        private void CallGameStartApi(Hashtable req, Action succeedAction, Action failedAction) {
            // All three booster flags are reset before each start, so only boosters reported after
            // this start are applied.
            ModelManager.Instance.ItemStorage.ShieldApply = false;
            ModelManager.Instance.ItemStorage.RubyplusApply = false;
            ModelManager.Instance.ItemStorage.MagnetApply = false;
            ApiManager.Instance.CallApi("ReqStartRaceProcessor", req,
                delegate (Hashtable response)
                {
                    this.ReqStartRaceProcSuccess(succeedAction);
                }, delegate (int code, string message, Hashtable param) {
                    WrapCallbackAction(failedAction)();
                    ErrorHandleUtil.ApiErrorHandler(code, message, param);
                });
        }

        private IEnumerator ShowReduceWingEffect(Action succeedAction) {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

                // The wing popup is skipped during any tutorial phase.
                if (
                          TutorialManager.Instance.Phase
                               == TutorialManager.TutorialPhase.NOTUTORIAL
                     )
                {
                    GUIController.Instance.OpenEntityPopup(
                               "Popup/ReadyPopup/WingReducePanel",
                              new PopupEntityMetaData()
                             { isOverlayPanel = true }
                          );
                }


            SoundController.Instance.PlayEffect(SoundType.USE_COIN);

            yield return new WaitForSeconds(1.2f);

            // PlayTimes counts started games: it is created at 1, or otherwise incremented, e.g. 4
            // becomes 5.
            if (FxRPlayerPrefs.HasKey("PlayTimes"))
            {
                int playtime =
                     FxRPlayerPrefs.GetInt("PlayTimes");

                FxRPlayerPrefs.SetInt(
                        "PlayTimes",
                        playtime + 1,
                        false
                     );
            }
            else
            {
                FxRPlayerPrefs.SetInt(
                           "PlayTimes",
                           1,
                           false
                        );
            }

            // The caller's action runs, and isWorking clears, before gameplay state is prepared
            // and the in-game scene is loaded.
            WrapCallbackAction(succeedAction)();

            ModelManager.Instance.GamePlayStorage.PrepareForGameplay();
            SceneLoadManager.Instance.LoadInGame();
        }

		/// <summary>
		/// 게임 최후 처리 시 서버 통신을 하는 부분.
		/// 
		/// Request
		/// Int32 GameID : 최초 게임 시작 시 응답 받은 게임 ID 값
		/// Int32 Score : 게임 최종 점수
		/// Int32 KillCount : 게임 내 킬 수
		/// Int32 Distance : 달린 거리
		/// Int32 Combo : 최대 콤보
		/// string UID : 유저 ID
		/// </summary>

		/// <param name="gameid">Game identifier.</param>
		/// <param name="kills">Kills.</param>
		/// <param name="score">Score.</param>
		/// <param name="distance">Distance.</param>
		/// <param name="combo">Combo.</param>
		/// <param name="gotMoney">Got money.</param>
		/// <param name="berserk">Berserk.</param>
		/// <param name="revival">Revival.</param>
		/// <param name="moneyUse">Money use.</param>
		/// <param name="totalPlaytime">Total playtime.</param>
		/// <param name="stage">Stage.</param>
		/// <param name="friendId">Friend identifier.</param>
		/// <param name="succeedAction">Succeed action.</param>
		/// <param name="failedAction">Failed action.</param>
		public void CallGameEndApi(
			long gameid,
			long kills,
			long score,
			long distance,
			long combo,
			long gotMoney,
			long berserk,
			long revival,
			long moneyUse,
			float totalPlaytime,
			int stage,
			string friendId,
			Action succeedAction,
			Action failedAction
		) {
			// 여러번 요청 방지
			if(isWorking) return;
			isWorking = true;


			long mode_hellmodestate = Convert.ToInt64(ModelManager.Instance.SettingStorage.hellModeActive);

			// Ruby total: the rubyplus item adds half using integer division, then the upgrade
			// rate from level plus achievement is applied to that sum and truncated. Example: 101
			// collected with rubyplus gives 101 + 50 = 151; a rate of 0.2 adds (long)30.2 = 30,
			// for 181.
			long got_money = gotMoney;
			if(ModelManager.Instance.GamePlayStorage.RubyplusItemApply) {
				got_money += got_money / 2;
			}

			float inc_rate = (float) ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByLevel("Ruby", ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelRuby);
			inc_rate += ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByAchievement("Ruby");
	
			long ruby_incval = ((long) (got_money * inc_rate));
			got_money += ruby_incval;

			Hashtable req = new Hashtable {
					{ "GameID", Convert.ToInt64(gameid) }, // 플레이 ID
					{ "Distance", Convert.ToInt64(distance) }, // 플레이한 거리
					{ "Combo", Convert.ToInt64(combo) }, // 콤보
					{ "GameMode", Convert.ToInt64(mode_hellmodestate) }, // 게임 모드
					{ "KillCount", Convert.ToInt64(kills) }, // 죽인 적 수
					{ "Score", Convert.ToInt64(score) }, // 스코어
					{ "UID", ModelManager.Instance.UserDataStorage.UID }, // 사용자 ID
			};

			// 온라인일 경우, 클라이언트 세이브 정보를 서버쪽에 전송합니다.
			if(!OfflineManager.Instance.IsOfflineMode) {
				// Both branches send the net change, total ruby minus moneyUse, each cast to int
				// first; e.g. 181 earned and 30 spent gives 151.
				req.Add("ClientSaveData", OfflineManager.Instance.GetClientSaveList((int) got_money - (int) moneyUse));
			}
			// 오프라인일 경우, 루비와 아이템 사용 정보를 전송합니다.
			else {
                req.Add("Ruby", OfflineManager.Instance.InsertRuby((int) got_money-((int) moneyUse)));
				req.Add("berserk", berserk); // 사용된 광폭화 아이템 수
				req.Add("revival", revival); // 사용된 부활 아이템 수
			}

			PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameEnding");
			//캐시저장
			CacheController cache = new CacheController(typeof(GameEndCache), req);

			long total_score = 0;

			ApiManager.Instance.CallApi("ReqEndRaceProcessor", req, delegate (Hashtable datas) {
				GUIController.Instance.CloseEntityAllOverlayPanels();

				CheckTutorialAward();
				if(ModelManager.Instance.SettingStorage.hellModeActive) {
					ModelManager.Instance.SettingStorage.UserRecord.HellPlayCount++;
				} else {
					ModelManager.Instance.SettingStorage.UserRecord.NormalPlayCount++;
				}
				// Best stage is kept as a running maximum and only for normal mode; hell runs
				// never change it.
				if(!ModelManager.Instance.SettingStorage.hellModeActive) {
					ModelManager.Instance.SettingStorage.UserRecord.BestStage = System.Math.Max(stage, ModelManager.Instance.SettingStorage.UserRecord.BestStage);
				}

				// The server's RaceTotalScore, not the score argument, goes to the event and quest
				// calls; it is parsed from its string form, so a missing ScoreInfo or key throws
				// inside the callback.
				Hashtable score_info = datas["ScoreInfo"] as Hashtable;

				// The event and quest calls get gotMoney as passed in, before the rubyplus and
				// upgrade bonuses.
				CallGameEndEvent(
					kills,
					distance,
					gotMoney,
					total_score = long.Parse(score_info["RaceTotalScore"].ToString()),
					totalPlaytime,
					stage,
					moneyUse
				);

				CallQuestProgress(
					long.Parse(score_info["RaceTotalScore"].ToString()),
					distance,
					combo,
					moneyUse,
					berserk,
					revival,
					gotMoney,
					friendId
				);

				// Passing the cache makes the wrapper remove the stored end request once the run
				// has been recorded.
				WrapCallbackAction(succeedAction, cache)();
			}, delegate (int code, string message, Hashtable param) {
				GUIController.Instance.CloseEntityAllOverlayPanels();
				WrapCallbackAction(failedAction)();
				ErrorHandleUtil.ApiErrorHandler(code, message, param);
			});

			// These lines run right after the request is issued, without waiting for its response,
			// so they also happen when it fails.
			ModelManager.Instance.ShopStorage.SaleShopOpenAble = true;
			FxRPlayerPrefs.SetInt("PackageShopOpenCheckCount", FxRPlayerPrefs.GetInt("PackageShopOpenCheckCount") + 1);

			// Rankings are uploaded only when the save result ranks below inValidMd5Hash in the
			// enum order.
			if(OfflineManager.Instance.SaveResult < OfflineManager.SaveResultCode.inValidMd5Hash) {		//로깅 신뢰성에 문제 없는 경우만 업로드
				Hashtable _apireq = CHAPacketInfo.SendPacketInfo();
				_apireq.Add("UID", ModelManager.Instance.UserDataStorage.UID);
				// The ranking upload sends the stored user score, not this run's score.
				_apireq.Add("Score", ModelManager.Instance.UserDataStorage.Score);
				ApiManager.Instance.CallApi("ReqSetRankingProcessor", _apireq);
			}
		}

		/// <summary>
		/// 퀘스트 진행.
		/// </summary>
		/// <param name="score">플레이 점수</param>
		/// <param name="distance">진행 거리</param>
		/// <param name="combo">콤보</param>
		/// <param name="used_ruby">사용한 루비</param>
		/// <param name="berserk">광폭화 사용 횟수</param>
		/// <param name="revival">부활 사용 횟수</param>
		/// <param name="gotMoney">획득 골드</param>
		/// <param name="friend_id">친구 ID</param>
		private void CallQuestProgress(
				long score,
				long distance,
				long combo,
				long used_ruby,
				long berserk,
				long revival,
				long gotMoney,
				string friend_id
		) {
			// Progress is recorded only when the daily reward, friends and setting storages exist,
			// the chosen friend is known with an actor in its slot, and a party storage exists;
			// otherwise the method does nothing.
			if(ModelManager.Instance.DailyRewardStorage != null && ModelManager.Instance.FriendsStorage != null && ModelManager.Instance.SettingStorage != null) {
				FriendsStorage friends = ModelManager.Instance.FriendsStorage;

				if(friends.FriendIds.Contains(friend_id)
						&& friends[friend_id].Slot != null
						&& friends[friend_id].Slot.ActorModel != null
						&& ModelManager.Instance.PartyStorage != null
				) {
					ScoreModel scoreModel = ModelManager.Instance.GamePlayStorage.ScoreModel;

					Dictionary<QuestObjectiveType, string> variableObjectives = new Dictionary<QuestObjectiveType, string> ();
					// score is the server total from the end response, while score_accum and most
					// counters come from the local score model.
					variableObjectives.Add(QuestObjectiveType.money, gotMoney.ToString());
					variableObjectives.Add(QuestObjectiveType.score, score.ToString());
					variableObjectives.Add(QuestObjectiveType.score_accum, scoreModel.Score.ToString());
					variableObjectives.Add(QuestObjectiveType.kills, scoreModel.Kills.ToString());
					variableObjectives.Add(QuestObjectiveType.combo, combo.ToString());
					variableObjectives.Add(QuestObjectiveType.distance, distance.ToString());
					variableObjectives.Add(QuestObjectiveType.used_berserk, berserk.ToString());
					variableObjectives.Add(QuestObjectiveType.used_revival, revival.ToString());
					variableObjectives.Add(QuestObjectiveType.stage, scoreModel.Stage.ToString());
					variableObjectives.Add(QuestObjectiveType.jumped, scoreModel.Jumped.ToString());
					variableObjectives.Add(QuestObjectiveType.double_jumped, scoreModel.DoubleJumped.ToString());
					variableObjectives.Add(QuestObjectiveType.destroyed_air, scoreModel.DestroyedAir.ToString());
					variableObjectives.Add(QuestObjectiveType.destroyed_bat, scoreModel.DestroyedBat.ToString());
					variableObjectives.Add(QuestObjectiveType.destroyed_box, scoreModel.DestroyedBox.ToString());
					variableObjectives.Add(QuestObjectiveType.destroyed_barrier, scoreModel.DestroyedBarrier.ToString());
					variableObjectives.Add(QuestObjectiveType.destroyed_champion, scoreModel.DestroyedChampion.ToString());
					variableObjectives.Add(QuestObjectiveType.destroyed_minion, scoreModel.DestroyedMinion.ToString());
					variableObjectives.Add(QuestObjectiveType.destroyed_multileg, scoreModel.DestroyedMultileg.ToString());
					variableObjectives.Add(QuestObjectiveType.destroyed_slime, scoreModel.DestroyedSlime.ToString());
					variableObjectives.Add(QuestObjectiveType.get_berserk, scoreModel.GotBerserk.ToString());
					variableObjectives.Add(QuestObjectiveType.get_revival, scoreModel.GotRevival.ToString());
					variableObjectives.Add(QuestObjectiveType.get_attackpowerUP, scoreModel.GotAttackPowerUp.ToString());
					variableObjectives.Add(QuestObjectiveType.get_attackspeedUP, scoreModel.GotAttackSpeedUp.ToString());
					variableObjectives.Add(QuestObjectiveType.get_magnet, scoreModel.GotMagnet.ToString());
					variableObjectives.Add(QuestObjectiveType.get_lightning, scoreModel.GotLighting.ToString());
					// Exactly one of hell_play or normal_play is set to "1"; hell_score carries
					// the score only in hell mode, and party_activated becomes the text True or
					// False.
					variableObjectives.Add((ModelManager.Instance.SettingStorage.hellModeActive ? QuestObjectiveType.hell_play : QuestObjectiveType.normal_play), "1");
					variableObjectives.Add(QuestObjectiveType.hell_score, (ModelManager.Instance.SettingStorage.hellModeActive ? score.ToString() : "0"));
					variableObjectives.Add(QuestObjectiveType.party_activated, (ModelManager.Instance.PartyStorage.ActivatedPartyName != null).ToString());

					// instantRequest is the same dictionary, not a copy, so the ranged overrides
					// below replace the values built above.
					Dictionary<QuestObjectiveType, string> instantRequest = variableObjectives;

					var rangeQuestScriptableList = ModelManager.Instance.QuestStorage.QuestDictionary;

					// 스테이지 범위가 설정된 퀘스트들을 체크.
					if(rangeQuestScriptableList != null) {
						// Every stage-dependent quest with a range for the current stage
						// overwrites the same eleven counters, so when several match, the last one
						// visited decides what is stored.
						foreach(KeyValuePair<string, QuestContainer> cursor in ModelManager.Instance.QuestStorage.QuestDictionary) {
							if(cursor.Value.IsContainStageDependObject()) {
								int now_stage = scoreModel.Stage;
								long range_min = 0;
								// Both start values are discarded, since GetStageRange must assign
								// its out parameters.
								long range_max = now_stage;
								if(cursor.Value.GetStageRange(now_stage, out range_min, out range_max)) {
									instantRequest[QuestObjectiveType.double_jumped] = scoreModel.GetRangedValue(QuestObjectiveType.double_jumped, range_min, range_max).ToString();
									instantRequest[QuestObjectiveType.jumped] = scoreModel.GetRangedValue(QuestObjectiveType.jumped, range_min, range_max).ToString();
									instantRequest[QuestObjectiveType.distance] = scoreModel.GetRangedValue(QuestObjectiveType.distance, range_min, range_max).ToString();
									instantRequest[QuestObjectiveType.destroyed_air] = scoreModel.GetRangedValue(QuestObjectiveType.destroyed_air, range_min, range_max).ToString();
									instantRequest[QuestObjectiveType.destroyed_bat] = scoreModel.GetRangedValue(QuestObjectiveType.destroyed_bat, range_min, range_max).ToString();
									instantRequest[QuestObjectiveType.destroyed_barrier] = scoreModel.GetRangedValue(QuestObjectiveType.destroyed_barrier, range_min, range_max).ToString();
									instantRequest[QuestObjectiveType.destroyed_box] = scoreModel.GetRangedValue(QuestObjectiveType.destroyed_box, range_min, range_max).ToString();
									instantRequest[QuestObjectiveType.destroyed_minion] = scoreModel.GetRangedValue(QuestObjectiveType.destroyed_minion, range_min, range_max).ToString();
									instantRequest[QuestObjectiveType.destroyed_slime] = scoreModel.GetRangedValue(QuestObjectiveType.destroyed_slime, range_min, range_max).ToString();
									instantRequest[QuestObjectiveType.destroyed_multileg] = scoreModel.GetRangedValue(QuestObjectiveType.destroyed_multileg, range_min, range_max).ToString();
									instantRequest[QuestObjectiveType.destroyed_champion] = scoreModel.GetRangedValue(QuestObjectiveType.destroyed_champion, range_min, range_max).ToString();
								}
							}
						}

						// All objectives are stored in one call, and only when the quest
						// dictionary is non-null.
						ModelManager.Instance.QuestStorage.StoreQuestObject(instantRequest);


						// 조건을 만족하는 Party인 경우 퀘스트 진행도를 변경하도록 합니다.
						if(ModelManager.Instance.PartyStorage.PartyList.Count >= 3) {
							List<SlotModel> PartyList = ModelManager.Instance.PartyStorage.PartyList;
							Dictionary<string, int> checkHeroRank = new Dictionary<string, int>();
							Dictionary<string, int> checkWeaponRank = new Dictionary<string, int>();
							Dictionary<WeaponType, int> checkWeaponType = new Dictionary<WeaponType, int>();

							for(int i = 0; i < PartyList.Count; i++) {
								if (!checkHeroRank.ContainsKey(PartyList[i].ActorModel.Rank)) {
									checkHeroRank.Add(PartyList[i].ActorModel.Rank, 1);
								} else {
									checkHeroRank[PartyList[i].ActorModel.Rank]++;
								}
								if (!checkWeaponRank.ContainsKey(PartyList[i].WeaponModel.Rank)) {
									checkWeaponRank.Add(PartyList[i].WeaponModel.Rank, 1);
								} else {
									checkWeaponRank[PartyList[i].WeaponModel.Rank]++;
								}
								if (!checkWeaponType.ContainsKey(PartyList[i].WeaponModel.type)) {
									checkWeaponType.Add(PartyList[i].WeaponModel.type, 1);
								} else {
									checkWeaponType[PartyList[i].WeaponModel.type]++;
								}
							}

							foreach (var item in checkHeroRank) {
								if (item.Value >= 3) {
									// The key is built from the lowercased rank, e.g. a rank "X"
									// gives "character_rank_x"; a name with no matching enum value
									// parses to Unknown.
									string questKey = "character_rank_" + item.Key.ToLower();
									QuestObjectiveType questObjectiveType = EnumParser.Parse<QuestObjectiveType>(questKey, QuestObjectiveType.Unknown);

									ModelManager.Instance.QuestStorage.StoreQuestObject(questObjectiveType, "1");
								}
							}
							foreach (var item in checkWeaponRank) {
								if (item.Value >= 3) {
									string questKey = "weapon_rank_" + item.Key.ToLower();
									QuestObjectiveType questObjectiveType = EnumParser.Parse<QuestObjectiveType>(questKey, QuestObjectiveType.Unknown);

									ModelManager.Instance.QuestStorage.StoreQuestObject(questObjectiveType, "1");
								}
							}
							foreach (var item in checkWeaponType) {
								if (item.Value >= 3) {
									// Weapon type keys use the lowercased enum name followed by
									// "_equip".
									string questKey = item.Key.ToString().ToLower() + "_equip";
									QuestObjectiveType questObjectiveType = EnumParser.Parse<QuestObjectiveType>(questKey, QuestObjectiveType.Unknown);

									ModelManager.Instance.QuestStorage.StoreQuestObject(questObjectiveType, "1");
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes each objective key and value to the Unity log, one line per entry.
		/// </summary>
		private void ShowInstantRequest(Dictionary<QuestObjectiveType, string> instantRequest) {
			foreach(var item in instantRequest) {
				Debug.Log(item.Key + " " + item.Value);
			}
		}

		/// <summary>
		/// 게임 종료 이벤트 카운팅.
		/// </summary>
		/// <param name="kills">Kills.</param>
		/// <param name="distance">Distance.</param>
		/// <param name="gotMoney">Got money.</param>
		/// <param name="score">Score.</param>
		/// <param name="totalPlaytime">Total playtime.</param>
		/// <param name="stage">Stage.</param>
		/// <param name="used_money">Used money.</param>
		private void CallGameEndEvent(
			long kills,
			long distance,
			long gotMoney,
			long score,
			float totalPlaytime,
			int stage,
			long used_money
		) {
			WeaponModel slot_weapon = null;
			if(ModelManager.Instance.InventoryStorage.GetSlotWithIndex(0).WeaponModel != null) {
				slot_weapon = ModelManager.Instance.InventoryStorage.GetSlotWithIndex(0).WeaponModel;
			}
		}

        private void CheckTutorialAward() {
            // Finishing a run in the IN_GAME phase advances the tutorial; in the HELLMODE phase it
            // advances and then skips the rest, but only if the run was in hell mode.
            if(TutorialManager.Instance.Phase == TutorialManager.TutorialPhase.IN_GAME) {
                TutorialManager.Instance.NextPhase();
            } else {
                if(TutorialManager.Instance.Phase == TutorialManager.TutorialPhase.HELLMODE && ModelManager.Instance.SettingStorage.hellModeActive) {
                    TutorialManager.Instance.NextPhase();
						TutorialManager.Instance.SkipTutorial();
                }
            }
        }

		/// <summary>
		/// 콜백 액션을 준비합니다.
		/// 내부적으로는 isWorking 플레그를 false로 바꿔줍니다 
		/// </summary>
		/// <returns>The callback action.</returns>
		/// <param name="action">Action.</param>
		protected Action WrapCallbackAction(Action action) {
			return WrapCallbackAction(action, null);
		}
		/// <summary>
		/// The returned delegate does nothing until invoked. When invoked, it removes the game-end
		/// cache only if a cache was given, closes popups except tooltips, and runs action if it is
		/// non-null.
		/// </summary>
		protected Action WrapCallbackAction(Action action, CacheController cache) {
			return delegate() {
				isWorking = false;
				if(cache != null) {
					GameEndCache.RemoveCache();
				}

				GUIController.Instance.CloseEntityPopupExceptTooltip();

				if(action != null) {
					action();
				}
			};
		}

	}
}
