// A small working replacement for CryptoPlayerPrefs, written here from the game's calls: the same
// calls over the engine stand-in's PlayerPrefs, with each name and value kept encrypted (AES), so a
// reader of the save sees neither. An entry that does not decrypt, or was changed by hand, reads as
// missing, like a key never set: 0, 0f, 0L or "".
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class CryptoPlayerPrefs {
	const int NONCE_SIZE = 12;
	const int TAG_SIZE = 16;

	static readonly byte[] _key = SHA256.HashData(Encoding.UTF8.GetBytes("CryptoPlayerPrefs"));

	/// <summary>A name is always saved under the same encrypted name, so it can be found again.</summary>
	static string SavedName(string key) {
		using (Aes aes = Aes.Create()) {
			aes.Key = _key;
			return Convert.ToBase64String(aes.EncryptEcb(Encoding.UTF8.GetBytes(key), PaddingMode.PKCS7));
		}
	}

	/// <summary>Null when the name has no entry, or its entry does not decrypt as the value saved under that name.</summary>
	static string Get(string key) {
		string saved = PlayerPrefs.GetString(SavedName(key), null);
		if (saved == null) {
			return null;
		}
		try {
			byte[] bytes = Convert.FromBase64String(saved);
			byte[] val = new byte[bytes.Length - NONCE_SIZE - TAG_SIZE];
			using (AesGcm aes = new AesGcm(_key, TAG_SIZE)) {
				aes.Decrypt(bytes.AsSpan(0, NONCE_SIZE), bytes.AsSpan(NONCE_SIZE + TAG_SIZE), bytes.AsSpan(NONCE_SIZE, TAG_SIZE), val, Encoding.UTF8.GetBytes(key));
			}
			return Encoding.UTF8.GetString(val);
		}
		catch (Exception e) when (e is FormatException || e is OverflowException || e is CryptographicException) {
			return null;
		}
	}

	static void Set(string key, string val) {
		byte[] plain = Encoding.UTF8.GetBytes(val);
		byte[] bytes = new byte[NONCE_SIZE + TAG_SIZE + plain.Length];
		RandomNumberGenerator.Fill(bytes.AsSpan(0, NONCE_SIZE));
		using (AesGcm aes = new AesGcm(_key, TAG_SIZE)) {
			aes.Encrypt(bytes.AsSpan(0, NONCE_SIZE), plain, bytes.AsSpan(NONCE_SIZE + TAG_SIZE), bytes.AsSpan(NONCE_SIZE, TAG_SIZE), Encoding.UTF8.GetBytes(key));
		}
		PlayerPrefs.SetString(SavedName(key), Convert.ToBase64String(bytes));
	}

	public static bool HasKey(string key) {
		return Get(key) != null;
	}

	public static void Save() {
		PlayerPrefs.Save();
	}

	public static int GetInt(string key) {
		int val;
		return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out val) ? val : 0;
	}

	public static void SetInt(string key, int val) {
		Set(key, val.ToString(CultureInfo.InvariantCulture));
	}

	public static float GetFloat(string key) {
		float val;
		return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out val) ? val : 0f;
	}

	public static void SetFloat(string key, float val) {
		Set(key, val.ToString("R", CultureInfo.InvariantCulture));
	}

	public static long GetLong(string key) {
		long val;
		return long.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out val) ? val : 0L;
	}

	public static void SetLong(string key, long val) {
		Set(key, val.ToString(CultureInfo.InvariantCulture));
	}

	public static string GetString(string key) {
		return Get(key) ?? "";
	}

	public static void SetString(string key, string val) {
		Set(key, val);
	}
}
