/*
 * Chooses which tile group the runner lays down next. On first use, Init loads the JSON text
 * assets and reads the start group and berserk group names from the settings file. It then builds
 * one TileGroup per entry of the chosen stage file (test, tutorial, hell or normal), each with its
 * meter, kill and stage ranges and its black list, and appends the berserk groups and the empty
 * group after them. ResetTileGroupToUse either filters the groups against distance, kills, stage
 * and the current group's black list, or takes a berserk, stage-up or test-jump group, then picks
 * one at random by setting index. ProcessWhenStageUp resets the tile counter that holds back
 * groups waiting after a stage-up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;
using Telreto.FxR.Api;

public class TileGroupSelector :	MonoBehaviour
{
#region define variables
	[SerializeField]
	private	bool	isDebug;

	[SerializeField]
	private string stageForTestName;
	
	[SerializeField]
	private string stageForTutorialName;
	
	[SerializeField]
	private string stageForNormalName;
	
	[SerializeField]
	private string stageForHellName;
	
	[SerializeField]
	private string tileGroupDefinitionName;
	
	[SerializeField]
	private string settingsName;

	string stageForTest;
	string stageForTutorial;
	string stageForNormal;
	string stageForHell;
	string tileGroupDefinition;
	string settings;

	/// <summary>
	/// Overwritten in ApplySettings by the Start or StartHardCore value.
	/// </summary>
	private string initialGroupName = "Easy_1";
	/// <summary>
	/// Group used for stage-ups; it is appended last on every load.
	/// </summary>
	private string emptyGroupName = "Empty_1";

	private List<string> berserkTileGroupNamesForTutorial = new List<string>();
	private List<string> berserkTileGroupNamesForNormal_1 = new List<string>();
	private List<string> berserkTileGroupNamesForNormal_2 = new List<string>();
	private List<string> berserkTileGroupNamesForNormal_3 = new List<string>();

	private BoolCarrier isDoubleBerserk = new BoolCarrier ();

	private bool isUsingTutorialBerserk;

	private	int	index = 0;

	/// <summary>
	/// Runs Init on every read, so the list is built before it is indexed.
	/// </summary>
	public	TileGroup	CurrentTileGroup { get { Init (); return this.tileGroups [this.index]; } }

	[SerializeField]
	private int tileSinceStageUp = 0;
	public int TileSinceStageUp { get {	return this.tileSinceStageUp; } }

	private	List<TileGroup>	tileGroups = new List<TileGroup>();



	private	bool	isInited = false;
#endregion

	/// <summary>
	/// The flag is set before loading, so any later call returns at once, even if a step below
	/// throws. The steps must run in this order: text assets, then settings (which fill the berserk
	/// name lists LoadStageData needs), then the stage data.
	/// </summary>
	void	Init()
	{
		if (this.isInited) {
			return;
		}

		this.isInited = true;

		this.LoadTextAssets();

		this.ApplySettings();

		if (TutorialController.Instance.IsTutorial && TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.IN_GAME_NORMAL) {
			this.isUsingTutorialBerserk = true;
		} else {
			this.isUsingTutorialBerserk = false;
		}

		this.isDoubleBerserk = SettingController.Instance.GetBoolCarrierWithName ("Option_Berserk");
		// 정보 로드.
		this.LoadStageData ();

		// Any config_debug table in the API cache that has a map_name key turns on debug logging.
		if (ApiManager.Instance.Cache ["config_debug"] is Hashtable) {
			Hashtable config_debug = (Hashtable)ApiManager.Instance.Cache ["config_debug"];
			if (config_debug.ContainsKey ("map_name"))
				isDebug = true;
		}
	}

	/// <summary>
	/// Only one of the hell and normal stage texts is loaded, chosen by hellModeActive at this
	/// moment; the other field stays null.
	/// </summary>
	private void LoadTextAssets()
	{
		this.stageForTest = ResourceManager.Instance.LoadTileText (this.stageForTestName, ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
		this.stageForTutorial = ResourceManager.Instance.LoadTileText (this.stageForTutorialName, ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
		if (ModelManager.Instance.SettingStorage.hellModeActive) {
			this.stageForHell = ResourceManager.Instance.LoadTileText (this.stageForHellName, ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
		} else {
			this.stageForNormal = ResourceManager.Instance.LoadTileText (this.stageForNormalName, ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
		}
		this.tileGroupDefinition = ResourceManager.Instance.LoadTileText (this.tileGroupDefinitionName, ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
		this.settings = ResourceManager.Instance.LoadTileText (this.settingsName, ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);

	}

	private void ApplySettings()
	{
		Hashtable settingsTable = Telreto.MiniJSON.jsonDecode (this.settings) as Hashtable;

		string startKeyName = ModelManager.Instance.SettingStorage.hellModeActive ? "StartHardCore" : "Start";

		this.initialGroupName = settingsTable [startKeyName] as string;

		// The berserk lists are only ever appended to. ApplySettings runs once per Init, and
		// ReLoadAfterTutorialEnds reuses the lists already filled.
		Hashtable berserkTable = settingsTable ["Berserk"] as Hashtable;
		foreach (var	each	in	berserkTable ["Tutorial"] as ArrayList) {
			this.berserkTileGroupNamesForTutorial.Add (each as string);
		}
		foreach (var	each	in	berserkTable ["Normal_1"] as ArrayList) {
			this.berserkTileGroupNamesForNormal_1.Add (each as string);
		}
		foreach (var	each	in	berserkTable ["Normal_2"] as ArrayList) {
			this.berserkTileGroupNamesForNormal_2.Add (each as string);
		}
		foreach (var	each	in	berserkTable ["Normal_3"] as ArrayList) {
			this.berserkTileGroupNamesForNormal_3.Add (each as string);
		}
	}

	/// <summary>
	/// With override data, the test stage takes priority over hell and normal. Without it, the
	/// in-game tutorial phase takes priority over hell, and normal is the fallback.
	/// </summary>
	private	void	LoadStageData()
	{
		if (ModelManager.Instance.SettingStorage.IsUsingOverrideTileData) {
			if (ModelManager.Instance.SettingStorage.IsUsingTestStageData) {
				Debug.Log ("TileGroupSelector => Use: stageForTest");
				LoadStageData (this.tileGroupDefinition, this.stageForTest);
			} else if (ModelManager.Instance.SettingStorage.hellModeActive) {
				Debug.Log ("TileGroupSelector => Use: stageForHell");
				LoadStageData (this.tileGroupDefinition, this.stageForHell);
			} else {
				Debug.Log ("TileGroupSelector => Use: stageForNormal");
				LoadStageData (this.tileGroupDefinition, this.stageForNormal);
			}
		} else if (TutorialController.Instance.IsTutorial && TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.IN_GAME_NORMAL) {
			Debug.Log ("TileGroupSelector => Use: stageForTutorial");
			LoadStageData (this.tileGroupDefinition, this.stageForTutorial);
		} else if (ModelManager.Instance.SettingStorage.hellModeActive) {
			Debug.Log ("TileGroupSelector => Use: stageForHell");
			LoadStageData (this.tileGroupDefinition, this.stageForHell);
		} else {
			Debug.Log ("TileGroupSelector => Use: stageForNormal");
			LoadStageData (this.tileGroupDefinition, this.stageForNormal);
		}
	}

	/// <summary>
	/// tileGroupsJson maps each group name to its layout, and tileConnectionsJson is an array of
	/// entries that each name a group and give its limits. Limits are unboxed as double, so every
	/// limit key must appear in every entry.
	/// </summary>
	private	void	LoadStageData	(string tileGroupsJson, string tileConnectionsJson)
	{
		Hashtable tileGroupsInfo = Telreto.MiniJSON.jsonDecode (tileGroupsJson) as Hashtable;

		ArrayList connectionInfo = Telreto.MiniJSON.jsonDecode (tileConnectionsJson) as ArrayList;

		foreach (var	each	in	connectionInfo ) {
			Hashtable info = each as Hashtable;

			string tileName = info ["Name"] as string;
			ArrayList blackList = info ["Black List"] as ArrayList;
			int beforeMeters = (int)((double)info ["Before Meters"]);
			int afterMeters = (int)((double)info ["After Meters"]);
			int beforeKills = (int)((double)info ["Before Kills"]);
			int afterKills = (int)((double)info ["After Kills"]);
			int beforeStage = (int)((double)info ["Before Stage"]);
			int afterStage = (int)((double)info ["After Stage"]);
			int waitingBeforeUse = (int)((double)info ["Wait After Stageup"]);
			int hellStage = 0;

			this.MakeGroupInformation (tileGroupsInfo, tileName, beforeMeters, afterMeters, beforeKills, afterKills, beforeStage, afterStage, waitingBeforeUse, hellStage, blackList);
		}


		// The start index is searched before the berserk and empty groups are appended, so only
		// stage-file groups can be the start. FindIndex gives -1 if none matches.
		int indexOfForStart = this.tileGroups.FindIndex (
			n => n.NameOfGroup.Equals (this.initialGroupName)
		);

		// Zero limits make these groups fail the normal filter, since meters < 0 never holds for
		// beforeMeters 0. They are therefore reached only by name, in the berserk and stage-up
		// branches.
		foreach (string	name	in	this.berserkTileGroupNamesForTutorial) {
			this.MakeGroupInformation (tileGroupsInfo, name, 0, 0, 0, 0, 0, 0, 0, 0, null);
		}

		foreach (string	name	in	this.berserkTileGroupNamesForNormal_1) {
			this.MakeGroupInformation (tileGroupsInfo, name, 0, 0, 0, 0, 0, 0, 0, 0, null);
		}
		foreach (string	name	in	this.berserkTileGroupNamesForNormal_2) {
			this.MakeGroupInformation (tileGroupsInfo, name, 0, 0, 0, 0, 0, 0, 0, 0, null);
		}
		foreach (string	name	in	this.berserkTileGroupNamesForNormal_3) {
			this.MakeGroupInformation (tileGroupsInfo, name, 0, 0, 0, 0, 0, 0, 0, 0, null);
		}

		this.MakeGroupInformation (tileGroupsInfo, this.emptyGroupName, 0, 0, 0, 0, 0, 0, 0, 0, null);

		// Every load resets the selection to the start group, including the reload after the
		// tutorial.
		this.index = indexOfForStart;
	}

	/// <summary>
	/// Rebuilds tileGroups from whichever stage file LoadStageData now selects, using the berserk
	/// name lists already read; text assets and settings are not reloaded.
	/// </summary>
	public	void	ReLoadAfterTutorialEnds()
	{
		this.isUsingTutorialBerserk = false;
		this.tileGroups.Clear ();

		this.LoadStageData ();
	}

	/// <summary>
	/// Looks the name up in the decoded group table and appends the found group with its limits, so
	/// a repeated name yields repeated entries. A missing name adds nothing, logs an error and sets
	/// Time.timeScale to 0.1.
	/// </summary>
	void	MakeGroupInformation (Hashtable tileGroupsInfo, string tileName, int beforeMeters, int afterMeters, int beforeKills, int afterKills, int beforeStage, int afterStage, int waitAfterStageUp, int hellStage, ArrayList blackList)
	{
		//	각각의 타일 그룹에 대한 정보.
		Hashtable tileGroupInfo = tileGroupsInfo [tileName] as Hashtable;

		if (tileGroupInfo != null) {
			TileGroup newTileGroup = new TileGroup (tileName, tileGroupInfo);
			newTileGroup.SetConnectionInfo (beforeMeters, afterMeters, beforeKills, afterKills, beforeStage, afterStage, waitAfterStageUp, hellStage, blackList);

			this.tileGroups.Add (newTileGroup);
		} else {
			Time.timeScale = 0.1f;
			Debug.LogError ("Tile Group information doesn't exist: " + tileName);
		}
	}

	public	void	ResetTileGroupToUse	(int meters, int kills, int accumulatedDamage, bool isForBerserk, float berserkDuration, bool isForStageUp)
	{
		this.ResetTileGroupToUse (meters, kills, accumulatedDamage, isForBerserk, berserkDuration, isForStageUp, null);
	}
	/// <summary>
	/// This form lets a caller check the black list against a group other than CurrentTileGroup;
	/// the shorter overload passes null.
	/// </summary>
	public	void	ResetTileGroupToUse	(int meters, int kills, int accumulatedDamage, bool isForBerserk, float berserkDuration, bool isForStageUp, TileGroup currentTileGroup)
	{
		Init ();

		// At meters 0 outside berserk the call does nothing, not even counting a tile.
		if (meters == 0 && !isForBerserk) {
			return;
		}

		this.tileSinceStageUp++;
		List<TileGroup> allCandidates = this.tileGroups;
		List<TileGroup> selectedCandidates = new List<TileGroup> ();

		// 버서크는 다른 방식을 적용한다.
		if (isForBerserk) {
			string berserkTileGroupName = null;

			// The tutorial berserk uses its own list. Otherwise the list is chosen by exact
			// equality of berserkDuration with 1, 2 or 2.5 times the hero's base duration. With a
			// base of 4, a duration of 10 picks Normal_3; any other value leaves the name null and
			// adds no candidate.
			if (this.isUsingTutorialBerserk) {
				berserkTileGroupName = this.berserkTileGroupNamesForTutorial [Random.Range (0, this.berserkTileGroupNamesForTutorial.Count)];
			} else {
				if (berserkDuration == HeroController.Instance.HeroEffect.BerserkDuration) {
					berserkTileGroupName = this.berserkTileGroupNamesForNormal_1 [Random.Range (0, this.berserkTileGroupNamesForNormal_1.Count)];
				} else if (berserkDuration == HeroController.Instance.HeroEffect.BerserkDuration * 2f) {
					berserkTileGroupName = this.berserkTileGroupNamesForNormal_2 [Random.Range (0, this.berserkTileGroupNamesForNormal_2.Count)];;
				} else if (berserkDuration == HeroController.Instance.HeroEffect.BerserkDuration * 2.5f) {
					berserkTileGroupName = this.berserkTileGroupNamesForNormal_3 [Random.Range (0, this.berserkTileGroupNamesForNormal_3.Count)];;
				}

			}

			if (berserkTileGroupName != null) {
				selectedCandidates.AddRange (
					this.tileGroups.FindAll (
						n => n.NameOfGroup.Equals (berserkTileGroupName)
					)
				);
			}
		}else if (isForStageUp)
		{
			selectedCandidates.Add (
				this.tileGroups.Find (
					n => n.NameOfGroup.Equals (this.emptyGroupName)
				)
			);
		}
		else if (ModelManager.Instance.TestStorage.TileJumpActive)
		{
			// Test jump takes the group named by the test storage for TileSelectIndex; if no group
			// has that name, Find adds null.
			selectedCandidates.Add (
				this.tileGroups.Find (
					n => n.NameOfGroup.Equals (ModelManager.Instance.TestStorage.FindTileName(ModelManager.Instance.TestStorage.TileSelectIndex) )
				)
			);
		}
		else
		{
			// 버서크타일 제외하고 생성.
			for (int i = 0; i < allCandidates.Count; i++) {
				TileGroup candidate = allCandidates [i];

				// The black list comes from the caller's group when one is given, otherwise from
				// the group at index.
				TileGroup nowTile = currentTileGroup != null ? currentTileGroup : this.CurrentTileGroup;

				if (candidate != null) {
					// 블랙 리스트에 있는가.
					if (!nowTile.BlackList.Contains (candidate.NameOfGroup)) {
						// meters에 해당하는가.
						if (candidate.afterMeters <= meters) {
							// Each limit pair is an inclusive lower bound and an exclusive upper
							// bound, and an upper bound of -1 means no limit. With afterMeters 100
							// and beforeMeters 500, meters 300 passes and meters 500 fails.
							if (meters < candidate.beforeMeters || candidate.beforeMeters == -1) {
								// kills에 해당하는가.
								if (candidate.afterKills <= kills) {
									if (kills < candidate.beforeKills || candidate.beforeKills == -1) {
										// stage에 해당하는가.
										if (candidate.afterStage <= ScoreController.Instance.ScoreModel.Stage + 1) {
											// Because the stage is compared as Stage + 1, a
											// candidate with afterStage 2 becomes eligible once
											// ScoreModel.Stage reaches 1.
											if (ScoreController.Instance.ScoreModel.Stage + 1 < candidate.beforeStage || candidate.beforeStage == -1) {
												// A group whose first eligible stage is the current
												// one must also wait until waitAfterStageUp tiles
												// have been counted since the last stage-up; groups
												// from earlier stages are not held back. With
												// waitAfterStageUp 3, such a group is skipped on the
												// first two calls after ProcessWhenStageUp.
												if (this.tileSinceStageUp >= candidate.waitAfterStageUp || candidate.afterStage != ScoreController.Instance.ScoreModel.Stage + 1) {
													selectedCandidates.Add (candidate);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}


		// With no candidates, index is left unchanged and the previous group is used again.
		if (selectedCandidates.Count == 0) {
			if (this.isDebug) {
				Debug.Log ("No Tile Group to go. Use the previous one.");
			}
		} else {
			if (ModelManager.Instance.TestStorage.TileJumpActive && !isForBerserk && !isForStageUp)
			{
				// Test jump sets index directly to TileSelectIndex instead of looking up the group
				// it found.
				index = ModelManager.Instance.TestStorage.TileSelectIndex;
			}
			else
			{
				// Uniform random pick among the candidates; FindIndex then returns the first entry
				// equal to the chosen object.
				TileGroup nextTileGroup = selectedCandidates [Random.Range (0, selectedCandidates.Count)];
				this.index = this.tileGroups.FindIndex (
					n => n.Equals (nextTileGroup)
				);
			}
		}
	}

	/// <summary>
	/// Restarts the count that waitAfterStageUp is checked against.
	/// </summary>
	public	void	ProcessWhenStageUp()
	{
		this.tileSinceStageUp = 0;
	}
}
