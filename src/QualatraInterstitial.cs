using UnityEngine;
using System.IO;
using System.Collections;

/// <summary>
/// Fetches an interstitial description from a server, caches its landscape and portrait images in
/// persistentDataPath, and after showKcInterstitial draws them full screen with a spinning zoom-in.
/// </summary>
public class qualatraInterstitial : MonoBehaviour {

	public bool autoRotateScreenOrientation;
	private bool readyToShow;
	private Texture2D ImagePortrait;
	private Texture2D ImageLandscape;
	public string isReady = string.Empty;
	private float sizeInterstitial;
	private bool started;
	private float myProportion;
	private string myInterstitialUrlAndroid = "http://§§§.android.adserver.example/android/ad/interstitial/interstitial_unity.pl";
	private string myRedirectURLAndroid = "http://§§§.android.adserver.example/android/ad/interstitial/interstitial_redirect_unity.pl";
	private string myInterstitialUrlIos = "http://§§§.iphone.adserver.example/games/ad/interstitial/interstitial.pl";
	private string myRedirectURLIos = "http://§§§.iphone.adserver.example/games/ad/interstitial/interstitial_redirect.pl";
	private string myInterstitialUrlWindowsPhone = "http://§§§.wp.adserver.example/games/wp/ad/interstitial/interstitial.pl";
	private string myRedirectURLWindowsPhone = "http://§§§.wp.adserver.example/games/wp/ad/interstitial/interstitial_redirect.pl";
	private string myInterstitialUrl;
	private string myRedirectURL;
	[HideInInspector]
	public string myRedirectFilename;
	public bool interstitialActive;
	public int setToFront = -999995;
	public GameObject GlobalVariables;
	private float rotAngle;
	private float savedTime;
	private bool premiumApp;
	public GUIStyle myGuiStyle;

