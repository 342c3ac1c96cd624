using UnityEngine;

/// <summary>
/// The values the ad, pre-ad and optimizer scripts share across scenes. The pre-ad script
/// instantiates it as "_KC Global Variable - do not destroy" and keeps it; the others find it
/// by that name.
/// </summary>
public class GlobalVariables : MonoBehaviour
{
	public string global_app_name = string.Empty;      //!< the app name as the ad server knows it
	public string global_app_query = string.Empty;     //!< the query every ad request posts
	public string global_app_build_id = string.Empty;  //!< the bundle identifier
	public string global_postpread = string.Empty;     //!< "pread" on the first start, "postad" later
	public string global_google_ad_id = string.Empty;  //!< the advertising id
	public bool global_google_ad_limit = false;        //!< limit ad tracking
	public bool premiumApp = false;                    //!< no ads at all
	public bool optimizeAppSlow = false;               //!< the device was found slow
	public int newResolutionWidth = 0;                 //!< the lowered resolution (0 = none yet)
	public int newResolutionHeight = 0;
	public int optimizeOriginalWidth = 0;              //!< the screen size before lowering (0 = not stored)
	public int optimizeOriginalHeight = 0;
}
