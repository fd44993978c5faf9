/*
 * Declares an internal contract to register, refresh or delete a notification registration. Each
 * call reports success as a Task<bool>.
 */
using System.Threading.Tasks;

namespace Platform.Notifications
{
    internal interface INotificationServiceProvider
    {
        string NotificationServiceVersion { get; set; }
        string App { get; set; }
        string Market { get; set; }
        Task<bool> RegisterOrRefresh(string uri);
        Task<bool> DeleteExistingRegistration();
        QueryService ConfigQueryService { get; set; }
    }
}