	private System.Collections.IEnumerator getIntersticials()
	{
		int timeout;
		// Each loop waits a frame at a time; timeout only counts down and is never tested, so
		// there is no limit on the wait.
		for(timeout= 0; !GameObject.Find("_KC Global Variable - do not destroy"); timeout--)
		{
			yield return new WaitForEndOfFrame();	
		}
		for(timeout= 0; GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_name==string.Empty; timeout--)
		{
			yield return new WaitForEndOfFrame();	
		}
		
		for(timeout= 0; GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query==string.Empty; timeout--)
		{
			yield return new WaitForEndOfFrame();	
		}

		// GET Values in a URL Image and Image Name
		string myAppName = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_name;
		// Replaces §§§ in the stored fields, so on a later run no §§§ is left and they stay as
		// they are.
		myRedirectURL = myRedirectURL.Replace("§§§",myAppName);
		myInterstitialUrl = myInterstitialUrl.Replace("§§§",myAppName);
		
		// GET query String and SPLIT it to parameters
		string postQuery = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query;
		WWWForm form = new WWWForm();
		// "a=1&b=2" becomes fields a and b. An empty piece is skipped, a piece without '=' throws
		// on parameterSplit[1], and text after a second '=' is dropped.
		string[] postArray = postQuery.Split("&"[0]);
		foreach(string parameter in postArray)
		{
			string[] parameterSplit = parameter.Split("="[0]);
			if(parameterSplit[0]!=string.Empty)
			{
				form.AddField(parameterSplit[0],parameterSplit[1]);	
			}
		}
		
		// Premium is detected from this GameObject's name.
		if(name.Contains("IOS Premium") || name.Contains("WP Premium") || name.Contains("Android Premium"))
		{
			form.AddField("spottype","p");	
		}

		// FORCE pre
		form.AddField("pl","y");	
		
		// START the Web-class to get the values		
		QualatraWeb.KCWeb myWeb;
		myWeb = QualatraWeb.KCWeb.Instance; //Singleton in ersten Scene rufen damit er während der Scene-wechsel alive bleibt
				
		// GET THE URL PAGE
		myWeb.retrieveText(myInterstitialUrl,form,2f,5f,true);

		// WAIT UNTIL TIMEOUT OR RESULT
		while (!myWeb.status)
			yield return null;
		
		if (myWeb.error==null)
		{
			string myNewURL = myWeb.textResult;
			
			// Fields are '§'-separated: 0 is the file name, 2 the portrait image address, 4 the
			// landscape one; 1 and 3 are not read.
			string[] splitArray = myNewURL.Split(new char[] { '§' });
			if(splitArray.Length < 5)
			{
				// no ad in the reply (empty or an error text)
				myWeb.destroyInstance();
				yield break;
			}
			string filename = splitArray[0];
			string portrait = splitArray[2];
			string landscape = splitArray[4];
			// Released after parsing, before the image downloads ask for Instance again.
			myWeb.destroyInstance();

			// Stops if the file name would resolve outside persistentDataPath, for example through
			// "../", before any file is read or written.
			if(!IsInsideFolder(Application.persistentDataPath, Path.Combine(Application.persistentDataPath, filename + "_landscape.jpg")) || !IsInsideFolder(Application.persistentDataPath, Path.Combine(Application.persistentDataPath, filename + ".jpg")))
			{
				yield break;
			}

			// With autoRotateScreenOrientation, AutoRotation or Unknown both images are loaded;
			// otherwise only the one for the current orientation.
			if(autoRotateScreenOrientation || Screen.orientation==ScreenOrientation.LandscapeLeft || Screen.orientation==ScreenOrientation.Landscape || Screen.orientation==ScreenOrientation.LandscapeRight || Screen.orientation==ScreenOrientation.AutoRotation || Screen.orientation==ScreenOrientation.Unknown)
			{
				
				// CHECK IF FILE EXISTS
				// Android: /data/data/app.package/files/filename
				// iOS: /var/mobile/Containers/Data/Application/***.APPID.***/Documents/filename
				string myPath = Path.Combine(Application.persistentDataPath, filename + "_landscape.jpg");
				// A cached file is reused without downloading, so a new image under the same file
				// name is not fetched.
				if(!System.IO.File.Exists(myPath))
				{
					// get The Image
					QualatraWeb.KCWeb myWeb2;
					myWeb2 = QualatraWeb.KCWeb.Instance; //Singleton in ersten Scene rufen damit er während der Scene-wechsel alive bleibt
					
					// GET THE URL PAGE
					myWeb2.retrieveBinary(landscape,form,4f,15f,true);
					
					// WAIT UNTIL TIMEOUT OR RESULT
					while (!myWeb2.status)
						yield return null;
					
					// CHECK IF Resulted or Timed Out
					if (myWeb2.error==null)
					{
						// Write into Storage; a failed write leaves no partial file
						try
						{
							File.WriteAllBytes(myPath, myWeb2.bytesResult);
						} catch(IOException)
						{
							// Removes a partly written file; isReady is still set and the texture
							// still loads from the downloaded bytes.
							File.Delete(myPath);
						}
												
						// Signal Interstitial is Ready
						isReady = filename;
						
						// Load the new image
						ImageLandscape = new Texture2D(4, 4);
						ImageLandscape.LoadImage(myWeb2.bytesResult);
					}
					myWeb2.destroyInstance();
				} else
				{
					// Load the existing file
					FileStream fs = File.OpenRead(myPath);
					byte[] readedFile = new byte[fs.Length];
					fs.Read(readedFile,0,(int)fs.Length);
					fs.Close();
				
					// Load the file image
					ImageLandscape = new Texture2D(4, 4);
					ImageLandscape.LoadImage(readedFile);
					
					// Signal Interstitial is Ready
					isReady = filename;
				}
			}
			
			if(autoRotateScreenOrientation || Screen.orientation==ScreenOrientation.Portrait || Screen.orientation==ScreenOrientation.PortraitUpsideDown || Screen.orientation==ScreenOrientation.AutoRotation || Screen.orientation==ScreenOrientation.Unknown)
			{
				// CHECK IF FILE EXISTS
				// Android: /data/data/app.package/files/filename
				// iOS: /var/mobile/Containers/Data/Application/***.APPID.***/Documents/filename
				string myPath = Path.Combine(Application.persistentDataPath, filename + ".jpg");
				
				if(!System.IO.File.Exists(myPath))
				{
					// get The Image
					QualatraWeb.KCWeb myWeb2;
					myWeb2 = QualatraWeb.KCWeb.Instance; //Singleton in ersten Scene rufen damit er während der Scene-wechsel alive bleibt
					
					// GET THE URL PAGE
					myWeb2.retrieveBinary(portrait,form,4f,15f,true);
					
					// WAIT UNTIL TIMEOUT OR RESULT
					while (!myWeb2.status)
						yield return null;
					
					// CHECK IF Resulted or Timed Out
					if (myWeb2.error==null)
					{
						// Write into Storage; a failed write leaves no partial file
						try
						{
							File.WriteAllBytes(myPath, myWeb2.bytesResult);
						} catch(IOException)
						{
							File.Delete(myPath);
						}
												
						// Signal Interstitial is Ready
						isReady = filename;
						
						// Store into ImagePortrait
						ImagePortrait = new Texture2D(4, 4);
						ImagePortrait.LoadImage(myWeb2.bytesResult);
					}
					myWeb2.destroyInstance();
				} else
				{
					// Load the existing file
					FileStream fs = File.OpenRead(myPath);
					byte[] readedFile = new byte[fs.Length];
					fs.Read(readedFile,0,(int)fs.Length);
					fs.Close();
				
					// Store into ImagePortrait
					ImagePortrait = new Texture2D(4, 4);
					ImagePortrait.LoadImage(readedFile);
					
					// Signal Interstitial is Ready
					isReady = filename;
				}
			}

		} else
		{
			myWeb.destroyInstance();
		}
	}
	
	
	private static bool IsInsideFolder(string baseFolder, string path)
	{
		// The trailing separator keeps "/a/files" from matching "/a/files2/x"; the comparison is
		// ordinal and case-sensitive.
		string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
		if(!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			fullBase += Path.DirectorySeparatorChar;
		}
		return Path.GetFullPath(path).StartsWith(fullBase, System.StringComparison.Ordinal);
	}
	
