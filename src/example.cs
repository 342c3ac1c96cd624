/*
 * A demo GUI whose two buttons ask an object named QualatraVideoAds to show a video ad, now or
 * when time allows. QualatraVideoAdFinished logs whether the video played.
 */
using UnityEngine;

public class example : MonoBehaviour {

	void OnGUI()
	{
		if(GUI.Button (new Rect(215,  525, 450, 100), "SHOW VIDEO ADS"))
		{
			if(GameObject.Find("QualatraVideoAds")!=null)
				GameObject.Find("QualatraVideoAds").SendMessage("QualatraShowVideoAd",gameObject);
		}
		if(GUI.Button (new Rect(215,  725, 450, 100), "SHOW VIDEO ADS when Time is arrived"))
		{
			if(GameObject.Find("QualatraVideoAds")!=null)
				GameObject.Find("QualatraVideoAds").SendMessage("QualatraShowVideoAdTimed",gameObject);
		}
	}

	public void QualatraVideoAdFinished(bool videoPlayStatus)
	{
		Debug.Log("I'm Back. Video Played? "+videoPlayStatus);
	}
}
