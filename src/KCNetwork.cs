/*
 * Keeps a shared cooldown: KCOffline sets a deadline 30 seconds past now, and KCOnline reports
 * true only once that deadline has passed.
 */
using UnityEngine;

public static class KCNetwork {

	static int lastTimeValueForCheck;
	
	static float KCNetworkTime = 0f;
	
	
	public static void KCOffline(){
		if(KCNetworkTime < Time.realtimeSinceStartup+30){
		KCNetworkTime = Time.realtimeSinceStartup+30;
		}
	}
	
	public static bool KCOnline() {

		if(KCNetworkTime < Time.realtimeSinceStartup){
			return true;
			
		}else{
			return false;
			
		}

    }
	

	
}
