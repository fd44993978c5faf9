// Stand-in for the phone's Microsoft.Phone.Net.NetworkInformation: the device's network state. The
// network is up when an interface of this machine is up (none is in a network namespace of its own,
// `unshare -n`) and the phone's network switch (airplane mode, kept for the app) is on; turning the
// switch raises NetworkAvailabilityChanged.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkNotificationType
    {
        InterfaceConnected = 0,
        InterfaceDisconnected = 1,
        CharacteristicUpdate = 2,
    }

    public class NetworkNotificationEventArgs : EventArgs
    {
        internal NetworkNotificationEventArgs(NetworkNotificationType notificationType)
        {
            NotificationType = notificationType;
        }

        public NetworkNotificationType NotificationType { get; }
    }

    public static class DeviceNetworkInformation
    {
        const string SwitchFile = "__NetworkSwitch";

        public static event EventHandler<NetworkNotificationEventArgs> NetworkAvailabilityChanged;

        public static bool IsNetworkAvailable =>
            NetworkSwitchOn && NetworkInterface.GetAllNetworkInterfaces().Any(network => network.OperationalStatus == OperationalStatus.Up
                || (network.NetworkInterfaceType == NetworkInterfaceType.Loopback && network.OperationalStatus != OperationalStatus.Down));

        public static bool IsWiFiEnabled => NetworkSwitchOn;

        public static bool IsCellularDataEnabled => false;

        public static bool IsCellularDataRoamingEnabled => false;

        static bool? networkSwitchOn;

        static bool NetworkSwitchOn => networkSwitchOn ?? (networkSwitchOn = PhoneStore.Read<string>(SwitchFile) != "off").Value;

        /// <summary>The phone's network switch (the host's `network on|off`).</summary>
        internal static void SetNetworkSwitch(bool on)
        {
            bool wasAvailable = IsNetworkAvailable;
            PhoneStore.Write(SwitchFile, on ? "on" : "off");
            networkSwitchOn = on;
            if (wasAvailable != IsNetworkAvailable)
                NetworkAvailabilityChanged?.Invoke(null, new NetworkNotificationEventArgs(on ? NetworkNotificationType.InterfaceConnected : NetworkNotificationType.InterfaceDisconnected));
        }
    }
}
