using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES-256 (CBC) for the save file: UTF-8 text in, base64 text out. The 32-byte key is the SHA-256
/// of the key string and the 16-byte IV the MD5 of the IV string.
/// </summary>
public class AES
{
	byte[] key;
	byte[] iv;

	public AES(string key, string iv)
	{
		this.key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
		this.iv = MD5.HashData(Encoding.UTF8.GetBytes(iv));
	}

	public string Encrypt(string plain)
	{
		using(Aes aes = Aes.Create())
		{
			aes.Key = key;
			return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), iv));
		}
	}

	/// <summary>
	/// Text that is not such ciphertext (plain text holds whitespace, is not base64 or does not
	/// decrypt) is returned unchanged, so a plain save that an earlier first run wrote still reads.
	/// </summary>
	public string Decrypt(string cipher)
	{
		if(cipher.IndexOfAny(new char[]{' ', '\t', '\n', '\r'}) >= 0)
			return cipher;
		try
		{
			using(Aes aes = Aes.Create())
			{
				aes.Key = key;
				return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipher), iv));
			}
		}
		catch(FormatException) { return cipher; }
		catch(CryptographicException) { return cipher; }
	}
}
