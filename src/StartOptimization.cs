using UnityEngine;

public class StartOptimization : MonoBehaviour {

	public bool startOnAwake = false;
	public bool startOnStart = true;

	/// <summary>
	/// The flags pick whether Awake, Start or both call the check; after the first slow result,
	/// optimizeAppSlow makes repeat calls do nothing unless a test flag is set.
	/// </summary>
	void Awake () {
		if(startOnAwake)
			GameObject.Find("Optimize Screen Resolution").GetComponent<OptimizeScreen>().optimizeScreenResolutionNow();
	}
	
	void Start () {
		if(startOnStart)
			GameObject.Find("Optimize Screen Resolution").GetComponent<OptimizeScreen>().optimizeScreenResolutionNow();
	}
}
