// The phone's part for a foreground app: it starts the app as the phone does (the Application, its
// Launching event, the root frame navigated to the manifest's start page or to a tile's or toast's
// URI), then passes on the user's taps and keys, and prints what the screen shows: the page, the
// back stack, the app bar, what the view shows of its own (font, selected item, background) and the
// page's view model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Notification;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.GamerServices;
using ValmeTec.Phone.Controls;

namespace PhoneHost
{
    static class AppSession
    {
        /// <summary>How long the host waits for a page to leave its loading state.</summary>
        static readonly TimeSpan SettleTime = TimeSpan.FromSeconds(20);

        static PhoneApplicationFrame frame;

        /// <summary>Launches the app and runs the commands read from input, one a line, until its end or the app closes.</summary>
        public static int Run(string uri, TextReader input, TextWriter output)
        {
            OnUIThread(() =>
            {
                // The app's deployment manifest names its Application class.
                XElement deployment = XDocument.Load(Path.Combine(PhoneStore.PackageFolder, "AppManifest.xaml")).Root;
                Assembly.Load(new AssemblyName((string)deployment.Attribute("EntryPointAssembly"))).CreateInstance((string)deployment.Attribute("EntryPointType"));
                frame = PhoneApplicationFrame.Created;
                PhoneApplicationService.Current.Launch();
                frame.Navigate(new Uri(uri ?? StartPage(), UriKind.Relative));
            });
            Print(output);
            for (string line; (line = input.ReadLine()) != null;)
            {
                string command = line.Trim(), argument = "";
                int space = command.IndexOf(' ');
                if (space > 0)
                {
                    argument = command.Substring(space + 1).Trim();
                    command = command.Substring(0, space);
                }
                output.WriteLine("> " + line.Trim());
                switch (command)
                {
                    case "tap":
                        OnUIThread(() => Tap(argument, output));
                        break;
                    case "select":
                        OnUIThread(() => Select(int.Parse(argument)));
                        break;
                    case "open":
                        OnUIThread(() => Open(int.Parse(argument), output));
                        break;
                    case "more":
                        OnUIThread(() => More(output));
                        break;
                    case "back":
                        if (!frame.CanGoBack)
                            return Close(output);
                        OnUIThread(frame.GoBack);
                        break;
                    case "deactivate":
                        Leave(PhoneApplicationService.Current.Deactivate);
                        break;
                    case "activate":
                        OnUIThread(() =>
                        {
                            PhoneApplicationService.Current.Activate(true);
                            frame.Resume();
                        });
                        break;
                    case "type":
                        OnUIThread(() => TypeText(argument, output));
                        break;
                    case "toggle":
                        OnUIThread(() => Toggle(int.Parse(argument), output));
                        break;
                    case "button":
                        // The box may come a while after the app starts (Platform's version check).
                        WaitFor(() => Guide.Shown != null);
                        if (Guide.Shown == null)
                            output.WriteLine("no message box shown");
                        else
                        {
                            PrintMessageBox(output);
                            OnUIThread(() => Guide.Press(int.Parse(argument)));
                        }
                        break;
                    case "toast":
                        string[] toast = argument.Split('|');
                        Dictionary<string, string> fields = new Dictionary<string, string> { { "wp:Text1", toast[0] }, { "wp:Text2", toast.ElementAtOrDefault(1) }, { "wp:Param", toast.ElementAtOrDefault(2) } };
                        // The app opens its push channel a while after it starts.
                        bool received = false;
                        WaitFor(() => { OnUIThreadOnly(() => received = HttpNotificationChannel.Deliver(fields)); return received; });
                        if (!received)
                            output.WriteLine("the app has no push channel bound to toasts");
                        Settle();
                        break;
                    case "close":
                        return Close(output);
                    case "show":
                        break;
                    default:
                        output.WriteLine("commands: tap TEXT, select N, open N, more, type TEXT, toggle N, button N, toast TITLE|MESSAGE|PARAM, tap toast, back, deactivate, activate, close, show");
                        continue;
                }
                Print(output);
            }
            IsolatedStorageSettings.ApplicationSettings.Save();
            return 0;
        }

        /// <summary>The Back key at the first page, or the user closing the app: the page is left and the app gets Closing.</summary>
        static int Close(TextWriter output)
        {
            Leave(PhoneApplicationService.Current.Close);
            output.WriteLine("app closed");
            return 0;
        }

        /// <summary>The page is left and the app gets the lifecycle event; the phone keeps the settings, as when the app's process ends.</summary>
        static void Leave(Action lifecycleEvent)
        {
            OnUIThread(() =>
            {
                frame.Suspend();
                lifecycleEvent();
            });
            IsolatedStorageSettings.ApplicationSettings.Save();
        }

