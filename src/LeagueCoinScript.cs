using UnityEngine;

/// <summary>
/// The player's league coin on the table's bottom panel; it shows its art and has no script
/// behaviour of its own.
/// </summary>
public class LeagueCoinScript : MonoBehaviour
{
}
