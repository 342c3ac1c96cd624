// Stand-in for the outside effects asset's EffectSettings component: keeps the effect's target.
using UnityEngine;

public class EffectSettings : MonoBehaviour
{
	public GameObject Target;
}
