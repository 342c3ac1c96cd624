/*
 * Gives the game one static access point to the CylaLia preference store, which the check-box
 * buttons use for their saved states. Getters pass defValue to the store, and OnApplicationQuit
 * saves once more on exit.
 */
using UnityEngine;
using CylaLia;

namespace GalneNex{
/// <summary>
/// Static wrappers around the CylaLia PlayerPrefs; every setter saves at once.
/// </summary>
public class EntryPage : MonoBehaviour
{
	/// <summary>
	/// Awake sets this to the latest EntryPage, but the static methods never read it, so they work
	/// without an instance.
	/// </summary>
	public static EntryPage instance;
	
	void Awake()
	{
		instance = this;
	}
	
	public static int GetInt(string name, int defValue)
	{
		return CylaLia.PlayerPrefs.GetInt(name, defValue);
	}
	
	public static void SetInt(string name, int val)
	{
		CylaLia.PlayerPrefs.SetInt(name, val);
		CylaLia.PlayerPrefs.Save();
	}
	
	public static bool GetBool(string name, bool defValue)
	{
		return CylaLia.PlayerPrefs.GetBool(name, defValue);
	}
	
	public static void SetBool(string name, bool val)
	{
		CylaLia.PlayerPrefs.SetBool(name, val);
		CylaLia.PlayerPrefs.Save();
	}
	
	public static float GetFloat(string name, float defValue)
	{
		return CylaLia.PlayerPrefs.GetFloat(name, defValue);
	}
	
	public static void SetFloat(string name, float val)
	{
		CylaLia.PlayerPrefs.SetFloat(name, val);
		CylaLia.PlayerPrefs.Save();
	}
	
	public static string GetString(string name, string defValue)
	{
		return CylaLia.PlayerPrefs.GetString(name, defValue);
	}
	
	public static void SetString(string name, string val)
	{
		CylaLia.PlayerPrefs.SetString(name, val);
		CylaLia.PlayerPrefs.Save();
	}
	
	public void OnApplicationQuit()
	{
		CylaLia.PlayerPrefs.Save();
	}

}
}
