using System;
using System.Collections.Generic;

/// <summary>
/// The server's START_BUNDLES_ADVICES message: the advice banners to show.
/// </summary>
[Serializable]
public class LoadTipsView
{
    public List<TipsBunlde> tips;
}
