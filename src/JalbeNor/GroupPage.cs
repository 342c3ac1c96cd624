/*
 * Slides a group page toward targetPos every frame with Lerp; PrevNextButton moves targetPos, and
 * Group waits until the page settles.
 */
using UnityEngine;

namespace JalbeNor
{
	public class GroupPage : MonoBehaviour 
	{
		[System.NonSerialized]
		public Vector3 targetPos;

		//functions:
		void Start () 
		{
			Init();
		}
		
		void Init()
		{
			targetPos = transform.position;
		}
		
		void Update () 
		{
			transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * LevelManager.instance.groupPagesSpeed);
		}
	}
}
