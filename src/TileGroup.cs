/*
 * Describes one stretch of terrain as a number of tile slots (Duration), a list of ground or chasm
 * chunks that each start at a slot and carry a height index, and the objects placed on each slot.
 * A cursor index walks the slots: TileController reads the shape, height and objects at the
 * cursor, then calls IncrementIndex, and IsGroupEnded reports when the cursor reaches Duration.
 * Reset rewinds the cursor and can force one height for every slot or make the first chunk read as
 * the second. The before/after fields and blacklist hold what SetConnectionInfo receives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TileGroup {
	string nameOfGroup = string.Empty;
	public string NameOfGroup {
		get {
			return this.nameOfGroup;
		}
		set {
			this.nameOfGroup = value;
		}
	}
	public int beforeMeters = -1;
	public int afterMeters;
	public int beforeKills = -1;
	public int afterKills;
	public int beforeStage = -1;
	public int afterStage = 1;

	public int waitAfterStageUp;
	public int hellStage;

	public int Duration {
		get {
			return this.duration;
		}
		set {
			this.duration = value;
		}
	}

	private int duration;

	private List<string> blackList = new List<string>();
	public List<string> BlackList {
		get {
			return blackList;
		}
	}

	private int index;
	public int TileIndex {
		get {
			return this.index;
		}
	}

	/// <summary>
	/// One list per slot, so objectList has exactly Duration entries; chunkByIndexCache holds, per
	/// slot, the index of the chunk covering it.
	/// </summary>
	public readonly List<List<OnTileObject>> objectList = new List<List<OnTileObject>>();
	public readonly List<TileChunk> chunkList = new List<TileChunk>();
	private readonly List<int> chunkByIndexCache = new List<int>();

	/// <summary>
	/// -1 means heights come from the chunks, any other value is returned for every slot; until
	/// Reset runs it is 0.
	/// </summary>
	private int overrideHeightIndex;

	private bool shouldIgnoreFirstChasm;

	/// <summary>
	/// Builds a 5-slot group of one ground chunk at height index 0, or of a chasm at slot 0
	/// followed by ground from slot 1.
	/// </summary>
	public TileGroup(bool startWithChasm) {
		this.chunkList.Clear();
		this.objectList.Clear();

		this.index = 0;
		this.duration = 5;

		if(startWithChasm) {
			this.chunkList.Add(new TileChunk(ChunkType.Chasm, 0, -1));
			this.chunkList.Add(new TileChunk(ChunkType.Ground, 1, 0));
		}
		else {
			this.chunkList.Add(new TileChunk(ChunkType.Ground, 0, 0));
		}

		for(int i = 0; i < this.duration; i++) {
			this.objectList.Add(new List<OnTileObject>());
		}
		AddToChunkWithIndexCache();
	}

	/// <summary>
	/// Numbers in the parsed data arrive as double. Chasm chunks keep height 0, and chunks must be
	/// listed by rising Starts, since the cache walks them in order. Each object position must be
	/// below Length, as it indexes objectList.
	/// </summary>
	public TileGroup(string tileName, Hashtable tileInfo) {
		this.chunkList.Clear();
		this.objectList.Clear();

		this.index = 0;

		this.nameOfGroup = tileName;

		this.duration = (int)((double)tileInfo["Length"]);

		foreach(object list in tileInfo["Chunks"] as ArrayList) {
			Hashtable chunk = list as Hashtable;

			int startIndex = (int)((double)chunk["Starts"]);
			int height = 0;
			var chunkType = ChunkType.Ground;

			if((chunk["Type"] as string).Equals("Chasm")) {
				chunkType = ChunkType.Chasm;
			}
			else {
				height = (int)((double)chunk["Height"]);
			}

			this.chunkList.Add(new TileChunk(chunkType, startIndex, height));
		}

		for(int i = 0; i < this.duration; i++) {
			this.objectList.Add(new List<OnTileObject>());
		}

		foreach(object list in tileInfo["Objects"] as ArrayList) {
			Hashtable objInfo = list as Hashtable;

			if(objInfo == null) {
				continue;
			}

			string objType = objInfo["Type"] as string;
			string objDrop = string.Empty;
			string objHeight = string.Empty;

			if(objInfo.ContainsKey("Drop")) {
				objDrop = objInfo["Drop"] as string;
			}

			if(objInfo.ContainsKey("Height")) {
				objHeight = objInfo["Height"] as string;
			}

			List<int> posInds = new List<int>();

			foreach(var posInd in objInfo["Positions"] as ArrayList) {
				posInds.Add((int)((double)posInd));
			}

			foreach(int ind in posInds) {
				this.objectList[ind].Add(new OnTileObject(objType, objDrop, objHeight));
			}
		}

		AddToChunkWithIndexCache();
	}
	
	public List<OnTileObject> CurrentObjectToAdd {
		get {
			return ObjectToAddForIndex(this.index);
		}
	}
	
	public List<OnTileObject> ObjectToAddForIndex(int indexToUse) {
		if(0 <= indexToUse && indexToUse < this.objectList.Count) {
			return this.objectList[indexToUse];
		}
		else {
			return null;
		}
	}

	public int CurrentTileHeight {
		get {
			return HeightForIndex(this.index);
		}
	}

	/// <summary>
	/// Ground gives its chunk height; a chasm or a slot outside the group gives 0, unless an
	/// override is set.
	/// </summary>
	public int HeightForIndex(int indexToUse) {
		if(this.overrideHeightIndex == -1) {
			TileChunk chunk = ChunkByIndex(indexToUse);
			if(chunk != null && chunk.Type == ChunkType.Ground) {
				return chunk.Height;
			}
			else {
				return 0;
			}
		}
		else {
			return this.overrideHeightIndex;
		}
	}

	/// <summary>
	/// Moves to the next chunk once its Start is reached, so chunks starting at 0, 3 and 5 with
	/// Duration 7 give [0,0,0,1,1,2,2].
	/// </summary>
	private void AddToChunkWithIndexCache() {
		this.chunkByIndexCache.Clear();
		
		int chunkIndex = 0;
		for(int i = 0; i < duration; i++) {
			while(chunkIndex + 1 < this.chunkList.Count &&
				this.chunkList[chunkIndex + 1].Start <= i) {
				chunkIndex++;
			}
			this.chunkByIndexCache.Add(chunkIndex);
		}
	}

	/// <summary>
	/// Blacklisted names are appended, so a second call keeps the first call's entries.
	/// </summary>
	public void SetConnectionInfo(int beforeMeters, int afterMeters, 
		int beforeKills, int afterKills, 
		int beforeStage, int afterStage,
		int waitAfterStageUp, int hellStage,
		ArrayList blackListTiles) {

		this.beforeMeters = beforeMeters;
		this.afterMeters = afterMeters;
		this.beforeKills = beforeKills;
		this.afterKills = afterKills;
		this.beforeStage = beforeStage;
		this.afterStage = afterStage;

		this.waitAfterStageUp = waitAfterStageUp;
		this.hellStage = hellStage;

		if(blackListTiles != null) {
			foreach(var listObj in blackListTiles) {
				this.blackList.Add(listObj as string);
			}
		}
	}

	/// <summary>
	/// The cursor stops at Duration, so after the last slot CurrentObjectToAdd is null and
	/// IsGroupEnded stays true.
	/// </summary>
	public void IncrementIndex() {
		this.index++;
		if(this.index > this.duration) {
			this.index = this.duration;
		}
	}

	public void Reset(bool shouldIgnoreFirstChasm, int heightIndexToUse) {
		this.index = 0;
		this.overrideHeightIndex = heightIndexToUse;
		this.shouldIgnoreFirstChasm = shouldIgnoreFirstChasm;
	}

	/// <summary>
	/// Slot -1 and slots from Duration up have no chunk, which the edge checks rely on at the
	/// group's ends. With shouldIgnoreFirstChasm set, slots of the first chunk report the second,
	/// e.g. a chasm at 0 and ground at 2 make slots 0 and 1 read as ground.
	/// </summary>
	public TileChunk ChunkByIndex(int indexToUse) {
		if(indexToUse == -1 || indexToUse >= this.chunkByIndexCache.Count) {
			return null;
		}
		
		int chunkIndex = this.chunkByIndexCache[indexToUse];

		if(shouldIgnoreFirstChasm && chunkIndex == 0 && this.chunkList.Count > 1) {
			chunkIndex = 1;
		}

		return this.chunkList[chunkIndex];
	}

	public bool IsGroupEnded() {
		if(index < this.duration) {
			return false;
		}
		else {
			return true;
		}
	}

	public bool IsChasm() {
		return IsChasm(this.index);
	}

	public bool IsChasm(int targetIndex) {
		TileChunk chunk = ChunkByIndex(targetIndex);

		if(chunk != null && chunk.Type == ChunkType.Chasm) {
			return true;
		}
		else {
			return false;
		}
	}

	/// <summary>
	/// Ground right after a chasm; slot 0 never qualifies, as slot -1 has no chunk.
	/// </summary>
	public bool IsLeftEdge() {
		if(IsChasm(this.index - 1) == true && 
			IsChasm(this.index) == false) {
			return true;
		}
		else {
			return false;
		}
	}

	/// <summary>
	/// &amp;&amp; binds before ||: ground right before a chasm, or the last slot or later; with
	/// Duration 5, slot 4 is always a right edge.
	/// </summary>
	public bool IsRightEdge() {
		if(IsChasm(this.index + 1) == true && 
			IsChasm(this.index) == false || this.index >= this.duration - 1) {
			return true;
		}
		else {
			return false;
		}
	}
}
