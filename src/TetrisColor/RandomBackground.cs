using UnityEngine;

/// <summary>
/// Puts a random one of its background textures on its renderer.
/// </summary>
public class RandomBackground : MonoBehaviour
{
    public static RandomBackground Instance;

    public Texture2D[] backgrounds;

    void Awake() {
        Instance = this;
    }

    public void SetRandomBackground() {
        renderer.material.mainTexture = backgrounds[Random.Range(0, backgrounds.Length)];
    }
}
