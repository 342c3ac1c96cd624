/*
 * Drives a banner ad on Windows Phone through the AdmobAd and AdmobAdAgent components and reports
 * its state as a status string. Awake writes the ad unit id into the child AdmobAdAgent. Start
 * retains the object and calls OnEnable, which subscribes this object's handlers to the agent's
 * static events. Those handlers set the error and adOK flags that CheckAd reads. ShowAd, RefreshAd
 * and RemoveAd create, show, refresh or hide the single banner through AdmobAd.Instance().
 */
using UnityEngine;

public class QualatraAdMobWindowsPhoneAdapter : MonoBehaviour
{
	public string adMobWindowsPhonePublisherId;
	
	[SerializeField]
	public AdmobAd.BannerAdType bannerFormat;
	
	private bool _bannerCreated;
	
	public bool DebugOn;
	
	private bool error;
	
	private bool adOK;
	
	[SerializeField]
	public AdmobAd.AdLayout placement = AdmobAd.AdLayout.Bottom_Centered;

	private void OnEnable()
	{
		// Removing the handlers first keeps each one subscribed only once, because OnEnable also
		// runs from Start after Unity's own call. Removing a handler that is not attached leaves
		// the event unchanged.
		this.OnDisable();
		AdmobAdAgent.OnReceiveAd += new AdmobAdAgent.OnReceiveAd_Delegate(this.OnReceiveAd);
		AdmobAdAgent.OnFailedToReceiveAd += new AdmobAdAgent.OnFailedToReceiveAd_Delegate(this.OnFailedToReceiveAd);
		AdmobAdAgent.OnPresentScreen += new AdmobAdAgent.OnPresentScreen_Delegate(this.OnPresentScreen);
		AdmobAdAgent.OnDismissScreen += new AdmobAdAgent.OnDismissScreen_Delegate(this.OnDismissScreen);
		AdmobAdAgent.OnLeaveApplication += new AdmobAdAgent.OnLeaveApplication_Delegate(this.OnLeaveApplication);
		AdmobAdAgent.OnAdShown += new AdmobAdAgent.OnAdShown_Delegate(this.OnAdShown);
		AdmobAdAgent.OnAdHidden += new AdmobAdAgent.OnAdHidden_Delegate(this.OnAdHidden);
	}
	
	private void OnDisable()
	{
		// The events are static, so without this removal a disabled or destroyed adapter would
		// keep receiving callbacks.
		AdmobAdAgent.OnReceiveAd -= new AdmobAdAgent.OnReceiveAd_Delegate(this.OnReceiveAd);
		AdmobAdAgent.OnFailedToReceiveAd -= new AdmobAdAgent.OnFailedToReceiveAd_Delegate(this.OnFailedToReceiveAd);
		AdmobAdAgent.OnPresentScreen -= new AdmobAdAgent.OnPresentScreen_Delegate(this.OnPresentScreen);
		AdmobAdAgent.OnDismissScreen -= new AdmobAdAgent.OnDismissScreen_Delegate(this.OnDismissScreen);
		AdmobAdAgent.OnLeaveApplication -= new AdmobAdAgent.OnLeaveApplication_Delegate(this.OnLeaveApplication);
		AdmobAdAgent.OnAdShown -= new AdmobAdAgent.OnAdShown_Delegate(this.OnAdShown);
		AdmobAdAgent.OnAdHidden -= new AdmobAdAgent.OnAdHidden_Delegate(this.OnAdHidden);
	}
	
	private void OnReceiveAd()
	{
		if (this.DebugOn)
		{
			Debug.Log(base.GetType().ToString() + " - OnReceiveAd() Fired.");
		}
		this.error = false;
		this.adOK = true;
	}
	
	private void OnFailedToReceiveAd(string err)
	{
		if (this.DebugOn)
		{
			Debug.Log(base.GetType().ToString() + " - OnFailedToReceiveAd() Fired. Error: " + err);
		}
		// This is the only handler that raises error. Every other event sets adOK, including
		// OnDismissScreen and OnAdHidden.
		this.error = true;
		this.adOK = false;
	}
	
