// Stand-in for the ZPlayerPrefs script: PlayerPrefs with keys and values encrypted under a key derived from Initialize's password and salt.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ZPlayerPrefs
{
	static byte[] s_AesKey, s_IvKey;

	// PBKDF2 gives 64 bytes: the AES-256 key and a key for the IVs. Prefs written under another password
	// or salt have other stored key names, so they read as missing.
	public static void Initialize(string newPassword, string newSalt)
	{
		byte[] derived = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(newPassword), Encoding.UTF8.GetBytes(newSalt), 10000, HashAlgorithmName.SHA256, 64);
		s_AesKey = derived[..32];
		s_IvKey = derived[32..];
	}

	public static bool HasKey(string key) { return PlayerPrefs.HasKey(Encrypt(key)); }

	public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
	public static int GetInt(string key) { string s = GetString(key); return s == null ? 0 : int.Parse(s, CultureInfo.InvariantCulture); }

	public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", CultureInfo.InvariantCulture)); }
	public static float GetFloat(string key) { string s = GetString(key); return s == null ? 0f : float.Parse(s, CultureInfo.InvariantCulture); }

	public static void Save() { PlayerPrefs.Save(); }

	static void SetString(string key, string value) { PlayerPrefs.SetString(Encrypt(key), Encrypt(value)); }

	static string GetString(string key)
	{
		string stored = Encrypt(key);
		return PlayerPrefs.HasKey(stored) ? Decrypt(PlayerPrefs.GetString(stored)) : null;
	}

	// AES-CBC with the IV taken from an HMAC of the text, so the same text always gives the same
	// base64 string (a key name maps to one stored key). The IV is stored in front of the cipher text.
	static string Encrypt(string text)
	{
		if (s_AesKey == null) throw new InvalidOperationException("ZPlayerPrefs.Initialize must be called first.");
		byte[] plain = Encoding.UTF8.GetBytes(text);
		byte[] iv = HMACSHA256.HashData(s_IvKey, plain)[..16];
		using (Aes aes = Aes.Create())
		{
			aes.Key = s_AesKey;
			byte[] cipher = aes.EncryptCbc(plain, iv);
			byte[] stored = new byte[16 + cipher.Length];
			iv.CopyTo(stored, 0);
			cipher.CopyTo(stored, 16);
			return Convert.ToBase64String(stored);
		}
	}

	static string Decrypt(string stored)
	{
		byte[] data = Convert.FromBase64String(stored);
		using (Aes aes = Aes.Create())
		{
			aes.Key = s_AesKey;
			return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
		}
	}
}
