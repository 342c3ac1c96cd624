// Stand-in for the outside asset MeshExploder: Explode leaves a short-lived fragments object where the mesh stood (no renderer here).
using UnityEngine;

public class MeshExploder : MonoBehaviour
{
	public void Explode()
	{
		GameObject fragments = new GameObject(gameObject.name + " (Exploded)");
		fragments.transform.position = transform.position;
		fragments.transform.localScale = transform.lossyScale;
		Destroy(fragments, 1f);
	}
}
