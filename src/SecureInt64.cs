using System;

/// <summary>
/// A long kept in memory only as value XOR a per-instance random key, like SecureInt.
/// </summary>
[Serializable]
public class SecureInt64
{
	static readonly Random keySource = new Random();

	long key;
	long masked;

	public SecureInt64(long value)
	{
		key = NextKey();
		masked = value ^ key;
	}

	public long Value
	{
		get
		{
			return masked ^ key;
		}
		set
		{
			masked = value ^ key;
		}
	}

	/// <summary>
	/// Masks the same value again with a new key; Value does not change.
	/// </summary>
	public void Update()
	{
		long value = Value;
		key = NextKey();
		masked = value ^ key;
	}

	static long NextKey()
	{
		lock (keySource)
		{
			return keySource.NextInt64(long.MinValue, long.MaxValue);
		}
	}
}
