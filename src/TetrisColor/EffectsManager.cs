using UnityEngine;

/// <summary>
/// Plays the explosion effects of cleared items: a copy of the type's effect object is placed at
/// the item's position and removed after effectSeconds.
/// </summary>
public class EffectsManager : MonoBehaviour
{
    public enum EffectType {
        TntExplosion,
        ConcreteExplosion,
        ElectricExplosion,
        IceExplosion
    }

    public static EffectsManager Instance;

    public GameObject tntExplosion,
                      concreteExplosion,
                      electricExplosion,
                      iceExplosion;
    public float effectSeconds = 1f;

    void Awake() {
        Instance = this;
    }

    public void PlayEffect(EffectType type, Vector3 position) {
        GameObject prefab = concreteExplosion;
        if (EffectType.TntExplosion == type) {
            prefab = tntExplosion;
        }
        else if (EffectType.ElectricExplosion == type) {
            prefab = electricExplosion;
        }
        else if (EffectType.IceExplosion == type) {
            prefab = iceExplosion;
        }
        GameObject go = Instantiate(prefab);
        go.transform.position = position;
        Destroy(go, effectSeconds);
    }
}
