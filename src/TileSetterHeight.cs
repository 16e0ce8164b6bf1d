/*
 * Positions and stretches tile blocks vertically, from a fixed bottom up to one of a list of
 * preset top heights.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR;

public class TileSetterHeight : MonoBehaviour
{
	[SerializeField]
	private float bottom = -320;

	[SerializeField]
	private	List<float> heightList = new List<float>();

	public float BottomHeight { get { return bottom; } }
	public	int	HeightListSize { get { return this.heightList.Count; } }
	/// <summary>
	/// Starts from 0, so it returns 0 for an empty list or when every height is positive.
	/// </summary>
	public	float	LowestHeight {
		get {
			float	lowestHeight = 0;

			for (int i = 0; i < this.heightList.Count; i++) {
				float height = this.heightList [i];

				if (lowestHeight > height) {
					lowestHeight = height;
				}
			}

			return	lowestHeight;
		}
	}

	/// <summary>
	/// An index at or beyond the list size falls back to entry 0.
	/// </summary>
	public	void	SetHeight(TileBehaviour tile, int heightIndex)
	{
		if (heightIndex >= this.heightList.Count) {
			heightIndex = 0;
		}

		float newTileHeight = this.heightList [heightIndex];
		this.SetHeight (tile, newTileHeight);
	}

	/// <summary>
	/// Centers the tile at the midpoint and sets its y scale to the span. With bottom -320 and
	/// height 0, y is -160 and the y scale is 320.
	/// </summary>
	public	void	SetHeight(TileBehaviour tile, float height)
	{
		tile.transform.position = new Vector3 (tile.transform.position.x, (height + bottom) / 2, tile.transform.position.z);
		tile.transform.localScale = new Vector3 (4, height - bottom, 8);
	}

	/// <summary>
	/// Needs an exact float match, and no match also returns 0.
	/// </summary>
	public	int		GetHeightIndex(float height)
	{
		for (int index = 0; index < this.heightList.Count; index++) {
			if (height == this.heightList [index]) {
				return index;
			}
		}

		return 0;
	}
}
