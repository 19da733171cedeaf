using UnityEngine;

/// <summary>
/// The balance shown on screen. SHOW_CHANGES (with a PRIZE_TYPE) tells it that balance changed.
/// </summary>
public class BalanceIndicator : MonoBehaviour
{
    public enum BALANCE_EVENT
    {
        SHOW_CHANGES
    }
}
