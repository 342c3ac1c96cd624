/*
 * Keeps this GameObject alive across scene loads by calling DontDestroyOnLoad.
 */
using UnityEngine;

public class JustTestInMobi : MonoBehaviour
{


    #region MonoBehaviour Member Functions


    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }
	
	#endregion
}
