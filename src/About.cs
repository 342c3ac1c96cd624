using UnityEngine;

/// <summary>
/// Extra facts about the app, kept on the object "About": the pre-ad script appends
/// <see cref="alltogether"/> (a "key=value&amp;key=value" query part) to the query every ad
/// request posts.
/// </summary>
public class About : MonoBehaviour
{
	public string alltogether = string.Empty;
}
