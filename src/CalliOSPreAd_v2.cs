using UnityEngine; 


#if UNITY_ANDROID
#elif UNITY_IPHONE
#endif


public class CalliOSPreAd_v2 : MonoBehaviour {

	public bool printDebug=false;
	private string myProdName;
	private string myAppNativeInfos;
	private string postQuery;
	private string myPictureName;
	public GameObject GlobalVariables;

	private string myCheckUrl = "http://??????.iphone.adhost.example/games/ad/pread/check.pl";

	private string myPreADUrl = "http://??????.iphone.adhost.example/games/ad/pread/pread.pl";
	
	private string myRedirectURL =    "http://??????.iphone.adhost.example/games/ad/pread/redirect.pl";
	private string myReportAppToOpenUrl="http://www.adhost.example/games/detect.pl";
	
	private float myProportion=1.0f;
	
	public string URLpage="http://www.kauf.com";
	private Texture2D preAdImage;
	public Texture2D loadingImage;
	private string prePostAd="pread";
	public bool useOptimizer=true;
	
	public string myAppName, myAppVersion;
	private string requestedAdType;
	
	public string myBundleIdentifierIphone;
	public string myBundleVersion;
	public int myBundleVersionCode;
	
	private float calculatePosition=0.0f;
	private float rotAngle=0.0f;
	private float savedTime=0.0f;
	
	
	public	int      nextLevel;
	
	private WWWForm form;
	
	public bool premiumApp=false;
	
	private bool StopShowingPread=false;
	private bool preadAlreadyShown=false;
	
	
	private int waitFrames=0;
	
	public bool testWithWindowsEditor=false;
}
