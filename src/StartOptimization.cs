using UnityEngine;

public class StartOptimization : MonoBehaviour {

	public bool startOnAwake = false;
	public bool startOnStart = true;

	/// <summary>
	/// Both Awake and Start call the check when the flags are ignored; after the first slow result,
	/// optimizeAppSlow makes repeat calls do nothing unless a test flag is set.
	/// </summary>
	void Awake () {
		GameObject.Find("Optimize Screen Resolution").GetComponent<OptimizeScreen>().optimizeScreenResolutionNow();
	}
	
	void Start () {
		GameObject.Find("Optimize Screen Resolution").GetComponent<OptimizeScreen>().optimizeScreenResolutionNow();
	}
}