	// Bei jedem Öffnen der App wird der Interstitial neu abgeholt
	public void OnApplicationPause(bool pauseStatus)
	{
		// Only a resume while an interstitial is showing hides it, starts a new fetch and notifies
		// AdPlayer; myRedirectURL stays null until Update picks the platform URLs.
		if(!pauseStatus)
		{
			if(myRedirectURL!=null)
			{
				if(readyToShow==true)
				{
					readyToShow = false;
					StartCoroutine(getIntersticials());
					
					// The parent must carry an AdPlayer; with no parent this throws.
					transform.parent.gameObject.GetComponent<AdPlayer>().QualatraInterstitial();
				}
			}
		}
	}
	
	// Use this for initialization
	void Update()
	{
		// Runs once, on the first frame interstitialActive is true.
		if(!started && interstitialActive)
		{
			started = true;
			
			// ONLY ONE OBJECT!!!
			Object[] objs = FindObjectsOfType(GetType());
			// started is set before this check, so when several instances start, the first to
			// reach it stays and later ones destroy themselves.
			if (System.Array.Exists(objs, o => o != this && ((qualatraInterstitial)o).started))
			{
				// if there are two or more... remove the additonal ones (the one already started stays)
				Destroy(gameObject);
				return;
			}
			
			// ADD HERE PLATFORM/CUSTOMER DEPENDANT URL Strings
			myInterstitialUrl = myInterstitialUrlAndroid;
			myRedirectURL = myRedirectURLAndroid;
			if(Application.platform==RuntimePlatform.Android)
			{
				myInterstitialUrl = myInterstitialUrlAndroid;
				myRedirectURL = myRedirectURLAndroid;
			} else if(Application.platform==RuntimePlatform.IPhonePlayer)
			{
				myInterstitialUrl = myInterstitialUrlIos;
				myRedirectURL = myRedirectURLIos;
			}else if(Application.platform==RuntimePlatform.WP8Player)
			{
				myInterstitialUrl = myInterstitialUrlWindowsPhone;
				myRedirectURL = myRedirectURLWindowsPhone;
			}

			
			if(GameObject.Find("_KC Global Variable - do not destroy"))
			{
				// A premium app turns interstitialActive off, so no fetch starts; OnGUI also
				// checks premiumApp.
				premiumApp = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().premiumApp;
				if(premiumApp)
				{
					interstitialActive = false;
				}
			}
			
			if(interstitialActive)
			{
				StartCoroutine(getIntersticials());	
			}
		}
	}
	
