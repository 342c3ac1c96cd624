using UnityEngine;

namespace GalneNex{
/// <summary>
/// Plays the looping music of its object ("Qualatra Music") while stopSoundFromOptions is off;
/// the music check box switches that flag and saves MusicActive (0 = off).
/// </summary>
public class MusicController : MonoBehaviour
{
	public static MusicController instance;
	
	public bool stopSoundFromOptions;
	
	void Awake()
	{
		instance = this;
		
		// A saved 0 from the music check box starts the music stopped.
		stopSoundFromOptions = UnityEngine.PlayerPrefs.GetInt("MusicActive", 1) == 0;
		audio.loop = true;
	}
	
	void Update()
	{
		if(stopSoundFromOptions)
		{
			if(audio.isPlaying)
				audio.Stop();
		}
		else if(!audio.isPlaying)
		{
			audio.Play();
		}
	}
}
}
