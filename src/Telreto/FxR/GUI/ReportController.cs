/*
 * Sends the end-of-game score to the server by passing the current score model's values to
 * GamePlayController.CallGameEndApi. If there is no score model, it calls the completion action
 * one frame later instead. The Instance property finds the component by GameObject name on first
 * use and caches it.
 */
using System;
using UnityEngine;
using System.Collections;

namespace Telreto.FxR.GUI {
    public class ReportController : MonoBehaviour {
		protected static string lookupName = "ReportController";

		private static ReportController instance;
		public static ReportController Instance {
			get {
				// Nothing is cached while the object is missing, so later calls search again.
				if (ReportController.instance == null) {
					GameObject GameManagerInstanceObj = GameObject.Find(ReportController.lookupName);
					if (GameManagerInstanceObj == null) {
						return null;
					} else {
						ReportController.instance = GameManagerInstanceObj.GetComponent<ReportController>();
						return ReportController.instance;
					}
				} else {
					return ReportController.instance;
				}
			}
		}
		/// <summary>
		/// 점수 정보를 리포트합니다.
		/// </summary>
		/// <param name="reportScoreCompleteAction">Report score complete action.</param>
		public void ReportScore(Action reportScoreCompleteAction) {
			// Without a score model the fallback reports nothing and only calls the action.
			ScoreModel scoreModel = ModelManager.Instance.GamePlayStorage.ScoreModel;
			string friendId = ModelManager.Instance.SettingStorage.SelectedFriend;

			if(scoreModel != null) {
				scoreModel.AddLast();
				GamePlayStorage gamePlayStroage = ModelManager.Instance.GamePlayStorage;
				GamePlayController gamePlayController = GamePlayController.Instance;
				// The same action is passed as both the success and the failure callback, so the
				// caller resumes either way.
				gamePlayController.CallGameEndApi(
					gamePlayStroage.GameId,
					scoreModel.Kills,
					scoreModel.Score,
					(long) scoreModel.Distance,
					scoreModel.MaxCombo,
					scoreModel.Golds,
					scoreModel.BerserkUse,
					scoreModel.RevivalUse,
					scoreModel.MoneyUse,
					scoreModel.totalPlayTime,
					scoreModel.Stage,
					friendId,
					reportScoreCompleteAction,
					reportScoreCompleteAction
				);
			} else {
				StartCoroutine(FakeOnReportScoreCoroutine(reportScoreCompleteAction));
			}
		}

		private IEnumerator FakeOnReportScoreCoroutine(Action reportScoreCompleteAction) {
			// Yielding a plain value makes Unity resume the coroutine on the next frame, so the
			// action never runs inside the ReportScore call itself.
			yield return 1;
			reportScoreCompleteAction();
		}
    }
}
