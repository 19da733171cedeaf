/*
 * Static geometry for reels: slot positions, the window of sector indexes that fills them, and one
 * frame of movement. Indexes wrap around the sector array, and higher indexes sit above lower
 * ones.
 */
using UnityEngine;
using System.Collections.Generic;

public static class SlotsSectorsManager
{
    /// <summary>
    /// Centres the window on curr: for curr 0, 8 sectors and 5 positions it builds [2,1,0,7,6],
    /// with curr in the middle slot.
    /// </summary>
    public static List<int> MakeIndexes(int curr, int SectorsLength, int PositionsLength)
    {
        List<int> indexes = new List<int>();
        int half = PositionsLength / 2;
        indexes.Add(curr);
        for (int i = half - 1; i >= 0; i--)
        {
            int up = indexes[0] < SectorsLength - 1 ? indexes[0] + 1 : 0;
            indexes.Insert(0, up);
        }
        for (int i = half + 1; i < PositionsLength; i++)
        {
            int down = indexes[i - 1] > 0 ? indexes[i - 1] - 1 : SectorsLength - 1;
            indexes.Add(down);
        }
        return indexes;
    }

	public static bool MoveSectors(SlotsSector[] sectors, Vector3[] Positions, List<int> indexes, float speed)
    {
        bool moving = true;
        // Slot 0 is skipped because the entering top sector is snapped there when a step
        // completes.
        for (int i = 1; i < indexes.Count; i++)
        {
            RectTransform rt = sectors[indexes[i]].rectTransform;
            Vector3 point = Positions[i];
            rt.localPosition = Vector3.MoveTowards(rt.localPosition, point, speed);
            // Once any sector reaches or passes its target, the step is complete and false is
            // returned.
            if (rt.localPosition.y <= point.y)
            {
                moving = false;
            }
        }
        if (!moving)
        {
            sectors[indexes[0]].rectTransform.localPosition = Positions[0];
        }
        return moving;
    }

    public static Vector3[] CalculatePositions(int Visible, RectTransform Wheel)
    {
        Vector3[] Positions = new Vector3[Visible + 2];
        for (int i = 0; i < Positions.Length; i++)
        {
            // Visible 3 on a 300-high wheel gives y 200, 100, 0, -100, -200, with the middle row
            // at 0 and the ends outside the rect.
            float y = 0.5f * Wheel.rect.height - (i - 0.5f) * Wheel.rect.height / Visible;
            Positions[i] = new Vector3(0, y, 0);
        }
        return Positions;
    }
}
