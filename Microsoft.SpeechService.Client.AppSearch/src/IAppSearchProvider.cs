/*
 * Declares a Windows Runtime asynchronous contract with an initialization step that reports a
 * boolean and a text query that returns an untyped object.
 */
namespace Microsoft.SpeechService.Client.AppSearch
{
    using Windows.Foundation;

    public interface IAppSearchProvider
    {
        [System.Security.SecurityCritical]
        IAsyncOperation<bool> InitializeAsync();

        [System.Security.SecurityCritical]
        IAsyncOperation<object> QueryAsync(string query);
    }
}
