/*
 * Enumerates seven authentication schemes, with Custom as the last value.
 */
namespace Platform.Networking
{
    public enum AuthenticationProtocol
    {
        Basic,
        Digest,
        Ntlm,
        Kerberos,
        Negotiate,
        CredSsp,
        Custom,
    }
}
