/*
 * Every frame, once the global object exists and its optimizeAppSlow flag is off, explodes this
 * object's mesh and then destroys the object.
 */
using UnityEngine;

public class KCExplode : MonoBehaviour 
{
	// Update is called once per frame
	void Update () 
	{
		if(GameObject.Find("_KC Global Variable - do not destroy") && !GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeAppSlow)
		{
			MeshExploder exploder = gameObject.GetComponent<MeshExploder>();
			exploder.Explode();

			if(gameObject)
			{
				Destroy(gameObject);
			}
		}
	}
}
