using UnityEngine;

/// <summary>
/// Counts down from a span in milliseconds on engine time. timerText shows what is left as
/// hours, minutes and seconds, e.g. 3725000 ms gives "01:02:05".
/// </summary>
public class Timer
{
    public string timerText = "00:00:00";
    private readonly float endTime;

    public Timer(long milliseconds)
    {
        endTime = Time.realtimeSinceStartup + milliseconds / 1000f;
    }

    public long GetTimeLeft()
    {
        long left = (long)((endTime - Time.realtimeSinceStartup) * 1000f);
        return left > 0 ? left : 0;
    }

    /// <summary>
    /// Refreshes timerText; true while time is left.
    /// </summary>
    public bool OnUpdate()
    {
        long seconds = (GetTimeLeft() + 999) / 1000;
        timerText = string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
        return seconds > 0;
    }
}