	private void OnPresentScreen()
	{
		if (this.DebugOn)
		{
			Debug.Log(base.GetType().ToString() + " - OnPresentScreen() Fired.");
		}
		this.error = false;
		this.adOK = true;
	}
	
	private void OnDismissScreen()
	{
		if (this.DebugOn)
		{
			Debug.Log(base.GetType().ToString() + " - OnDismissScreen() Fired.");
		}
		this.error = false;
		this.adOK = true;
	}
	
	private void OnLeaveApplication()
	{
		if (this.DebugOn)
		{
			Debug.Log(base.GetType().ToString() + " - OnLeaveApplication() Fired.");
		}
		this.error = false;
		this.adOK = true;
	}
	
	private void OnAdShown()
	{
		if (this.DebugOn)
		{
			Debug.Log(base.GetType().ToString() + " - OnAdShown() Fired.");
		}
		this.error = false;
		this.adOK = true;
	}
	
	private void OnAdHidden()
	{
		if (this.DebugOn)
		{
			Debug.Log(base.GetType().ToString() + " - OnAdHidden() Fired.");
		}
		this.error = false;
		this.adOK = true;
	}
	
	private void Awake()
	{
		// Running in Awake gives the child agent its id before this object's Start runs. A child
		// named AdmobAdAgent that carries that component is required.
		if (this.adMobWindowsPhonePublisherId == string.Empty)
		{
			Debug.LogWarning("NO PUBLISHER ID FOR ADMOB Windows Phone FOUND!!!! - Setting id to standard id.");
			this.adMobWindowsPhonePublisherId = "ca-app-pub-0000000000000000/0000000000";
		}
		base.transform.FindChild("AdmobAdAgent").GetComponent<AdmobAdAgent>().bannerAdUnitIdWindowsPhone = this.adMobWindowsPhonePublisherId;
	}
	
	/// <summary>
	/// Because the field is static, one value is shared by every instance. It is passed by
	/// reference so that RetainGameObject can change it.
	/// </summary>
	private static bool _instanceFound = false;
	
	private void Start()
	{
		AdmobAdAgent.RetainGameObject(ref QualatraAdMobWindowsPhoneAdapter._instanceFound, base.gameObject, null);
		AdmobAd.Instance();
		if (this.DebugOn)
		{
			Debug.Log("start to display");
		}
		this.OnEnable();
	}
	
	public void createBanner()
	{
		// The flag is set before the load result arrives, and no failure handler here clears it.
		// Later ShowAd or RefreshAd calls therefore show or refresh the same banner instead of
		// loading a new one.
		this._bannerCreated = true;
		if (this.DebugOn)
		{
			Debug.Log(string.Concat(new object[]
			{
				"ADMOB create date: ",
				this.adMobWindowsPhonePublisherId,
				" - ",
				this.bannerFormat,
				" - ",
				this.placement
			}));
		}
		AdmobAd.Instance().LoadBannerAd(this.bannerFormat, this.placement);
	}
	
	public void RemoveAd()
	{
		this.error = false;
		// Hiding leaves adOK unchanged, and OnAdHidden, if it fires, also sets it to true.
		if (this._bannerCreated)
		{
			AdmobAd.Instance().HideBannerAd();
		}
	}
	
	public void ShowAd()
	{
		this.error = false;
		if (this._bannerCreated)
		{
			// adOK is set here before any event confirms the ad, and OnFailedToReceiveAd can later
			// overwrite it.
			this.adOK = true;
			AdmobAd.Instance().ShowBannerAd();
		}
		else
		{
			this.adOK = false;
			this.createBanner();
		}
	}
	
	public void RefreshAd()
	{
		this.error = false;
		// Unlike ShowAd, this asks the existing banner for a new ad instead of just showing it.
		if (this._bannerCreated)
		{
			this.adOK = true;
			AdmobAd.Instance().RefreshBannerAd();
		}
		else
		{
			this.adOK = false;
			this.createBanner();
		}
	}
	
	public string CheckAd()
	{
		// error takes precedence over adOK, so a failed load reports error until a show, refresh
		// or remove call clears the flag.
		if (this.error)
		{
			return "error";
		}
		if (this.adOK)
		{
			return "adOK";
		}
		return "adNotOK";
	}
}
