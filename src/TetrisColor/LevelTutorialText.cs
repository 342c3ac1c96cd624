/*
 * Keeps the tutorial hint phrases as public strings behind a static handle, so other code reads
 * them without a scene reference.
 */
using UnityEngine;

/// <summary>
/// The hint texts of the tutorial levels, read by Grid.
/// </summary>
public class LevelTutorialText : MonoBehaviour
{
    /// <summary>
    /// Null until an object with this component wakes; each Awake overwrites it.
    /// </summary>
    public static LevelTutorialText instance;

    /// <summary>
    /// These are only defaults, because Unity serializes public fields and values set on the scene
    /// object replace them.
    /// </summary>
    public string MOVE_UP              = "Swipe up to rotate",
                  INSIDE_GRID          = "inside the grid",
                  CLICK                = "Tap to change the colours",
                  LONG_LEFT_MOVE       = "Swipe left to move left",
                  LONG_RIGHT_MOVE      = "Swipe right to move right",
                  LONG_DOWN_MOVE       = "Swipe down to drop",
                  COLLECT_3_AND_MORE   = "Collect 3 and more",
                  EQUAL_COLORS         = "equal colours",
                  HORIZONTALLY         = "horizontally",
                  VERTICALLY           = "vertically",
                  DIAGONALLY_RIGHT     = "diagonally";

    void Awake() {
        instance = this;
    }
}
