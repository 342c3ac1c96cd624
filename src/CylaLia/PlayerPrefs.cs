/*
 * Passes each get, set and save straight to the engine's PlayerPrefs, so entries written here are
 * the same ones read through UnityEngine.PlayerPrefs directly, as MusicController reads
 * MusicActive.
 */
using UnityEngine;

namespace CylaLia
{
	/// <summary>
	/// Static wrapper over the engine's PlayerPrefs with the same keys; bools are stored as 1/0.
	/// </summary>
	public static class PlayerPrefs
	{
		/// <summary>
		/// A key never written reads as 0.
		/// </summary>
		public static int GetInt(string name)
		{
			return UnityEngine.PlayerPrefs.GetInt(name, 0);
		}

		public static int GetInt(string name, int defValue)
		{
			return UnityEngine.PlayerPrefs.GetInt(name, defValue);
		}

		public static void SetInt(string name, int val)
		{
			UnityEngine.PlayerPrefs.SetInt(name, val);
		}

		/// <summary>
		/// Any nonzero stored int reads as true; with nothing stored, the default is turned into 1
		/// or 0 first and comes back unchanged.
		/// </summary>
		public static bool GetBool(string name, bool defValue)
		{
			return UnityEngine.PlayerPrefs.GetInt(name, defValue ? 1 : 0) != 0;
		}

		public static void SetBool(string name, bool val)
		{
			UnityEngine.PlayerPrefs.SetInt(name, val ? 1 : 0);
		}

		public static float GetFloat(string name, float defValue)
		{
			return UnityEngine.PlayerPrefs.GetFloat(name, defValue);
		}

		public static void SetFloat(string name, float val)
		{
			UnityEngine.PlayerPrefs.SetFloat(name, val);
		}

		public static string GetString(string name, string defValue)
		{
			return UnityEngine.PlayerPrefs.GetString(name, defValue);
		}

		public static void SetString(string name, string val)
		{
			UnityEngine.PlayerPrefs.SetString(name, val);
		}

		/// <summary>
		/// LevelManager's setters and LevelCompleted.Awake call this after their writes.
		/// </summary>
		public static void Save()
		{
			UnityEngine.PlayerPrefs.Save();
		}
	}
}
