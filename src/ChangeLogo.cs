/*
 * Counts ShowtimePreLogo down by frame time. Once it reaches zero, every frame after that hides
 * PreLogo and shows PostLogo if one is assigned.
 */
using UnityEngine;

public class ChangeLogo : MonoBehaviour {

	public GameObject PreLogo;
	public GameObject PostLogo;
	public float ShowtimePreLogo = 2.0f;
	
	
	// Update is called once per frame
	void Update () 
	{
		ShowtimePreLogo -= Time.deltaTime;
		if(ShowtimePreLogo<=0f)
		{
			PreLogo.SetActive(false);
			if(PostLogo)
			{
				PostLogo.SetActive(true);
			}
		}
	}
}
