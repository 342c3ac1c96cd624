/*
 * Component holding a new flag and group and level numbers.
 */
using UnityEngine;


public class LevelEditorHelper : MonoBehaviour
{
	public bool isNew = false;
	public int GroupID = 0;
	public int LevelNumber = 0;
}
