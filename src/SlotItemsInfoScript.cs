using UnityEngine;

/// <summary>
/// The slot items' info window on the slots screen; SlotsController only holds a reference to it.
/// </summary>
public class SlotItemsInfoScript : MonoBehaviour
{
}
