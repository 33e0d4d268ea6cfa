using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// AES (CBC, PKCS7) with keys given as strings, Base64 and MD5 helpers. A key string becomes the
/// AES key through SHA-256 (its first keySize / 8 bytes) and the IV through MD5 (16 bytes).
/// Requests to the game server are encrypted with ENCRYPTAPIKEY and its answers decrypted with
/// DECRYPTAPIKEY; CryptDataKey protects the data stored on the device.
/// </summary>
public class FGCrypt
{
	public static readonly string ENCRYPTAPIKEY = "FGApiRequestKey";
	public static readonly string DECRYPTAPIKEY = "FGApiResponseKey";
	public static readonly string CryptDataKey = "FGCryptDataKey";

	public static byte[] AesEncrypt(byte[] data, string key, int keySize)
	{
		using (Aes aes = CreateAes(key, keySize))
		{
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				return encryptor.TransformFinalBlock(data, 0, data.Length);
			}
		}
	}

	public static byte[] AesDecrypt(byte[] data, string key, int keySize)
	{
		using (Aes aes = CreateAes(key, keySize))
		{
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				return decryptor.TransformFinalBlock(data, 0, data.Length);
			}
		}
	}

	/// <summary>
	/// UTF-8 text -> AES-256 -> Base64.
	/// </summary>
	public static string AesEncryptBase64(string text, string key)
	{
		byte[] data = Encoding.UTF8.GetBytes(text);
		return Convert.ToBase64String(AesEncrypt(data, key, 256));
	}

	/// <summary>
	/// Base64 -> AES-256 -> UTF-8 text; throws on text that is not such a cipher.
	/// </summary>
	public static string AesDecryptBase64(string base64, string key)
	{
		byte[] data = Convert.FromBase64String(base64);
		return Encoding.UTF8.GetString(AesDecrypt(data, key, 256));
	}

	public static string Base64Encrypt(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}

	/// <summary>
	/// The MD5 of the text's UTF-8 bytes as 32 lower-case hex digits.
	/// </summary>
	public static string GetMD5HashString(string text)
	{
		return GetMD5HashString(Encoding.UTF8.GetBytes(text));
	}

	public static string GetMD5HashString(byte[] data)
	{
		using (MD5 md5 = MD5.Create())
		{
			return ToHexString(md5.ComputeHash(data));
		}
	}

	public static string GetMD5HashString(FileStream stream)
	{
		using (MD5 md5 = MD5.Create())
		{
			return ToHexString(md5.ComputeHash(stream));
		}
	}

	private static Aes CreateAes(string key, int keySize)
	{
		byte[] keyBytes = Encoding.UTF8.GetBytes(key);

		byte[] aesKey = new byte[keySize / 8];
		using (SHA256 sha256 = SHA256.Create())
		{
			Array.Copy(sha256.ComputeHash(keyBytes), aesKey, aesKey.Length);
		}

		byte[] aesIV;
		using (MD5 md5 = MD5.Create())
		{
			aesIV = md5.ComputeHash(keyBytes);
		}

		Aes aes = Aes.Create();
		aes.KeySize = keySize;
		aes.Key = aesKey;
		aes.IV = aesIV;
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		return aes;
	}

	private static string ToHexString(byte[] hash)
	{
		StringBuilder sb = new StringBuilder(hash.Length * 2);
		for (int i = 0; i < hash.Length; ++i)
		{
			sb.Append(hash[i].ToString("x2"));
		}
		return sb.ToString();
	}
}
