using UnityEngine;

/// <summary>
/// Sits on an advice banner beside its ComponentSpriteScript.
/// </summary>
public class AdviceScript : MonoBehaviour
{
    /// <summary>
    /// Seconds the banner stays shown.
    /// </summary>
    public int ShowTime { get; set; }
}
