using System;

/// <summary>
/// An int kept in memory only as value XOR a per-instance random key, so the plain number is not
/// there to be found and patched. Value decodes on read and re-masks with the same key on write.
/// </summary>
[Serializable]
public class SecureInt
{
	static readonly Random keySource = new Random();

	int key;
	int masked;

	public SecureInt() : this(0)
	{
	}

	public SecureInt(int value)
	{
		key = NextKey();
		masked = value ^ key;
	}

	public int Value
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
		int value = Value;
		key = NextKey();
		masked = value ^ key;
	}

	static int NextKey()
	{
		lock (keySource)
		{
			return keySource.Next(int.MinValue, int.MaxValue);
		}
	}
}
