/*
 * Hands out ground sprite indices in a repeating cycle, so consecutive tiles get successive
 * sprites, while chasm tiles use sprite 0 and hide their decoration.
 */
using UnityEngine;
using Telreto.FxR;

public class TileSetterTexture : MonoBehaviour
{
	[SerializeField]
	private	int	groundIndex = 0;
	[SerializeField]
	private	int groundSpriteIndexStartsAt = 1;	// 10개의 sprite 중 index 1 부터 시작하는 10개의 sprite들을 사용한다. index 0은 훌에 쓰는 sprite이다.
	[SerializeField]
	private	int groundSpriteCount = 10;

	public	int	GroundSpriteIndexStartsAt { get { return this.groundSpriteIndexStartsAt; } }
	public	int	GroundSpriteCount { get { return this.groundSpriteCount; } }

	private	bool	isInited = false;

	void	Init()
	{
		if (this.isInited) {
			return;
		}

		this.isInited = true;
	}

	public	void	IncrementNumber()
	{
		this.Init ();

		this.groundIndex = this.GetIncrementedNumber (this.groundIndex);
	}

	/// <summary>
	/// Wraps back to the start index after the last sprite: with start 1 and count 10, index 10
	/// becomes 1 rather than 11.
	/// </summary>
	public	int		GetIncrementedNumber(int originalNumber)
	{
		int incrementedNumber = originalNumber;

		incrementedNumber++;

		if (incrementedNumber >= this.groundSpriteCount + this.groundSpriteIndexStartsAt) {
			incrementedNumber = this.groundSpriteIndexStartsAt;
		}

		return  incrementedNumber;
	}

	/// <summary>
	/// The counter advances for chasm tiles too, even though they show sprite 0.
	/// </summary>
	public	void	SetTexture(TileBehaviour tile)
	{
		this.Init ();

		if (tile.IsChasm == false) {
			tile.SetGroundSprite (this.groundIndex);
			tile.SetDeco (this.groundIndex);
		} else {
			tile.SetGroundSprite (0);	// 가운데 구멍 밑에 있는 sprite.
			tile.HideDeco();
		}

		this.IncrementNumber ();
	}

	/// <summary>
	/// Leaves the running counter untouched.
	/// </summary>
	public	void	SetTextureWithIndex(TileBehaviour tile, int index)
	{
		this.Init ();

		tile.SetGroundSprite (index);
		tile.SetDeco (index);
	}
}
