using System.Collections.Generic;
using UnityEngine;

public static class ListExtensions
{
    /// <summary>
    /// Fisher–Yates shuffle in place; lists of 0 or 1 items are left unchanged.
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        int n = list.Count;
        for (int i = 0; i < n - 1; i++)
        {
            // Random.Range with ints excludes the max, so r is in [i, n-1]; with n=5, i=3 gives 3
            // or 4.
            int r = i + Random.Range(0, n - i); // Generate a random index from i to n-1.
            T temp = list[i]; // Swap the elements at the random index and the current index.
            list[i] = list[r];
            list[r] = temp;
        }
    }
}
