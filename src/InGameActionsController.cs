using UnityEngine;

/// <summary>
/// The player's help at the table. IsIdiot is true while the help for the fool (the
/// highlighting of playable cards) is on.
/// </summary>
public class InGameActionsController : MonoBehaviour
{
    public static InGameActionsController instance;

    public bool IsIdiot { get; set; }

    void Awake()
    {
        instance = this;
    }
}
