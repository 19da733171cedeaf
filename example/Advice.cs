using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby's advice banners: a parent with TipsManagerScipt over its banner objects.
/// </summary>
public static class Advice
{
    public static void Banners()
    {
        GameObject advices = Build.Root("Advices");
        Build.Add<TipsManagerScipt>(advices);
        for (int i = 1; i <= 2; i++)
        {
            Image banner = Build.Image(advices, "Banner" + i);
            Build.Add<ComponentSpriteScript>(banner.gameObject);
            Build.Add<AdviceScript>(banner.gameObject);
        }
        Build.Done(advices);
    }
}
