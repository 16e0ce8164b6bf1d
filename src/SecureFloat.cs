using System;

/// <summary>
/// A float kept in memory only as its bit pattern XOR a per-instance random key, like SecureInt.
/// The bits round-trip exactly, so Value reads back the very float that was written.
/// </summary>
[Serializable]
public class SecureFloat
{
	static readonly Random keySource = new Random();

	int key;
	int masked;

	public SecureFloat(float value)
	{
		key = NextKey();
		masked = BitConverter.SingleToInt32Bits(value) ^ key;
	}

	public float Value
	{
		get
		{
			return BitConverter.Int32BitsToSingle(masked ^ key);
		}
		set
		{
			masked = BitConverter.SingleToInt32Bits(value) ^ key;
		}
	}

	/// <summary>
	/// Masks the same value again with a new key; Value does not change.
	/// </summary>
	public void Update()
	{
		int bits = masked ^ key;
		key = NextKey();
		masked = bits ^ key;
	}

	static int NextKey()
	{
		lock (keySource)
		{
			return keySource.Next(int.MinValue, int.MaxValue);
		}
	}
}
