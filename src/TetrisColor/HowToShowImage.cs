using UnityEngine;

/// <summary>
/// The picture a tutorial level shows over the grid: SetTexture loads the named texture through
/// Resources onto its renderer; Grid shows and hides the renderer.
/// </summary>
public class HowToShowImage : MonoBehaviour
{
    public static HowToShowImage instance;

    void Awake() {
        instance = this;
    }

    public void SetTexture(string textureName) {
        renderer.material.mainTexture = Resources.Load(textureName) as Texture2D;
    }
}
