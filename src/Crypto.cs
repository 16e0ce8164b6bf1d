using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES for the saved data, keyed from a shared secret (the device identifier), and the MD5 hash
/// that detects edited save files.
/// </summary>
public static class Crypto
{
	/// <summary>
	/// Fixed salt for deriving the AES key from the shared secret.
	/// </summary>
	static readonly byte[] salt = Encoding.ASCII.GetBytes("Telreto.FxR.Crypto.Salt");
	const int KEY_ITERATIONS = 1000;
	const int KEY_SIZE = 32;
	const int BLOCK_SIZE = 16;

	static readonly object keyLock = new object();
	static string lastSecret;
	static byte[] lastKey;

	/// <summary>
	/// Encrypts the UTF-8 bytes of plainText with AES-256-CBC under a fresh random IV and returns
	/// Base64(IV + cipher text), so the same text encrypts differently each time. Null gives null.
	/// </summary>
	public static string EncryptStringAES(string plainText, string sharedSecret)
	{
		if (plainText == null)
			return null;

		using (Aes aes = Aes.Create())
		{
			aes.Key = DeriveKey(sharedSecret);
			aes.GenerateIV();

			using (MemoryStream output = new MemoryStream())
			{
				output.Write(aes.IV, 0, aes.IV.Length);
				using (CryptoStream cryptoStream = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
				{
					byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
					cryptoStream.Write(plainBytes, 0, plainBytes.Length);
					cryptoStream.FlushFinalBlock();
				}
				return Convert.ToBase64String(output.ToArray());
			}
		}
	}

	/// <summary>
	/// Reverses EncryptStringAES. Text that is not such cipher text (null, empty, plain text,
	/// damaged data or another secret's data) gives null instead of throwing; the callers read
	/// null as "nothing could be loaded".
	/// </summary>
	public static string DecryptStringAES(string cipherText, string sharedSecret)
	{
		if (string.IsNullOrEmpty(cipherText))
			return null;

		byte[] data;
		try
		{
			data = Convert.FromBase64String(cipherText);
		}
		catch (FormatException)
		{
			return null;
		}

		// The IV plus at least one whole block.
		if (data.Length < BLOCK_SIZE * 2 || data.Length % BLOCK_SIZE != 0)
			return null;

		try
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = DeriveKey(sharedSecret);
				byte[] iv = new byte[BLOCK_SIZE];
				Buffer.BlockCopy(data, 0, iv, 0, BLOCK_SIZE);
				aes.IV = iv;

				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					byte[] plainBytes = decryptor.TransformFinalBlock(data, BLOCK_SIZE, data.Length - BLOCK_SIZE);
					// Strict UTF-8, so bytes decrypted under a wrong key are rejected as well.
					return new UTF8Encoding(false, true).GetString(plainBytes);
				}
			}
		}
		catch (CryptographicException)
		{
			return null;
		}
		catch (ArgumentException)
		{
			return null;
		}
	}

	/// <summary>
	/// Lowercase hex MD5 of the UTF-8 bytes of input; null hashes like the empty string.
	/// </summary>
	public static string GetMd5Hash(string input)
	{
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input ?? string.Empty));
		StringBuilder builder = new StringBuilder(hash.Length * 2);
		for (int i = 0; i < hash.Length; i++)
		{
			builder.Append(hash[i].ToString("x2"));
		}
		return builder.ToString();
	}

	/// <summary>
	/// PBKDF2 of the secret; the last key is kept, as the game always passes the same secret.
	/// </summary>
	static byte[] DeriveKey(string sharedSecret)
	{
		string secret = sharedSecret ?? string.Empty;
		lock (keyLock)
		{
			if (lastKey == null || lastSecret != secret)
			{
				lastKey = Rfc2898DeriveBytes.Pbkdf2(secret, salt, KEY_ITERATIONS, HashAlgorithmName.SHA256, KEY_SIZE);
				lastSecret = secret;
			}
			return lastKey;
		}
	}
}
