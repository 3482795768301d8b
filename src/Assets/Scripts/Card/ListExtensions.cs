/*
 * Adds an in-place random shuffle to any List<T> using Unity's random generator.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ListExtensions
{
    // Fisher-Yates shuffle
    public static void Shuffle<T>(this List<T> list)
    {
        int n = list.Count;
        for (int i = 0; i < n - 1; i++)
        {
            // Unity's integer Range excludes its max, so with n=4 and i=1 the swap index falls in
            // 1..3.
            int randomIndex = i + Random.Range(0, n - i);
            T temp = list[i];
            list[i] = list[randomIndex];
            list[randomIndex] = temp;
        }
    }
}