        /// <summary>The start page the app's manifest names.</summary>
        static string StartPage()
        {
            XDocument manifest = XDocument.Load(Path.Combine(PhoneStore.PackageFolder, "WMAppManifest.xml"));
            return (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage");
        }

        /// <summary>Runs the action on the UI thread and waits for it, and then for the UI work it started.</summary>
        static void OnUIThread(Action action)
        {
            OnUIThreadOnly(action);
            Settle();
        }

        static void OnUIThreadOnly(Action action)
        {
            Exception failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    try { action(); }
                    catch (Exception ex) { failure = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (failure != null)
                Console.Error.WriteLine("The app failed: " + failure);
        }

        /// <summary>The app's HTTP requests not yet answered (HttpClient's diagnostic events).</summary>
        static int requestsInFlight;

        static readonly IDisposable HttpWatch = DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                {
                    if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                        Interlocked.Increment(ref requestsInFlight);
                    else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                        Interlocked.Decrement(ref requestsInFlight);
                }));
        }));

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;

            public Observer(Action<T> next) => this.next = next;

            public void OnNext(T value) => next(value);

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }

        /// <summary>Waits (at most the settle time) until the condition holds.</summary>
        static void WaitFor(Func<bool> condition)
        {
            for (DateTime end = DateTime.UtcNow + SettleTime; !condition() && DateTime.UtcNow < end;)
                Thread.Sleep(100);
        }

        /// <summary>
        /// Waits until the UI thread is idle, the app's requests are answered and the page and its
        /// panels have left their loading state, twice in a row.
        /// </summary>
        static void Settle()
        {
            DateTime end = DateTime.UtcNow + SettleTime;
            bool quiet = false;
            do
            {
                for (int round = 0; round < 3; round++)
                    OnUIThreadOnly(() => { });
                object page = (frame?.Content as FrameworkElement)?.DataContext, panel = SelectedPanel(page);
                // Templates are not built: the panel a page shows is realized here, as its
                // template does when it comes on screen.
                if (panel?.GetType().GetProperty("IsVirtualized")?.GetValue(panel) is true)
                    OnUIThreadOnly(() => panel.GetType().GetMethod("Realize", Type.EmptyTypes).Invoke(panel, null));
                else if (!IsLoading(page) && !IsLoading(panel) && requestsInFlight == 0)
                {
                    if (quiet)
                        return;
                    quiet = true;
                }
                else
                    quiet = false;
                Thread.Sleep(100);
            }
            while (DateTime.UtcNow < end);
        }

        static bool IsLoading(object model) => model?.GetType().GetProperty("State")?.GetValue(model)?.ToString() == "Loading";

        /// <summary>The panel the page shown shows.</summary>
        static object ShownPanel() => SelectedPanel(((FrameworkElement)frame.Content).DataContext);

        /// <summary>The panel a page shows: its one panel, or the selected one of its panels.</summary>
        static object SelectedPanel(object page)
        {
            if (page == null)
                return null;
            object panel = page.GetType().GetProperty("Panel")?.GetValue(page);
            if (panel != null)
                return panel;
            IList panels = page.GetType().GetProperty("Panels")?.GetValue(page) as IList;
            object index = page.GetType().GetProperty("SelectedPanelIndex")?.GetValue(page);
            return panels != null && index is int selected && selected >= 0 && selected < panels.Count ? panels[selected] : null;
        }

        static void Tap(string text, TextWriter output)
        {
            if (text == "toast")
            {
                ToastNotificationHelper banner = ToastBanner();
                if (banner?.Title == null)
                    output.WriteLine("no toast shown");
                else
                    banner.Tap();
                return;
            }
            ApplicationBarMenuItem item = BarItems((frame.Content as PhoneApplicationPage)?.ApplicationBar)
                .FirstOrDefault(candidate => string.Equals(candidate.Text, text, StringComparison.OrdinalIgnoreCase));
            if (item == null)
                output.WriteLine("no app-bar item \"{0}\"", text);
            else
                item.Tap();
        }

        /// <summary>An app bar's buttons, then its menu items (none without a bar).</summary>
        static IEnumerable<ApplicationBarMenuItem> BarItems(IApplicationBar bar) =>
            bar == null ? Enumerable.Empty<ApplicationBarMenuItem>() : bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>());

        /// <summary>The user swipes to item N of the page's pivot, or to its panel N.</summary>
        static void Select(int index)
        {
            FrameworkElement page = (FrameworkElement)frame.Content;
            PropertyInfo selectedPanel = page.DataContext?.GetType().GetProperty("SelectedPanelIndex");
            if (selectedPanel != null && selectedPanel.CanWrite)
                selectedPanel.SetValue(page.DataContext, index);
            Selector selector = Elements(page).OfType<Selector>().FirstOrDefault();
            if (selector != null)
                selector.SelectedIndex = index;
        }

        /// <summary>
        /// The user taps item N of the list shown (of a grouped list, counted across its groups):
        /// in a list that picks items it is picked or dropped, else its command runs.
        /// </summary>
        static void Open(int index, TextWriter output)
        {
            object panel = ShownPanel();
            IList picked = Picked(panel);
            Type pickedType = picked?.GetType().GetGenericArguments().FirstOrDefault();
            object item = Items(panel).SelectMany(entry => entry is IEnumerable group && pickedType?.IsInstanceOfType(entry) != true ? group.Cast<object>() : new[] { entry })
                .ElementAtOrDefault(index);
            if (item != null && picked != null)
            {
                if (picked.Contains(item))
                    picked.Remove(item);
                else
                    picked.Add(item);
                return;
            }
            ICommand command = item?.GetType().GetProperties().Where(property => typeof(ICommand).IsAssignableFrom(property.PropertyType))
                .OrderBy(property => property.Name == "Navigate" ? 0 : 1).Select(property => property.GetValue(item) as ICommand).FirstOrDefault(candidate => candidate != null);
            if (command == null)
                output.WriteLine("no item {0} to open", index);
            else
                command.Execute(null);
        }

        /// <summary>The user taps the "more" link under the list shown: its panel's ReadMore command runs.</summary>
        static void More(TextWriter output)
        {
            object panel = ShownPanel();
            ICommand command = panel?.GetType().GetProperty("ReadMore")?.GetValue(panel) as ICommand;
            if (command == null)
                output.WriteLine("no more link");
            else
                command.Execute(null);
        }

        /// <summary>
        /// What the user has picked in a list that picks items (with check boxes, as the sources
        /// picker in its add mode and the clusters editor show): the panel's Selected… collection.
        /// </summary>
        static IList Picked(object panel) =>
            panel == null || panel.GetType().GetProperty("IsAddMode")?.GetValue(panel) is false ? null
            : panel.GetType().GetProperties().Where(property => property.Name.StartsWith("Selected", StringComparison.Ordinal) && typeof(IList).IsAssignableFrom(property.PropertyType))
                .Select(property => property.GetValue(panel) as IList).FirstOrDefault(list => list != null);

        /// <summary>The user types into the page's search box.</summary>
        static void TypeText(string text, TextWriter output)
        {
            TextBox box = Elements((FrameworkElement)frame.Content).OfType<TextBox>().FirstOrDefault();
            if (box == null)
                output.WriteLine("no search box");
            else
                box.Text = text;
        }

        /// <summary>The user flips permission toggle N of the page shown (counted across its lists).</summary>
        static void Toggle(int index, TextWriter output)
        {
            object panel = ShownPanel();
            PropertyInfo[] lists = panel?.GetType().GetProperties().Where(property => typeof(IEnumerable).IsAssignableFrom(property.PropertyType) && property.PropertyType != typeof(string)).ToArray();
            object setting = (lists ?? new PropertyInfo[0]).SelectMany(property => (property.GetValue(panel) as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                .Where(item => item.GetType().GetProperty("SettingValue") != null).ElementAtOrDefault(index);
            PropertyInfo value = setting?.GetType().GetProperty("SettingValue");
            if (value == null)
                output.WriteLine("no toggle {0}", index);
            else
                value.SetValue(setting, !(bool)value.GetValue(setting));
        }

        /// <summary>The app's in-app toast banner (AppBase keeps it).</summary>
        static ToastNotificationHelper ToastBanner() =>
            Application.Current is ValmeTec.Phone.Common.AppBase app ? typeof(ValmeTec.Phone.Common.AppBase).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(field => field.FieldType == typeof(ToastNotificationHelper)).Select(field => (ToastNotificationHelper)field.GetValue(app)).FirstOrDefault() : null;

        /// <summary>The items a panel lists: those of its first collection that has any.</summary>
        static IEnumerable<object> Items(object panel)
        {
            if (panel == null)
                return Enumerable.Empty<object>();
            return panel.GetType().GetProperties()
                .Where(property => typeof(IEnumerable).IsAssignableFrom(property.PropertyType) && property.PropertyType != typeof(string) && property.GetIndexParameters().Length == 0)
                .Select(property => (property.GetValue(panel) as IEnumerable)?.Cast<object>().ToList())
                .FirstOrDefault(items => items != null && items.Count > 0) ?? Enumerable.Empty<object>();
        }

        static IEnumerable<FrameworkElement> Elements(FrameworkElement element) =>
            new[] { element }.Concat(element.Children.SelectMany(Elements));

        static void Print(TextWriter output)
        {
            PhoneApplicationPage page = frame.Content as PhoneApplicationPage;
            output.WriteLine("page: {0}", frame.CurrentSource);
            output.WriteLine("back stack: {0}", string.Join(" | ", frame.BackStack.Select(entry => entry.Source)));
            IApplicationBar bar = page?.ApplicationBar;
            if (bar != null)
                output.WriteLine("app bar{0}: {1}", bar.IsVisible ? "" : " (hidden)", string.Join(", ",
                    BarItems(bar).Select(item => item.Text + (item.IsEnabled ? "" : " (disabled)"))));
            string view = page == null ? "" : string.Join(", ", View(page));
            if (view.Length > 0)
                output.WriteLine("view: {0}", view);
            if (page?.DataContext != null)
                Dump(page.DataContext, output, "", "", 4, new HashSet<object>());
            PrintMessageBox(output);
            ToastNotificationHelper banner = ToastBanner();
            if (banner?.Title != null)
                output.WriteLine("toast: {0}: {1} ({2})", banner.Title, banner.Message, banner.Param);
        }

        static void PrintMessageBox(TextWriter output)
        {
            Guide.MessageBox box = Guide.Shown;
            if (box != null)
                output.WriteLine("message box: {0}: {1} [{2}]", box.Title, box.Text, string.Join("] [", box.Buttons.Select((button, number) => number + " " + button)));
        }

        /// <summary>What the page shows beside its view model: its own plain properties, its font, the item its selector shows and the frame's background.</summary>
        static IEnumerable<string> View(PhoneApplicationPage page)
        {
            foreach (PropertyInfo property in page.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                object value = property.GetValue(page);
                if (value != null && (value.GetType().IsPrimitive || value.GetType().IsEnum || value is string))
                    yield return property.Name + "=" + value;
            }
            if (page.FontFamily != null)
                yield return "FontFamily=" + page.FontFamily.Source;
            Selector selector = Elements(page).OfType<Selector>().FirstOrDefault();
            if (selector != null)
                yield return selector.GetType().Name + ".SelectedIndex=" + selector.SelectedIndex;
            if (frame.Background is SolidColorBrush background)
                yield return "frame Background=" + background.Color;
        }

        /// <summary>A view model's public state: its plain values on one line, then its collections and models, item by item.</summary>
        static void Dump(object model, TextWriter output, string indent, string label, int depth, HashSet<object> seen)
        {
            bool above = !seen.Add(model);
            List<string> values = new List<string>();
            List<KeyValuePair<string, object>> nested = new List<KeyValuePair<string, object>>();
            // A group of a grouped list lists its members.
            if (model is IEnumerable members)
                nested.Add(new KeyValuePair<string, object>("Items", members));
            foreach (PropertyInfo property in model.GetType().GetProperties().Where(property => property.GetIndexParameters().Length == 0))
            {
                object value;
                try { value = property.GetValue(model); }
                catch (Exception) { continue; }
                if (value == null || value is ICommand || value is Delegate || value is string text && text.Length == 0)
                    continue;
                Type type = value.GetType();
                if (type.IsPrimitive || type.IsEnum || value is string || value is Uri || value is DateTime)
                    values.Add(property.Name + "=" + value);
                else if (value is IEnumerable || type.Namespace != null && type.Namespace.StartsWith("ValmeTec", StringComparison.Ordinal))
                    nested.Add(new KeyValuePair<string, object>(property.Name, value));
            }
            output.WriteLine("{0}{1}{2}: {3}{4}", indent, label, model.GetType().Name, string.Join(", ", values), above ? " (above)" : "");
            if (depth == 0 || above)
                return;
            foreach (KeyValuePair<string, object> property in nested)
            {
                if (property.Value is IEnumerable items)
                {
                    List<object> list = items.Cast<object>().Where(item => item != null).ToList();
                    if (list.Count == 0 || list.All(item => item is string || item.GetType().IsPrimitive))
                        continue;
                    output.WriteLine("{0}  {1}:", indent, property.Key);
                    for (int i = 0; i < list.Count; i++)
                        Dump(list[i], output, indent + "    ", "[" + i + "] ", depth - 1, seen);
                }
                else
                    Dump(property.Value, output, indent + "  ", property.Key + ": ", depth - 1, seen);
            }
        }
    }
}
