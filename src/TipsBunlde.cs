using System;

/// <summary>
/// One advice banner: the sprite's name in the asset bundle at bundleLink, shown for viewTime seconds.
/// </summary>
[Serializable]
public class TipsBunlde
{
    public string name;
    public int viewTime;
    public string bundleLink;
}
