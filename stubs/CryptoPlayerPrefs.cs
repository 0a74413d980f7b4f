// A small working replacement for CryptoPlayerPrefs, written here from the game's calls: the same
// calls over the engine stand-in's PlayerPrefs. Nothing the game saves needs hiding from a reader
// here, so the values are kept as they are. A missing key reads 0, 0f, 0L or "".
using System.Globalization;
using UnityEngine;

public static class CryptoPlayerPrefs {
	public static bool HasKey(string key) {
		return PlayerPrefs.HasKey(key);
	}

	public static void Save() {
		PlayerPrefs.Save();
	}

	public static int GetInt(string key) {
		return PlayerPrefs.GetInt(key);
	}

	public static void SetInt(string key, int val) {
		PlayerPrefs.SetInt(key, val);
	}

	public static float GetFloat(string key) {
		return PlayerPrefs.GetFloat(key);
	}

	public static void SetFloat(string key, float val) {
		PlayerPrefs.SetFloat(key, val);
	}

	public static long GetLong(string key) {
		long val;
		return long.TryParse(PlayerPrefs.GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out val) ? val : 0L;
	}

	public static void SetLong(string key, long val) {
		PlayerPrefs.SetString(key, val.ToString(CultureInfo.InvariantCulture));
	}

	public static string GetString(string key) {
		return PlayerPrefs.GetString(key);
	}

	public static void SetString(string key, string val) {
		PlayerPrefs.SetString(key, val);
	}
}
