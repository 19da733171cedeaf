using System;

/// <summary>
/// A token pack offered when the balance is too low: tokens and the price as the store shows it.
/// </summary>
[Serializable]
public class JourneyProductView
{
	public int count;
	public string price;
}
