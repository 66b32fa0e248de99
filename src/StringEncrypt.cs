using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Reversible encryption of the save: AES with a key derived from a phrase kept in code, a random IV in
/// front of the cipher text, all in Base64.
/// </summary>
public static class StringEncrypt
{
	private const string c_strPassPhrase = "MelriNor.PlayerSave";
	private static readonly byte[] s_key = SHA256.HashData(Encoding.UTF8.GetBytes(c_strPassPhrase));

	public static string Encrypt(string plain)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = s_key;
			byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
			byte[] result = new byte[aes.IV.Length + cipher.Length];
			aes.IV.CopyTo(result, 0);
			cipher.CopyTo(result, aes.IV.Length);
			return Convert.ToBase64String(result);
		}
	}

	/// <summary>
	/// Never throws: text that is not a cipher text of Encrypt comes back unchanged, so the save loader
	/// reports it and starts a fresh save.
	/// </summary>
	public static string Decrypt(string cipher)
	{
		try
		{
			byte[] data = Convert.FromBase64String(cipher);
			using (Aes aes = Aes.Create())
			{
				aes.Key = s_key;
				int nIVLength = aes.BlockSize / 8;
				byte[] iv = new byte[nIVLength];
				Array.Copy(data, iv, nIVLength);
				byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, nIVLength, data.Length - nIVLength), iv);
				return new UTF8Encoding(false, true).GetString(plain);
			}
		}
		catch (Exception)
		{
			return cipher;
		}
	}
}
