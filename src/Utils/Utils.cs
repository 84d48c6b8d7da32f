/*
 * Shuffles an array in place, Fisher–Yates style: each index i swaps with a random j from i to
 * Length-1.
 */
using UnityEngine;

public static class Utils
{
    public static void reshuffle<T>(this T[] items)
    {
        for (int i = 0; i < items.Length; i++)
        {
            int j = Random.Range(i, items.Length);
            T temp = items[i];
            items[i] = items[j];
            items[j] = temp;
        }
    }
}
