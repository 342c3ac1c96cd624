// Stand-in for the Windows Phone AdMob plug-in (AdmobAd singleton, AdmobAdAgent component and its static
// events): banners always fill, unless AdmobAd.NoFill is set.
using StandIns;
using UnityEngine;

public class AdmobAd
{
	public enum BannerAdType { Universal_Banner_320x50, Universal_SmartBanner, Universal_MediumRectangle_300x250 }
	public enum AdLayout { Top_Centered, Top_Left, Top_Right, Middle_Centered, Bottom_Centered, Bottom_Left, Bottom_Right }

	/// <summary>The stand-in's switch: when true every banner load fails.</summary>
	public static bool NoFill;
	static AdmobAd instance;
	public bool Loaded, Visible;
	public BannerAdType Type;
	public AdLayout Layout;

	public static AdmobAd Instance() { return instance ?? (instance = new AdmobAd()); }

	/// <summary>Loads and shows a banner: OnReceiveAd and OnAdShown, or OnFailedToReceiveAd.</summary>
	public void LoadBannerAd(BannerAdType type, AdLayout layout)
	{
		Type = type; Layout = layout;
		Callbacks.Later(0f, delegate
		{
			if (NoFill) { Loaded = false; Callbacks.Fire(AdmobAdAgent.FailedToReceiveAd, "No fill"); return; }
			Loaded = Visible = true;
			Callbacks.Fire(AdmobAdAgent.ReceiveAd);
			Callbacks.Fire(AdmobAdAgent.AdShown);
		});
	}

	public void ShowBannerAd()
	{
		if (!Loaded) return;
		Visible = true;
		Callbacks.Later(0f, delegate { Callbacks.Fire(AdmobAdAgent.AdShown); });
	}

	public void HideBannerAd()
	{
		if (!Visible) return;
		Visible = false;
		Callbacks.Later(0f, delegate { Callbacks.Fire(AdmobAdAgent.AdHidden); });
	}

	public void RefreshBannerAd() { LoadBannerAd(Type, Layout); }
}

public class AdmobAdAgent : MonoBehaviour
{
	public delegate void OnReceiveAd_Delegate();
	public delegate void OnFailedToReceiveAd_Delegate(string err);
	public delegate void OnPresentScreen_Delegate();
	public delegate void OnDismissScreen_Delegate();
	public delegate void OnLeaveApplication_Delegate();
	public delegate void OnAdShown_Delegate();
	public delegate void OnAdHidden_Delegate();

	internal static OnReceiveAd_Delegate ReceiveAd;
	internal static OnFailedToReceiveAd_Delegate FailedToReceiveAd;
	internal static OnPresentScreen_Delegate PresentScreen;
	internal static OnDismissScreen_Delegate DismissScreen;
	internal static OnLeaveApplication_Delegate LeaveApplication;
	internal static OnAdShown_Delegate AdShown;
	internal static OnAdHidden_Delegate AdHidden;

	public static event OnReceiveAd_Delegate OnReceiveAd { add { ReceiveAd += value; } remove { ReceiveAd -= value; } }
	public static event OnFailedToReceiveAd_Delegate OnFailedToReceiveAd { add { FailedToReceiveAd += value; } remove { FailedToReceiveAd -= value; } }
	public static event OnPresentScreen_Delegate OnPresentScreen { add { PresentScreen += value; } remove { PresentScreen -= value; } }
	public static event OnDismissScreen_Delegate OnDismissScreen { add { DismissScreen += value; } remove { DismissScreen -= value; } }
	public static event OnLeaveApplication_Delegate OnLeaveApplication { add { LeaveApplication += value; } remove { LeaveApplication -= value; } }
	public static event OnAdShown_Delegate OnAdShown { add { AdShown += value; } remove { AdShown -= value; } }
	public static event OnAdHidden_Delegate OnAdHidden { add { AdHidden += value; } remove { AdHidden -= value; } }

	public string bannerAdUnitIdWindowsPhone;

	static GameObject retained;

	/// <summary>Keeps the first such object across scenes and destroys later copies (a kept one that was
	/// destroyed no longer counts).</summary>
	public static void RetainGameObject(ref bool instanceFound, GameObject gameObject, GameObject[] keepWith)
	{
		if (instanceFound && retained != null)
		{
			Destroy(gameObject);
			return;
		}
		instanceFound = true;
		retained = gameObject;
		DontDestroyOnLoad(gameObject);
		if (keepWith != null) foreach (GameObject g in keepWith) DontDestroyOnLoad(g);
	}
}
