using System;

/// <summary>
/// A pay table row: a symbol and what three of it on a line pay.
/// </summary>
[Serializable]
public class JourneyPayTableItemView
{
	public string url;
	public int prize;
}
