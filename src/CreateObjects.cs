/*
 * At start, fills the scene with yellow spheres at random spots in a unit cube, plus copies of
 * every assigned prefab, all parented to this object. Meanwhile OnGUI covers the whole screen with
 * a black texture for as long as showHidingGuiTexture is true.
 */
using UnityEngine;

public class CreateObjects : MonoBehaviour 
{
	public GameObject[] yourObjects;
	public bool generateOwnObjects = true;
	private Texture2D blackTexture;
	public float howManyDrawCalls = 30;
	public bool showHidingGuiTexture = true;
	// Use this for initialization
	void Start () 
	{
		// Create Background Texture
		blackTexture = new Texture2D(1,1);
		// One black pixel is enough, because StretchToFill stretches it over the whole screen;
		// Apply uploads the pixel change.
		blackTexture.SetPixel(0,0,Color.black);
		blackTexture.Apply();
		
		if(generateOwnObjects)
		{
			// howManyDrawCalls is a float, so 30.5 would give 31 spheres, because the loop runs
			// while i is below it.
			for(int i=0;i<howManyDrawCalls;i++){
				GameObject gm = GameObject.CreatePrimitive(PrimitiveType.Sphere);
				gm.transform.parent = transform;
				
				gm.transform.position = new Vector3(
				Random.Range(-1.0f,1.0f),
				Random.Range(-1.0f,1.0f),
				Random.Range(-1.0f,1.0f));
				
				gm.transform.localScale = new Vector3(
				Random.Range(-1.0f,1.0f),
				Random.Range(-1.0f,1.0f),
				Random.Range(-1.0f,1.0f));
		
				gm.renderer.material.color = Color.yellow;
			}
		}
		
		// generate object in the first frame. to allow the contents to load
		if(yourObjects.Length > 0)
		{
			for(int i=0;i<yourObjects.Length;i++)
			{
				if(yourObjects[i]!=null)
				{
					GameObject gm2 = Instantiate(yourObjects[i]);
					gm2.transform.parent = transform;
				}
				
			}
		}
	}
	
	public void OnGUI()
	{
		// SHOW OPAQUE BACKGROUND BEFORE CONTENT IS READY
		if(showHidingGuiTexture)
		{
			// A high depth value puts this overlay behind GUI drawn by scripts with lower depth.
			GUI.depth = 200000000;
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),blackTexture, ScaleMode.StretchToFill);
		}
	}
}
