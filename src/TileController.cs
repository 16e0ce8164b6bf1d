/*
 * Keeps a row of ground tiles scrolling to the left and refills it at the right end. Each frame
 * Update moves every active tile. Any tile past leftEnd is then killed and replaced by one new
 * tile placed against the rightmost tile, so the row keeps its length. The current TileGroup
 * decides each new tile's shape (chasm, left edge, right edge or plain) and height, and its index
 * advances once per added tile; when a group ends, TileGroupSelector supplies the next one.
 * Objects listed for a tile index are spawned on that tile's top through EnemySpawner, and
 * deco-only mode flattens all tiles to one height and spawns plain tiles while it is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telreto.FxR;
using UnityEngine;

using Random = UnityEngine.Random;

public class TileController : MonoBehaviour {
	[SerializeField]
	bool isDebug;

	protected static string lookupName = "TileController";
	/// <summary>
	/// Finds the controller by the name that Awake gives its object and caches it; when no object
	/// has that name it returns null and caches nothing.
	/// </summary>
	public static TileController Instance {
		get {
			if(instance == null) {
				GameObject go = GameObject.Find(lookupName);

				if(go == null) {
					return null;
				}

				instance = go.GetComponent<TileController>();

				return instance;
			}
			else
				return instance;
		}
	}

	static TileController instance;

	[SerializeField]
	float tileSpeedMultiplier = 1.0f;
	/// <summary>
	/// Global speed from SpeedController scaled by this controller's multiplier, e.g. 4.0 with a
	/// multiplier of 1.5 gives 6.0.
	/// </summary>
	public float TileResultSpeed {
		get {
			return SpeedController.Instance.ResultSpeed * this.tileSpeedMultiplier;
		}
	}
	public float TileResultSpeedIndependent {
		get {
			return SpeedController.Instance.ResultSpeedIndependant * this.tileSpeedMultiplier;
		}
	}

	/// <summary>
	/// Object types listed here are spawned with an extra height chosen from their High, Middle or
	/// Low position; all other types sit on the tile top.
	/// </summary>
	[SerializeField]
	List<string> bouyantList = new List<string>();

	/// <summary>
	/// Tiles whose x drops below leftEnd are recycled, and startup adds tiles from leftEnd until
	/// their summed widths reach rightEnd.
	/// </summary>
	[SerializeField]
	float leftEnd;
	[SerializeField]
	float rightEnd;

	/// <summary>
	/// Top-surface height found by the last SetTilesForMiracle call.
	/// </summary>
	float miracleHeight;
	public float MiracleHeight {
		get {
			return this.miracleHeight;
		}
	}

	[SerializeField]
	string tileName;

	Transform tilePrefab;
	/// <summary>
	/// Most recently added tile; each new tile is placed relative to it.
	/// </summary>
	Transform rightMostTile;
	
	TileGroup currentTileGroup;
	/// <summary>
	/// In hell mode, the group that was in use when berserk began, handed back to the selector on
	/// the next non-berserk change.
	/// </summary>
	TileGroup hellModeBerserkAfterTileGroup;

	SpawnPool tilePool;

	TileSetterHeight setterHeight;
	public float BottomHeight {
		get {
			if(this.setterHeight != null) {
				return this.setterHeight.BottomHeight;
			}
			else {
				return 0.0f;
			}
		}
	}

	TileSetterTexture setterTexture;

	[SerializeField]
	EnemySpawner enemySpawner;

	/// <summary>
	/// Pooled tiles come back on reuse, so AddTileReally checks Contains before adding one here.
	/// </summary>
	List<TileBehaviour> tileList = new List<TileBehaviour>();

	public TileGroup CurrentTileGroup {
		get {
			return this.currentTileGroup;
		}
	}

	[SerializeField]
	TileGroupSelector tileGroupSelector;
	public TileGroupSelector TileGroupSelector {
		get {
			return this.tileGroupSelector;
		}
	}

	[SerializeField]
	bool onlyDecoNoHeightChange;
	public bool OnlyDecoNoHeightChange {
		get {
			return this.onlyDecoNoHeightChange;
		}
	}
	/// <summary>
	/// True when the last spawned tile was made in deco-only mode; it holds off group changes for
	/// one more tile and lets that tile close as a right edge.
	/// </summary>
	bool previouslyOnlyDecoNoHeightChange;

	[SerializeField]
	Transform visualToInstantiate;

	private void Awake() {
		// Renaming the object lets Instance find it by lookupName.
		gameObject.name = lookupName;
	}

	private void OnDestroy() {
		// Drops the cached reference so Instance looks the object up again.
		instance = null;
	}

	private void Start() {
		this.Init();
	}

	private void Update() {
		float deltaTime = Time.deltaTime;

		foreach(TileBehaviour aTile in this.tileList) {
			if(aTile.gameObject.activeSelf) {
				aTile.ProcessMove(deltaTime);
			}
		}

		// Iterates over a copy because CheckDeadzone adds a tile to tileList, and changing a List
		// during its own foreach throws.
		foreach(TileBehaviour aTile in this.tileList.ToList()) {
			if(aTile.gameObject.activeSelf) {
				CheckDeadzone(aTile);
			}
		}
	}

	bool isInited;
	/// <summary>
	/// Public entry points call this too, since they may run before Start. The flag is set before
	/// the work so the nested call from SetOnlyDecoNoHeightChange returns at once.
	/// </summary>
	private void Init() {
		if(this.isInited) {
			return;
		}
		this.isInited = true;

		this.tilePool = GetComponentInChildren<SpawnPool>();
		this.setterHeight = GetComponent<TileSetterHeight>();
		this.setterTexture = GetComponent<TileSetterTexture>();

		this.tilePrefab = ResourceManager.Instance.LoadStageResource(this.tileName);

		AddTilesForStartup();

		// Clears deco-only mode even if the serialized field was left on; with false no tile is
		// flattened.
		this.SetOnlyDecoNoHeightChange(false, false, 0.0f, false);
	}

	/// <summary>
	/// Gives every tile a fresh instance of tileVisual, passing each tile's DecoIndex back in.
	/// </summary>
	public void ChangeTileAtlas(Transform tileVisual) {
		foreach(TileBehaviour aTile in this.tileList) {
			aTile.RemoveVisualization();
		}

		this.visualToInstantiate = tileVisual;

		foreach(TileBehaviour aTile in this.tileList) {
			Transform visTrans = Instantiate(this.visualToInstantiate) as Transform;

			aTile.SetVisualization(visTrans.GetComponent<TileVisual>(), aTile.DecoIndex);
		}
	}

	public void ApplyTileAmbient() {
		foreach(TileBehaviour aTile in this.tileList) {
			aTile.Visualization.ApplyAmbient();
		}
	}

	private void CheckTileGroupAndChangeWhenNeeded() {
		// A group is swapped only once it has ended and neither the current nor the previous tile
		// was made in deco-only mode.
		if(this.currentTileGroup.IsGroupEnded() && this.onlyDecoNoHeightChange 
			== false && this.previouslyOnlyDecoNoHeightChange == false) {
			ChangeTileGroupToUse(false, -1, false, 0.0f, false);
		}
	}

	private void ChangeTileGroupToUse(bool shouldIgnoreFirstChasm, int overrideHeightIndex, 
		bool isForBerserk, float berserkDuration, bool isForStageUp) {
		// Outside hell mode the selector picks from distance, kills and damage given plus the
		// berserk and stage-up flags, and the chosen group restarts at index 0 with the given
		// chasm rule and height override.
		if(ModelManager.Instance.SettingStorage.hellModeActive == false) {
			ScoreModel scoreModel = ScoreController.Instance.ScoreModel;

			this.tileGroupSelector.ResetTileGroupToUse((int)scoreModel.Distance,
				scoreModel.Kills, scoreModel.DamageGiven, isForBerserk, berserkDuration, isForStageUp);

			this.currentTileGroup = this.tileGroupSelector.CurrentTileGroup;

			this.currentTileGroup.Reset(shouldIgnoreFirstChasm, overrideHeightIndex);
		}
		else {
			if(isForBerserk == true) {
				// Only the first berserk change stores the group, so back-to-back berserk changes
				// keep the one used before berserk began.
				if(this.hellModeBerserkAfterTileGroup == null) {
					this.hellModeBerserkAfterTileGroup = this.currentTileGroup;
				}
				
				ScoreModel scoreModel = ScoreController.Instance.ScoreModel;

				this.tileGroupSelector.ResetTileGroupToUse((int)scoreModel.Distance,
					scoreModel.Kills, scoreModel.DamageGiven, isForBerserk, berserkDuration, isForStageUp);

				this.currentTileGroup = this.tileGroupSelector.CurrentTileGroup;

				this.currentTileGroup.Reset(shouldIgnoreFirstChasm, overrideHeightIndex);
			}
			else {
				ScoreModel scoreModel = ScoreController.Instance.ScoreModel;

				// The remembered group goes back to the selector and is then forgotten, so the
				// next berserk stores a new one.
				this.tileGroupSelector.ResetTileGroupToUse((int)scoreModel.Distance,
					scoreModel.Kills, scoreModel.DamageGiven, isForBerserk, berserkDuration, 
					isForStageUp, this.hellModeBerserkAfterTileGroup);

				this.currentTileGroup = this.tileGroupSelector.CurrentTileGroup;

				this.currentTileGroup.Reset(shouldIgnoreFirstChasm, overrideHeightIndex);

				this.hellModeBerserkAfterTileGroup = null;
			}
		}
	}

	/// <summary>
	/// Fills the screen using a throwaway group of one ground chunk, so startup tiles have no
	/// chasm. With leftEnd -10, rightEnd 10 and tiles 2 wide, aX runs -10, -8 up to 8, adding ten
	/// tiles.
	/// </summary>
	private void AddTilesForStartup() {
		float aX = this.leftEnd;

		this.currentTileGroup = new TileGroup(false);

		while(aX < this.rightEnd) {
			AddTileReally();

			aX += this.rightMostTile.transform.localScale.x;
		}

		// The real group then starts at index 0 with its first chunk read as the second and every
		// tile held at height index 0.
		this.currentTileGroup = this.tileGroupSelector.CurrentTileGroup;
		this.currentTileGroup.Reset(true, 0);
	}

	/// <summary>
	/// Adds one tile for the current group index, spawns that index's objects on it, then advances
	/// the index; objects are read before IncrementIndex so they belong to the tile just made.
	/// </summary>
	public void AddTileForPlay() {
		Init();
		
		// Change Tile Group If Needed
		CheckTileGroupAndChangeWhenNeeded();

		// Add Tile
		AddTileReally();

		// Add Objects On Tile
		if(this.currentTileGroup.CurrentObjectToAdd != null) {
			List<OnTileObject> objList = this.currentTileGroup.CurrentObjectToAdd;

			foreach(OnTileObject obj in objList) {
				if(this.isDebug == true) {
					Debug.Log("Tile " + this.currentTileGroup.TileIndex +": " + obj.Type + 
						"," + obj.Drop);
				}

				// The third argument is the tile top, its centre y plus half its height; buoyant
				// types also get ObjectController's extra height for their High, Middle or Low
				// slot.
				if(this.bouyantList.Contains(obj.Type) == true) {
					switch(obj.yPos) {
					case OnTileObject.Position.High:
						this.enemySpawner.SpawnObject(
							obj.Type, 
							obj.Drop, 
							this.rightMostTile.position.y + (this.rightMostTile.localScale.y / 2.0f), 
							ObjectController.Instance.BuoyantHighHeight);
						break;
					case OnTileObject.Position.Middle:
						this.enemySpawner.SpawnObject(
							obj.Type, 
							obj.Drop, 
							this.rightMostTile.position.y + (this.rightMostTile.localScale.y / 2.0f), 
							ObjectController.Instance.BuoyantMiddleHeight);
						break;
					case OnTileObject.Position.Low:
						this.enemySpawner.SpawnObject(
							obj.Type, 
							obj.Drop, 
							this.rightMostTile.position.y + (this.rightMostTile.localScale.y / 2.0f), 
							ObjectController.Instance.BuoyantLowHeight);
						break;
					}
				}
				else { // Ordinary Object
					this.enemySpawner.SpawnObject(
						obj.Type, 
						obj.Drop, 
						this.rightMostTile.position.y + (this.rightMostTile.localScale.y / 2.0f));
				}
			}
		}

		// Increment
		this.currentTileGroup.IncrementIndex();
	}

	private void AddTileReally() {
		Transform newTile = SpawnNewTile();

		TileBehaviour tb = newTile.GetComponent<TileBehaviour>();

		if(this.rightMostTile != null) {
			// Shifts the spawned tile by the rightmost tile's x plus its width, so after a tile at
			// x 4 that is 2 wide the new one moves by 6.
			newTile.position += new Vector3(this.rightMostTile.position.x +
				this.rightMostTile.localScale.x, 0, 0);
		}
		else {
			newTile.position += new Vector3(this.leftEnd, 0, 0);
		}

		// A tile without a visual gets a new one instantiated; a reused tile that has one gets
		// height, deco and texture through SetTile.
		if(tb.Visualization == null) {
			Transform visTrans = Instantiate(this.visualToInstantiate) as Transform;

			tb.SetVisualization(visTrans.GetComponent<TileVisual>());
		}
		else {
			SetTile(tb);
		}

		if(this.tileList.Contains(tb) == false) {
			this.tileList.Add(tb);
		}

		this.rightMostTile = newTile;
	}

	/// <summary>
	/// A tile that scrolls past leftEnd is killed and at once replaced by one tile at the right
	/// end.
	/// </summary>
	public void CheckDeadzone(TileBehaviour tile) {
		Init();

		if(tile.transform.position.x < this.leftEnd) {
			tile.Die();

			AddTileForPlay();
		}
	}

	public void RemoveTile(TileBehaviour tile) {
		Init ();

		this.tilePool.Despawn(tile.transform);
	}

	/// <summary>
	/// Picks the shape flags of the next tile and applies its mesh; every branch spawns the same
	/// prefab and differs only in IsChasm, IsLeft and IsRight. Outside deco-only mode the group is
	/// tested as chasm first, then left edge, then right edge, else a plain tile.
	/// </summary>
	private Transform SpawnNewTile() {
		if(this.isDebug) {
			Debug.Log(this.currentTileGroup.TileIndex + "/" + this.currentTileGroup.Duration);
		}

		Transform tileTransform = null;

		if(this.onlyDecoNoHeightChange == true) {
			if(this.isDebug) {
				Debug.Log ("Spawn Tile For OnlyDecoNoHeightChange");
			}

			tileTransform = this.tilePool.Spawn(this.tilePrefab);

			TileBehaviour tr = tileTransform.GetComponent<TileBehaviour>();

			tr.IsChasm = false;
			tr.IsLeft = false;
			tr.IsRight = false;

			tr.ApplyMesh();

			this.previouslyOnlyDecoNoHeightChange = true;
		}
		else {
			// The first tile after deco-only mode ends becomes a right edge when the group is at a
			// right edge there; either way the flag is cleared.
			if(this.previouslyOnlyDecoNoHeightChange == true && 
				this.currentTileGroup.IsRightEdge() == true) {
				if(this.isDebug) {
					Debug.Log ("Spawn Tile For Finishing OnlyDecoNoHeightChange");
				}

				this.previouslyOnlyDecoNoHeightChange = false;

				tileTransform = this.tilePool.Spawn(this.tilePrefab);

				TileBehaviour tr = tileTransform.GetComponent<TileBehaviour>();

				tr.IsChasm = false;
				tr.IsLeft = false;
				tr.IsRight = true;

				tr.ApplyMesh();
			}
			else {
				this.previouslyOnlyDecoNoHeightChange = false;

				if(this.currentTileGroup.IsChasm()) {
					if(this.isDebug) {
						Debug.Log ("Spawn Tile For Chasm");
					}

					tileTransform = this.tilePool.Spawn(this.tilePrefab);

					TileBehaviour tr = tileTransform.GetComponent<TileBehaviour>();

					tr.IsChasm = true;
					tr.IsLeft = false;
					tr.IsRight = false;

					tr.ApplyMesh();
				}
				else if(this.currentTileGroup.IsLeftEdge()) {
					if(this.isDebug) {
						Debug.Log ("Spawn Tile For Left");
					}

					tileTransform = this.tilePool.Spawn(this.tilePrefab);

					TileBehaviour tr = tileTransform.GetComponent<TileBehaviour>();

					tr.IsChasm = false;
					tr.IsLeft = true;
					tr.IsRight = false;

					tr.ApplyMesh();
				}
				else if(this.currentTileGroup.IsRightEdge()) {
					if(this.isDebug) {
						Debug.Log ("Spawn Tile For Right");
					}

					tileTransform = this.tilePool.Spawn(this.tilePrefab);

					TileBehaviour tr = tileTransform.GetComponent<TileBehaviour>();

					tr.IsChasm = false;
					tr.IsLeft = false;
					tr.IsRight = true;

					tr.ApplyMesh();
				}
				else {
					if(this.isDebug) {
						Debug.Log ("Spawn Tile For Middle");
					}

					tileTransform = this.tilePool.Spawn(this.tilePrefab);

					TileBehaviour tr = tileTransform.GetComponent<TileBehaviour>();

					tr.IsChasm = false;
					tr.IsLeft = false;
					tr.IsRight = false;

					tr.ApplyMesh();
				}
			}
		}

		return tileTransform;
	}

	public void SetTile(TileBehaviour tile) {
		SetTile(tile, -1);
	}

	/// <summary>
	/// Reads the tile's flags, so its shape must be set first. Ground takes the group's current
	/// height and a chasm the bottom height; decoOverride -1 lets TileSetterTexture choose, any
	/// other value is used as the texture index.
	/// </summary>
	public void SetTile(TileBehaviour tile, int decoOverride) {
		Init();

		if(tile.IsChasm == false) {
			this.setterHeight.SetHeight(tile, this.currentTileGroup.CurrentTileHeight);
		}
		else {
			this.setterHeight.SetHeight(tile, this.setterHeight.BottomHeight);
		}

		// Chasms hide deco, edge tiles show it with true, plain ground tiles with false.
		if(tile.IsChasm == true) {
			tile.HideDeco();
		}
		else if(tile.IsLeft == true) {
			tile.ShowDeco(true);
		}
		else if(tile.IsRight == true) {
			tile.ShowDeco(true);
		}
		else {
			tile.ShowDeco(false);
		}

		if(decoOverride == -1) {
			this.setterTexture.SetTexture(tile);
		}
		else {
			this.setterTexture.SetTextureWithIndex(tile, decoOverride);
		}
	}

	/// <summary>
	/// Flattens every pooled tile to the height the player stands on and restarts group selection
	/// at that height.
	/// </summary>
	public void SetTilesForMiracle(bool isForBerserk, float berserkDuration, bool isForStageUp) {
		Init();

		float heightOfPlayer = 0.0f;

		// Get Last Tile With Ray Cast
		RaycastHit hit;
		// NameToLayer returns a layer number, which the shift turns into a one-bit mask for
		// Raycast.
		var layerMask = LayerMask.NameToLayer("Tile");
		layerMask = 1 << layerMask;
		// Casts 100 units down from (0, 10, 0); the hit tile's top is its centre y plus half its
		// height, so a tile at y 1 scaled 4 high gives 3. With no hit the height stays 0, then is
		// raised to LowestHeight if lower.
		if(Physics.Raycast(new Vector3(0.0f, 10.0f, 0.0f), Vector3.down, 
			out hit, 100.0f, layerMask)) {
			heightOfPlayer = hit.transform.localScale.y / 2.0f + hit.transform.position.y;
		}

		heightOfPlayer = Mathf.Max(heightOfPlayer, this.setterHeight.LowestHeight);

		this.miracleHeight = heightOfPlayer;

		int groundIndexForMiracle = -1;

		List<Transform> allTileList = new List<Transform>(this.tilePool);

		// Walks tiles left to right: the leftmost keeps its GroundIndex, each next one takes
		// TileSetterTexture's incremented number, with 0 first turned into 1.
		foreach(Transform tr in allTileList.OrderBy(n => n.transform.position.x)) {
			TileBehaviour tb = tr.GetComponent<TileBehaviour>();
			if(groundIndexForMiracle == -1) {
				groundIndexForMiracle = tb.GroundIndex;
			}
			else {
				if(groundIndexForMiracle == 0) {
					groundIndexForMiracle = 1;
				}

				groundIndexForMiracle = this.setterTexture.GetIncrementedNumber(
					groundIndexForMiracle);
			}

			// The mesh is rebuilt only when an edge flag actually changes.
			if(tb.IsLeft == true || tb.IsRight == true) {
				tb.IsLeft = false;
				tb.IsRight = false;

				tb.ApplyMesh();
			}

			tb.IsChasm = false;

			this.setterHeight.SetHeight(tb, heightOfPlayer);

			this.setterTexture.SetTextureWithIndex(tb, groundIndexForMiracle);

			tb.ShowDeco(false);
		}

		// The new group skips its first chunk and holds every tile at the height index of
		// heightOfPlayer, so it continues at the flattened level.
		ChangeTileGroupToUse(true, this.setterHeight.GetHeightIndex(heightOfPlayer), isForBerserk, berserkDuration, isForStageUp);

		ObjectController.Instance.SetActorsHeight(heightOfPlayer);
	}

	/// <summary>
	/// Turning the mode on flattens the tiles and picks a new group before the flag is stored;
	/// turning it off only clears the flag.
	/// </summary>
	public void SetOnlyDecoNoHeightChange(bool value, bool isForBeserk, float berserkDuataion,
		bool isForStageUp = false) {
		Init();

		if(value == true) {
			SetTilesForMiracle(isForBeserk, berserkDuataion, isForStageUp);
		}

		this.onlyDecoNoHeightChange = value;
	}

	public void ResetAfterTutorial() {
		this.tileGroupSelector.ReLoadAfterTutorialEnds();
	}
}
