using System;
using System.Collections.Generic;

/// <summary>
/// One reel's sectors in ring order; each higher index sits above the one before.
/// </summary>
[Serializable]
public class JourneyReelView
{
	public List<JourneySectorView> sectors;
}
