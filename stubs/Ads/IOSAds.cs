// Stand-in for the iOS ad plug-ins: AdBinding (iAd interstitial state) and AdAdapter (the iAd banner
// component). There is no iOS here: the banner never has an ad.
using UnityEngine;

public static class AdBinding
{
	/// <summary>The stand-in's switch: when true no interstitial is loaded.</summary>
	public static bool NoFill;

	public static bool isInterstitalLoaded() { return !NoFill; }
}

/// <summary>The iAd banner component the banner manager asks with CheckAd.</summary>
public class AdAdapter : MonoBehaviour
{
	public string CheckAd() { return "adNotOK"; }
}
