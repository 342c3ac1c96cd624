using UnityEngine;
using Prime31.WinPhoneAdProxy;


/// <summary>
/// Wraps a single Windows Phone banner and keeps a string status that other scripts can poll
/// through CheckAd.
/// </summary>
public class QualatraWindowsPhoneAdapter : MonoBehaviour
{
	public string wpAdUnitId = string.Empty;
	public string wpApplicationId = string.Empty;
	
	[SerializeField]
	public WinPhoneAdHorizontalAlignment placementHoritontal;
	[SerializeField]
	public WinPhoneAdVerticalAlignment placementVertical = WinPhoneAdVerticalAlignment.Bottom;
	public int leftMargin = 0;     // Distance from given border to first ad pixel
	public int rightMargin = 0;    // Distance from given border to last ad pixel
	public int topMargin = 0;      // Distance from given border to first ad pixel
	public int bottomMargin = 0;   // Distance from given border to last ad pixel
	bool _bannerCreated;
	
	//other stuff
	public bool DebugOn = false;   //!< if true then debug messages are outputput to the console
	
	//helpers for status checks
	private bool error;            //!< error occured while loading ad
	private bool adOK;             //!< ad is loaded and display okay
	
	/// <summary>
	/// Called from Unity
	/// </summary>
	private void Start ()
	{
		if (DebugOn)
		{
			DebugStreamer.messages.Add ("start to display");
		}
		
		if (DebugOn)
		{
			Debug.Log ("creating banner");
		}
		
		// Empty ids fall back to placeholder strings, so the banner is still created but with ids
		// that must be replaced.
		if (wpAdUnitId == string.Empty)
		{
			Debug.LogWarning("NO Ad-Unit-ID FOR Windows Ads on Windows Phone FOUND!!!! - Setting id to standard id.");
			wpAdUnitId = "YOUR_AD_UNIT_ID";
		}
		
		if (wpApplicationId == string.Empty)
		{
			Debug.LogWarning("NO Application-ID FOR Windows Ads on Windows Phone FOUND!!!! - Setting id to standard id.");
			wpApplicationId = "YOUR_APPLICATION_ID";
		}
		
		//subscribe to events
		WinPhoneAd.adIsEngagedChangedEvent += (adUnitId, isEngaged) =>
		{
			Debug.Log(adUnitId + " isEngaged: " + isEngaged);
			error = false;
			adOK = true;
		};
		
		// An error overrides adOK in CheckAd until a later load, refresh or engage event clears
		// it.
		WinPhoneAd.adErrorOccurredEvent += (adUnitId, exc, code) =>
		{
			if(DebugOn)
				Debug.Log("t4-"+adUnitId + " adErrorOccurredEvent: " + exc.Message + ", code: " + code);
			error = true;
			adOK = false;
		};
		
		WinPhoneAd.adRefreshedEvent += adUnitId =>
		{
			if(DebugOn)
				Debug.Log(adUnitId + " adRefreshed");
			
			error = false;
			adOK = true;
		};
		
		WinPhoneAd.adLoadedEvent += adUnitId =>
		{
			if(DebugOn)
				Debug.Log(adUnitId + " adLoadedEvent");
			
			error = false;
			adOK = true;
		};
	}
	
	
	/** creates and displays the banner */
	public void createBanner ()
	{
		//banner was created
		_bannerCreated = true;
		
		//make instance of config class and set its properties as desired
		WinPhoneAdConfig config = new WinPhoneAdConfig
		{
			adUnitId = wpAdUnitId,
			applicationId = wpApplicationId,
			horizontalAlignment = placementHoritontal,
			verticalAlignment = placementVertical,
			width = 480,
			height = 80,
			margins = new RectOffset (leftMargin, rightMargin, topMargin, bottomMargin)
		};
		
		//create the banner, needs the configuration object as parameter
		WinPhoneAd.createAdControl (config);			
		
	}
	
	
	
	/* this is just a class for reacting to script context menu entries and to change the ad display not periodically but only in certain situations
    e.g. when player dies, you see an ad - assuming that you are not only programing for Windows Phone.
    You can control the ad display also with those functions - for comparison see C#-class with entry points
	*/
	
	/** remove the ad */
	public void RemoveAd()
	{
		error = false;
		if (_bannerCreated)
		{
			WinPhoneAd.removeAd ();
			_bannerCreated = false;
		}
	}
	
	/** show the ad */
	public void ShowAd()
	{
		adOK = false;
		error = false;
		// Each call creates a new ad control; nothing here removes an earlier one first.
		createBanner ();
	}
	
	/** refresh the ad */
	public void RefreshAd()
	{
		error = false;
		if (_bannerCreated)
		{
			// Reported as OK before the refresh result arrives; an error event can still reset it.
			adOK = true;
			WinPhoneAd.refresh ();
		}
		else
		{
			adOK = false;
			createBanner ();
		}
	}
	
	/** check the status of the ad - instance cannot be accessed outside scripts so we send a string */
	public string CheckAd()
	{
		// Error is checked first, so it wins when both flags are set.
		if (error)
			return "error";
		if (adOK)
			return "adOK";
		else
			return "adNotOK";
	}
}
