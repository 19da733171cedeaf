using UnityEngine;

/// <summary>
/// The card's trigger area: a child with a BoxCollider that finds where a dragged card is dropped.
/// </summary>
public class TriggerCard : MonoBehaviour
{
    [SerializeField]
    private BoxCollider boxCollider;

    public BoxCollider BoxCollider
    {
        get { return boxCollider; }
    }

    public void EnableCollider(bool value)
    {
        boxCollider.enabled = value;
    }

    /// <summary>
    /// Puts the trigger back on the card's centre.
    /// </summary>
    public void ResetPosition()
    {
        transform.localPosition = Vector3.zero;
    }
}
