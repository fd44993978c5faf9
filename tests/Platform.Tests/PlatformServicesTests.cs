/*
 * Exercises Platform's services in the tests' own process, after Platform has been started there
 * once through PlatformStart.InProcess. It covers the image cache, network status events raised by
 * in-process host commands, push channel registration checked against the content server's
 * Registrations, and the version check's prompt, caught by the handler PlatformStart registered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;
using Microsoft.Phone.Net.NetworkInformation;
using Platform;
using Platform.Networking;
using Platform.Notifications;
using Windows.Storage;
using Xunit;
using static PhoneTests.TestPhone;

namespace PhoneTests
{
    /// <summary>The services Platform runs beside its data fetch: images, network state, push, version check.</summary>
    public class PlatformServicesTests
    {
        public PlatformServicesTests()
        {
            // Reading InProcess starts Platform at most once per process through its Lazy, before
            // any test runs, and confirms the en-us configuration loaded.
            Assert.Equal("en-us packaged", PlatformStart.InProcess);
        }

        [Fact]
        public async Task FetchedImageIsGivenAsALocalUriOfTheCachedFile()
        {
            ResponseData image = await new ImageService("PlatformImageCache").FetchImageAsync(Url("/images/square.jpg"));

            // The ms-appdata URI is resolved back to a file so its bytes can be compared with the
            // served image.
            StorageFile file = await StorageFile.GetFileFromApplicationUriAsync(new Uri(image.DataString));
            Assert.StartsWith("ms-appdata:///", image.DataString);
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", "images", "square.jpg")), File.ReadAllBytes(file.Path));
        }

        [Fact]
        public void SwitchingTheNetworkOffAndOnIsSeenAndRaisedAsStatusChanges()
        {
            bool before = NetworkManager.Instance.IsNetworkAvailable;
            List<bool> seen = new List<bool>();
            // The handler reads availability when the event fires, so each entry shows the state
            // after that change.
            EventHandler<NetworkNotificationEventArgs> onChange = (sender, e) => seen.Add(NetworkManager.Instance.IsNetworkAvailable);
            NetworkManager.NetworkStatusChanged += onChange;
            try
            {
                // Host runs the commands in this process, so the events are raised here, exactly
                // one per switch.
                Host(new[] { "network", "off" }, new[] { "network", "on" });
            }
            finally
            {
                // Removing the handler in finally keeps it off the static event if the host run
                // throws.
                NetworkManager.NetworkStatusChanged -= onChange;
            }

            Assert.True(before);
            Assert.Equal(new[] { false, true }, seen);
        }

        [Fact]
        public async Task NotificationsRegisterTheChannelWithTheServiceAndUnregisterItWhenTurnedOff()
        {
            bool enabled = await NotificationManager.Instance.EnableNotifications();
            // Enabling stores the provider token and channel URI in the settings; the server keys
            // its registration by the token.
            string token = (string)IsolatedStorageSettings.ApplicationSettings["IsoNotificationServiceProviderToken"];
            string channel = (string)IsolatedStorageSettings.ApplicationSettings["IsoNotificationServiceHttpChannelUri"];
            bool registered = Registrations.TryGetValue("/platform/notifications/registration/" + token, out string registeredChannel);

            bool disabled = await NotificationManager.Instance.DisableToastNotifications();

            Assert.True(enabled);
            Assert.True(registered);
            Assert.Equal(channel, registeredChannel);
            Assert.True(disabled);
            // Turning notifications off removes both the server's registration and the stored
            // token.
            Assert.False(Registrations.ContainsKey("/platform/notifications/registration/" + token));
            Assert.False(IsolatedStorageSettings.ApplicationSettings.Contains("IsoNotificationServiceProviderToken"));
        }

        [Fact]
        public async Task NewerMinimumVersionOnTheServerRaisesTheUpdatePrompt()
        {
            // InProcess already waited on this same task, so it is usually complete here.
            PlatformUIEvent prompt = await PlatformStart.UpdatePrompt.WaitAsync(TimeSpan.FromSeconds(30));

            Assert.Equal("http://store.example/news", prompt.Message);
        }
    }
}
