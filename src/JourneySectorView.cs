using System;

/// <summary>
/// A reel symbol: its sprite and the chains still locked on it (0 for none).
/// </summary>
[Serializable]
public class JourneySectorView
{
	public int sectorId;
	public string url;
	public int chains;
}
