/*
 * Declares the callback signature that carries a notification's title, content and uri.
 */
namespace Platform.Notifications
{
    public delegate void NotificationReceivedDelegate(string title, string content, string uri);
}
