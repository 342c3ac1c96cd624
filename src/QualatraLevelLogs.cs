/*
 * Keeps one object alive across scene loads that posts level results. makeLog starts a coroutine
 * that runs only when the device reports network reachability. It builds a form with the level as
 * "a", the group as "g" and "y" or "n" as "s", adds every key=value pair from a fixed query
 * string, and posts it. The response is awaited but not read.
 */
using UnityEngine;
using System.Collections;

public class QualatraLevelLogs : MonoBehaviour 
{
	public static QualatraLevelLogs instance;
	
	void Awake()
	{
		// The first instance stays in instance; a later copy (the scene loaded again) destroys itself.
		if(null != instance)
		{
			Destroy(gameObject);
			return;
		}
		
		instance = this;
	}
	
	void Start()
	{
		DontDestroyOnLoad(gameObject);	
	}

	public void makeLog(int currentLevel, int currentGroup, bool success)
	{
		StartCoroutine(log(currentLevel, currentGroup, success));
	}
	
	IEnumerator log(int myLevel, int myGroup, bool success)
	{
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			WWWForm form = new WWWForm();
			string global_app_query = "own_apps=com.example.Guns|com.example.OrbWarsStarBattle&app_ver=com.example.test&r_adtype=l&app_name=test&app_id=com.example.test&app_la=de&app_code=1&user_id=test&udid=test&vers_incr=89015.2&vers_rel=4.0.4&vers_sdk=15&build_board=unknown&build_brand=htc_europe&build_dev=endeavoru&build_display=IMM76D&build_fingerprint=htc_europe%2Fendeavoru%2Fendeavoru%3A4.0.4%2FIMM76D%2F89015.2%3Auser%2Frelease-keys&build_host=ABM041&build_id=IMM76D&build_model=HTC+One+X&build_product=endeavoru&build_tags=release-keys&build_time=1344347715000&build_type=user&build_user=unknown&disp_ver=2&dev_width=720&dev_height=1280&dev_density=2.0";
			string global_app_name = "qualatragameessentials";

			// CONFIG
			string myURL = "http://" + global_app_name + ".android.levellogs.example/android/ad/pread/a.pl";

			form.AddField("a", myLevel);
			form.AddField("g", myGroup);
			string mySuccessText = "n";
			if(success)
			{
				mySuccessText = "y";	
			}
			form.AddField("s", mySuccessText);
			
			// Pairs are split on '&' and then on '='; a pair with an empty key, such as one left
			// by a doubled '&', is skipped.
			string[] postArray = global_app_query.Split('&');
	        foreach(string parameter in postArray)
	        {
	            string[] parameterSplit = parameter.Split('=');
	            if(parameterSplit[0] != string.Empty)
	            {
	                form.AddField(parameterSplit[0], parameterSplit[1]);
	            }
	        }
			
			// Waits until the request completes; the result and any error are not checked.
			yield return new WWW(myURL, form);
		}
        
    }
}
