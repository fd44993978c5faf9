/*
 * Defines two connectivity levels: no connection, or internet access.
 */
namespace Platform.Networking
{
    public enum NetworkConnectivityLevel
    {
        None,
        InternetAccess
    }
}