	public void showKcInterstitial()
	{
		// Does nothing until a fetch has finished; clearing isReady means each fetched ad is shown
		// once.
		if(isReady!=string.Empty)
		{
			readyToShow = true;
			myRedirectFilename = isReady;
			isReady = string.Empty;
			// The zoom starts at 1/1000 of full size.
			sizeInterstitial = 1000f;
			savedTime = 0f;
			rotAngle = 0f;
		}
	}
	

	void OnGUI()
	{
		if(readyToShow && !premiumApp)
		{
			GUI.depth = setToFront;
			
			// MAINTAIN ORIGINAL MATRIX
			Matrix4x4 svMatrix = GUI.matrix;
		
			float iHeigth = 0f;
			float iWidth = 0f;
		
			// && binds tighter than ||, so a missing portrait image alone selects landscape, even
			// on a portrait screen.
			if(((Screen.orientation == ScreenOrientation.AutoRotation || Screen.orientation==ScreenOrientation.Unknown) && Screen.width>Screen.height || (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation==ScreenOrientation.Landscape || Screen.orientation==ScreenOrientation.LandscapeRight)) && ImageLandscape != null || ImagePortrait == null)
			{
				iHeigth = ImageLandscape.height;
				iWidth = ImageLandscape.width;
			} else
			{
				iHeigth = ImagePortrait.height;
				iWidth = ImagePortrait.width;
			}
				
			// This scale only sizes the close button. Example: 1080x1920 with a 720x1280 image
			// gives 1.5, a 90 px button.
			float proportionHeight = Screen.height / iHeigth;
			float proportionWidth  = Screen.width / iWidth;
			
			if(proportionHeight<proportionWidth)
			{
				myProportion = proportionHeight;
			} else
			{
				myProportion = proportionWidth;
			}
			
			GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);	
			GUI.Box(new Rect(0,0,Screen.width,Screen.height),string.Empty);
			
			
			// Every 0.03 s: turn 25 degrees and divide the size by 1.2. From 1000 it takes 38
			// steps, at least 1.14 s, to reach 1.
			if(savedTime<Time.realtimeSinceStartup)
			{
				rotAngle =rotAngle +  25;
				if(rotAngle>=360f)
				{
					rotAngle = 0f;
				}

				savedTime = Time.realtimeSinceStartup+0.03f;
				sizeInterstitial = sizeInterstitial/1.2f;
				
				if(sizeInterstitial<=1f)
				{
					sizeInterstitial = 1f;
					// This value also marks the finished zoom tested below; both places must use
					// the same number.
					savedTime = 1000000000000f;
					rotAngle = 0f;
				}
			}
			
			Vector2 pivot = new Vector2(Screen.width/2, Screen.height/2);
			
			GUIUtility.RotateAroundPivot(rotAngle, pivot);
			
			GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			// The screen divided by sizeInterstitial, shrunk 10% and shifted 5% to stay centred.
			// At size 1 on a 1080 px width: x = 54, width = 972.
			Rect myRect = new Rect(Screen.width/2f-(Screen.width/sizeInterstitial/2)+((Screen.width/sizeInterstitial/2)/100*10), Screen.height/2f-(Screen.height/sizeInterstitial/2)+((Screen.height/sizeInterstitial/2)/100*10), (Screen.width/sizeInterstitial)-((Screen.width/sizeInterstitial)/100*10), (Screen.height/sizeInterstitial)-((Screen.height/sizeInterstitial)/100*10));
			
			// LANDSCAPE triggered?
			if(((Screen.orientation == ScreenOrientation.AutoRotation || Screen.orientation==ScreenOrientation.Unknown) && Screen.width>Screen.height || (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation==ScreenOrientation.Landscape || Screen.orientation==ScreenOrientation.LandscapeRight)) && ImageLandscape != null || ImagePortrait == null)
			{
				GUI.DrawTexture(myRect, ImageLandscape, ScaleMode.ScaleToFit, false);
			} else // PORTRAIT!!!
			{
				GUI.DrawTexture(myRect, ImagePortrait, ScaleMode.ScaleToFit, false);
			}
			
			if(savedTime==1000000000000f)
			{
				// CLOSE
				bool setActive = false;
				GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				// The top-right button or a released Escape key closes the ad and starts the next
				// fetch.
				if(GUI.Button(new Rect(Screen.width-60f*myProportion,0,60f*myProportion,60f*myProportion),string.Empty, myGuiStyle) || Input.GetKeyUp(KeyCode.Escape))
				{
					readyToShow = false;
				StartCoroutine(getIntersticials());
					setActive = true;
					transform.parent.gameObject.GetComponent<AdPlayer>().QualatraInterstitial();
				}
				
				// REDIRECT ON PAGE CLICK
				GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
				if(GUI.Button(new Rect(0,0,Screen.width,Screen.height),string.Empty) && setActive==false)
				{
					StartCoroutine(getRedirect(myRedirectURL,myRedirectFilename));
				}
			} // INTERSTITIAL SHOWN AND READY TO INTERACT
			GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            
			// REINSTATE MATRIX
			GUI.matrix = svMatrix;
		}
	}
	
	
	private System.Collections.IEnumerator getRedirect(string url, string query)
	{
		// Format query String
		query = query.Replace("_landscape",string.Empty);
		// Any "_landscape" is removed and the name is appended as the raw query, so "abc" gives
		// url?abc.
		url = url + "?" + query;
		
		// GET query String and SPLIT it to parameters
		string postQuery = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query;
		WWWForm form2 = new WWWForm();
		string[] postArray = postQuery.Split("&"[0]);
		foreach(string parameter in postArray)
		{
			string[] parameterSplit = parameter.Split("="[0]);
			if(parameterSplit[0]!=string.Empty)
			{
				form2.AddField(parameterSplit[0],parameterSplit[1]);	
			}
		}		
		
		// START the Web-class to get the redirect URL
		QualatraWeb.KCWeb myWeb;
		myWeb = QualatraWeb.KCWeb.Instance; //Singleton in ersten Scene rufen damit er während der Scene-wechsel alive bleibt
				
		// FORCE pre
		form2.AddField("pl","y");
		// DEBUGGER
		form2.AddField("qualatraadid",query);
		
		// GET THE REDIRECT URL PAGE
		myWeb.retrieveText(url,form2,2f,7f,true);

		// WAIT UNTIL TIMEOUT OR RESULT
		while (!myWeb.status)
			yield return null;
		
		if (myWeb.error==null)
		{
			string myNewURL = myWeb.textResult;
			// The reply text is opened as a URL after "/?" is turned into "?".
			Application.OpenURL(myNewURL.Replace("/?", "?"));
		}
		// Runs whether or not the request failed.
		myWeb.destroyInstance();
	}
}
