/*
 * Declares an internal contract that takes an array and yields a sequence of arrays of the same
 * element type.
 */
namespace Microsoft.SpeechService.Client.AppSearch.Algorithms
{
    using System.Collections.Generic;

    internal interface IPermutationProvider
    {
        IEnumerable<T[]> Permute<T>(T[] arr);
    }
}
