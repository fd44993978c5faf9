// Stand-in for Silverlight's System.Net.HttpUtility (URL encoding), handing on to .NET's WebUtility.
namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string url) => WebUtility.UrlEncode(url);

        public static string UrlDecode(string url) => WebUtility.UrlDecode(url);
    }
}
