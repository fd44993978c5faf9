/*
 * Enumerates every ordering of an array by rearranging it in place. PermutationSwapProvider counts
 * through swap vectors like an odometer: position i runs from i to n-1, giving n! vectors. Permute
 * applies each vector's swaps, yields the array, then undoes them so the next vector starts from
 * the original order. The yielded array is the caller's own array, so each result must be used or
 * copied before the next one is requested.
 */
using System.Collections.Generic;

namespace Microsoft.SpeechService.Client.AppSearch.Algorithms
{
    /// <summary>
    /// Implementation of permutations/swaps based on the Wiki page
    /// http://en.wikipedia.org/wiki/Permutation#Systematic_generation_of_all_permutations
    /// 
    /// Lexicographic ordering, iterative approach
    /// </summary>
    internal sealed class PermutationProvider : IPermutationProvider
    {
        private static object lockObj = new object();
        private static PermutationProvider instance = null;

        private PermutationProvider() { }

        internal static PermutationProvider Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new PermutationProvider();
                        }
                    }
                }

                return instance;
            }
        }

        IEnumerable<T[]> IPermutationProvider.Permute<T>(T[] arr)
        {
            foreach (int[] swap in PermutationSwapProvider(arr.Length))
            {
                for (int i = 0; i < swap.Length; ++i)
                {
                    Swap(arr, i, swap[i]);
                }

                // For [a,b,c] and the vector [0,2,2], only the middle swap changes anything, so
                // this yields [a,c,b].
                yield return arr;

                // Undoing the swaps in reverse order restores the original order; without this,
                // later vectors would act on an already permuted array.
                for (int i = swap.Length - 1; i >= 0; --i)
                {
                    Swap(arr, i, swap[i]);
                }
            }
        }

        private IEnumerable<int[]> PermutationSwapProvider(int numItems)
        {
            int[] arr = new int[numItems];

            for (int i = 0; i < arr.Length; ++i)
            {
                arr[i] = i;
            }

            bool hasSwap = true;

            while (hasSwap)
            {
                yield return arr;

                hasSwap = false;

                for (int i = arr.Length - 1; i >= 0; --i)
                {
                    arr[i]++;

                    if (arr[i] == arr.Length)
                    {
                        // A wrapped position resets to i, not 0, and carries to the position on
                        // its left. The loop ends when position 0 wraps. An empty array yields one
                        // empty vector.
                        arr[i] = i;
                    }

                    else
                    {
                        hasSwap = true;
                        break;
                    }
                }
            }
        }

        private bool Swap<T>(T[] arr, int i, int j)
        {
            if (i == j || arr.Length == 0 || arr.Length <= i || arr.Length <= j)
            {
                return false;
            }


            T temp = arr[i];

            arr[i] = arr[j];
            arr[j] = temp;

            return true;
        }
    }

}
