/*
 * Stand-in for the phone host: it does the host's part only. It gives Xamarin.Forms its platform services on one
 * main-thread loop, registers the DependencyService implementations the app asks for (location from a setting, a
 * photo picked from a file path, a phone call printed), creates the app's own App, keeps the modal stack and
 * answers the pages' alerts. It renders the shown page as text and turns commands into the events a touch raises.
 * Settings: LANRERIA_LOCATION ("lat,lng"), LANRERIA_PHOTO (an image file), LANRERIA_PROPERTIES (where the app's
 * properties are kept).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LanreRia.Models;
using LanreRia.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LanreRia.Host
{
    public class TextHost : SynchronizationContext, INavigation, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly List<Page> modals = new List<Page>();
        readonly List<(object Request, Action<string> Answer)> alerts = new List<(object, Action<string>)>();
        readonly List<object> targets = new List<object>();
        readonly Dictionary<object, Cell> cells = new Dictionary<object, Cell>();
        List<Page> shown = new List<Page>();
        Thread mainThread;
        int httpInFlight, asyncVoids;
        public Application App { get; private set; }
        public bool Quit { get; private set; }

        public TextHost()
        {
            DiagnosticListener.AllListeners.Subscribe(this);
        }

        /// <summary>Runs the main loop on the calling thread until quit; onIdle runs each time the app has settled after a change.</summary>
        public void Run(Action onIdle)
        {
            mainThread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            queue.Add(Start);
            bool dirty = true;
            while (!Quit)
            {
                if (queue.TryTake(out var action, 100))
                {
                    try { action(); } catch (Exception ex) { Console.Error.WriteLine("[host] " + ex); }
                    dirty = true;
                }
                else if (dirty && Idle && !UpdateShown())
                {
                    dirty = false;
                    onIdle();
                }
            }
        }

        bool Idle => queue.Count == 0 && Volatile.Read(ref httpInFlight) == 0;

        /// <summary>From another thread: runs action on the main loop, then waits until the app has settled.</summary>
        public void Do(Action action)
        {
            RunAndWait(action);
            // An async void handler still running counts as unsettled, unless it waits on an alert or for long.
            var until = DateTime.Now.AddSeconds(5);
            for (int quiet = 0; quiet < 3 && !Quit;)
            {
                Thread.Sleep(30);
                bool changed = false;
                RunAndWait(() => changed = UpdateShown());
                quiet = !changed && Idle && (Volatile.Read(ref asyncVoids) == 0 || alerts.Count > 0 || DateTime.Now > until) ? quiet + 1 : 0;
            }
        }

        void RunAndWait(Action action)
        {
            var done = new ManualResetEventSlim();
            queue.Add(() => { try { action(); } finally { done.Set(); } });
            done.Wait();
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
        public override void OperationStarted() => Interlocked.Increment(ref asyncVoids);
        public override void OperationCompleted() => Interlocked.Decrement(ref asyncVoids);

        void Start()
        {
            Device.PlatformServices = new Platform(this);
            Device.Info = new Screen();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesFile>();
            DependencyService.Register<ILocationService, SettingLocation>();
            DependencyService.Register<IDeviceService, ConsoleDevice>();
            DependencyService.Register<IPickImageService, FilePicker>();
            // The platform's push registration gives the device a token.
            Shared.Helpers.Constants.Device_Token = "host-" + Environment.MachineName;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) =>
                alerts.Add((a, answer => a.SetResult(answer == "ok" || (answer == "cancel" && a.Accept == null)))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) =>
                alerts.Add((a, answer => a.SetResult(int.TryParse(answer, out var i) && i >= 1 && i <= a.Buttons.Count() ? a.Buttons.ElementAt(i - 1) : a.Cancel))));
            App = new Shared.App();
            App.NavigationProxy.Inner = this;
        }

        // INavigation: the host keeps the modal stack; pushes outside a NavigationPage are not supported, as on Android.
        public IReadOnlyList<Page> ModalStack => modals;
        public IReadOnlyList<Page> NavigationStack => new Page[0];
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public Task PushModalAsync(Page page, bool animated)
        {
            ((NavigationProxy)page.Navigation).Inner = this;
            modals.Add(page);
            return Task.CompletedTask;
        }
        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated)
        {
            var page = modals.LastOrDefault();
            if (page != null)
                modals.Remove(page);
            return Task.FromResult(page);
        }
        public Task PushAsync(Page page) => throw new InvalidOperationException("PushAsync needs a NavigationPage");
        public Task PushAsync(Page page, bool animated) => PushAsync(page);
        public Task<Page> PopAsync() => PopAsync(true);
        /// <summary>
        /// Pops nothing and gives null, and the pop-to-root, insert and remove calls below do
        /// nothing either. Android's global navigation throws for these outside a NavigationPage,
        /// as it does for a push.
        /// </summary>
        public Task<Page> PopAsync(bool animated) => Task.FromResult<Page>(null);
        public Task PopToRootAsync() => Task.CompletedTask;
        public Task PopToRootAsync(bool animated) => Task.CompletedTask;
        public void InsertPageBefore(Page page, Page before) { }
        public void RemovePage(Page page) { }

        /// <summary>The pages on screen, outermost first.</summary>
        List<Page> ShownPages()
        {
            var list = new List<Page>();
            for (Page page = modals.LastOrDefault() ?? App.MainPage; page != null;)
            {
                list.Add(page);
                page = page is NavigationPage nav ? nav.CurrentPage
                    : page is MasterDetailPage md ? (md.IsPresented ? md.Master : md.Detail)
                    : page is TabbedPage tabs ? tabs.CurrentPage : null;
            }
            return list;
        }

        /// <summary>Raises Appearing and Disappearing as the shown pages change, and tells whether they did.</summary>
        bool UpdateShown()
        {
            var now = ShownPages();
            if (now.SequenceEqual(shown))
                return false;
            foreach (var page in shown.Except(now).Reverse())
                ((IPageController)page).SendDisappearing();
            shown = now;
            foreach (var page in now)
            {
                // A page holds its alerts until its platform is enabled.
                page.IsPlatformEnabled = true;
                ((IPageController)page).SendAppearing();
            }
            return true;
        }

        /// <summary>The screen as text; each thing that can be used has a number.</summary>
        public string Render()
        {
            targets.Clear();
            var text = new StringBuilder();
            var pages = shown;
            text.AppendLine("==== " + string.Join(" > ", pages.Select(p => p.Title).Where(t => !string.IsNullOrEmpty(t))));
            var bar = pages.OfType<NavigationPage>().Select(n => n.CurrentPage).SelectMany(p => p.ToolbarItems.Concat(p is MasterDetailPage md ? md.Detail.ToolbarItems : new List<ToolbarItem>())).ToList();
            foreach (var item in bar)
                text.AppendLine($"  [{Target(item)}] toolbar: {item.Text} {item.IconImageSource}");
            foreach (var md in pages.OfType<MasterDetailPage>())
                text.AppendLine($"  [{Target(md)}] {(md.IsPresented ? "close menu" : "menu")}");
            foreach (var tabs in pages.OfType<TabbedPage>())
                foreach (var tab in tabs.Children)
                    text.AppendLine($"  [{Target(tab)}] tab: {tab.Title}{(tab == tabs.CurrentPage ? " (shown)" : "")}");
            Describe(pages.Last(), text, "  ");
            foreach (var (request, _) in alerts.Take(1))
            {
                if (request is AlertArguments a)
                    text.AppendLine($"  ALERT {a.Title}: {a.Message}  [ok: {a.Accept ?? a.Cancel}]" + (a.Accept != null ? $" [cancel: {a.Cancel}]" : ""));
                else if (request is ActionSheetArguments s)
                    text.AppendLine($"  CHOOSE {s.Title}: " + string.Join(" ", s.Buttons.Select((b, i) => $"[{i + 1}] {b}")) + $" [cancel: {s.Cancel}]");
            }
            return text.ToString();
        }

        int Target(object target)
        {
            targets.Add(target);
            return targets.Count;
        }

        void Describe(Element element, StringBuilder text, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            string line = null;
            bool tappable = element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            switch (element)
            {
                case Button b: line = $"[{Target(b)}] button: {b.Text}"; break;
                case Entry e: line = $"[{Target(e)}] entry '{e.Placeholder}': {(e.IsPassword && !string.IsNullOrEmpty(e.Text) ? "***" : e.Text)}"; break;
                case Editor e: line = $"[{Target(e)}] editor: {e.Text}"; break;
                case Picker p: line = $"[{Target(p)}] picker '{p.Title}': {(p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : "")} of " + string.Join(" | ", p.Items.Select((x, i) => $"{i + 1} {x}")); break;
                case Switch s: line = $"[{Target(s)}] switch: {(s.IsToggled ? "on" : "off")}"; break;
                case CheckBox c: line = $"[{Target(c)}] checkbox: {(c.IsChecked ? "checked" : "unchecked")}"; break;
                case Label l when !string.IsNullOrWhiteSpace(l.Text): line = (tappable ? $"[{Target(l)}] link: " : "") + l.Text.Replace("\n", " "); break;
                case Image i when tappable || i.Source is UriImageSource: line = (tappable ? $"[{Target(i)}] " : "") + $"image: {i.Source}"; break;
                case Refractored.XamForms.PullToRefresh.PullToRefreshLayout pull: line = $"[{Target(pull)}] pull to refresh"; break;
                case ScrollView scroll when scroll.Orientation == ScrollOrientation.Vertical: line = $"[{Target(scroll)}] scroll"; break;
                case View v when tappable: line = $"[{Target(v)}] tap area"; break;
                case Shared.Pages.CustomMapView map:
                    // The map draws nothing: it lists its pins and places, and "tap N lat,lng" clicks it at a position.
                    text.AppendLine($"{indent}[{Target(map)}] map at {map.VisibleRegion?.Center}: " + string.Join("; ", map.Pins.Select(p => "pin " + p.Label)));
                    foreach (var place in map.Places ?? new List<Services.Models.Result>())
                        text.AppendLine($"{indent}  [{Target((map, place))}] place: {place.name}");
                    return;
                case ListView list:
                    foreach (var item in list.ItemsSource?.Cast<object>() ?? new object[0])
                    {
                        if (!cells.TryGetValue(item, out var cell))
                        {
                            cell = cells[item] = (list.ItemTemplate?.CreateContent() as Cell) ?? new TextCell { Text = item.ToString() };
                            cell.BindingContext = item;
                        }
                        var cellView = (cell as ViewCell)?.View;
                        var row = cell is TextCell tc ? tc.Text + (string.IsNullOrEmpty(tc.Detail) ? "" : " - " + tc.Detail)
                            : cellView?.Descendants().OfType<Label>().FirstOrDefault(l => !string.IsNullOrEmpty(l.Text))?.Text;
                        text.AppendLine($"{indent}[{Target((list, item, cell))}] row: {row}");
                        if (cellView != null)
                            Describe(cellView, text, indent + "    ");
                    }
                    return;
            }
            if (line != null)
                text.AppendLine(indent + line);
            foreach (var child in ((IElementController)element).LogicalChildren)
                Describe(child, text, element is Layout ? indent : indent + "  ");
        }

        /// <summary>Runs one command: tap N, type N text, enter N, pick N k, ok, cancel, choose k, back, show, quit.</summary>
        public void Command(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return;
            int.TryParse(parts.ElementAtOrDefault(1), out var n);
            var target = n >= 1 && n <= targets.Count ? targets[n - 1] : null;
            switch (parts[0])
            {
                case "quit": App.SendSleep(); Quit = true; break;
                case "ok": case "cancel": case "choose": Answer(parts[0] == "choose" ? parts.ElementAtOrDefault(1) : parts[0]); break;
                case "back":
                    if (!shown.Last().SendBackButtonPressed() && !shown[0].SendBackButtonPressed() && modals.Count > 0)
                        PopModalAsync();
                    break;
                case "tap" when target is Shared.Pages.CustomMapView map:
                    var at = parts[2].Split(',');
                    map.MapClick(new Xamarin.Forms.Maps.Position(double.Parse(at[0], CultureInfo.InvariantCulture), double.Parse(at[1], CultureInfo.InvariantCulture)));
                    break;
                case "tap": Tap(target); break;
                case "scroll" when target is ScrollView scroll: scroll.SetScrolledPosition(0, scroll.ContentSize.Height - scroll.Height); break;
                case "type" when target is InputView input: input.Text = parts.ElementAtOrDefault(2) ?? ""; break;
                case "enter" when target is Entry entry: entry.SendCompleted(); break;
                case "pick" when target is Picker picker: picker.SelectedIndex = int.Parse(parts[2]) - 1; break;
                default: Console.WriteLine("? commands: tap N | tap N lat,lng (map) | scroll N (to the end) | type N text | enter N | pick N k | ok | cancel | choose k | back | quit"); break;
            }
        }

        void Answer(string answer)
        {
            if (alerts.Count == 0)
                return;
            var (_, reply) = alerts[0];
            alerts.RemoveAt(0);
            reply(answer);
        }

        void Tap(object target)
        {
            switch (target)
            {
                case Button b: ((IButtonController)b).SendClicked(); break;
                case Refractored.XamForms.PullToRefresh.PullToRefreshLayout pull: pull.RefreshCommand?.Execute(null); break;
                case ToolbarItem t: ((IMenuItemController)t).Activate(); break;
                case MasterDetailPage md: md.IsPresented = !md.IsPresented; break;
                case Page tab when tab.Parent is TabbedPage tabs: tabs.CurrentPage = tab; break;
                case Switch s: s.IsToggled = !s.IsToggled; break;
                case CheckBox c: c.IsChecked = !c.IsChecked; break;
                case View v:
                    foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        g.SendTapped(v);
                    break;
                case ValueTuple<Shared.Pages.CustomMapView, Services.Models.Result> marker:
                    marker.Item1.MarkerClick(new Xamarin.Forms.Maps.Position(marker.Item2.geometry.location.lat, marker.Item2.geometry.location.lng), marker.Item2.place_id);
                    break;
                case ValueTuple<ListView, object, Cell> row:
                    var items = row.Item1.ItemsSource.Cast<object>().ToList();
                    row.Item1.NotifyRowTapped(items.IndexOf(row.Item2), row.Item3);
                    break;
            }
        }

        // Counts the HTTP requests in flight, and a short while after each for its body to be read, so that the host
        // knows when the app has settled.
        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this, name => true);
        }
        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref httpInFlight);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Task.Delay(200).ContinueWith(_ => Interlocked.Decrement(ref httpInFlight));
        }
        public void OnCompleted() { }
        public void OnError(Exception error) { }

        class Platform : IPlatformServices
        {
            readonly TextHost host;
            public Platform(TextHost host) { this.host = host; }
            public bool IsInvokeRequired => Thread.CurrentThread != host.mainThread;
            public void BeginInvokeOnMainThread(Action action) => host.queue.Add(action);
            /// <summary>
            /// Gives no ticker, where a platform gives one that drives Forms animations.
            /// </summary>
            public Ticker CreateTicker() => null;
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(input)));
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch { NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 20, _ => 16 };
            public Color GetNamedColor(string name) => Color.Default;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => await new System.Net.Http.HttpClient().GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore();
            /// <summary>
            /// Only prints the address, where Android hands it to a browser or another app.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine("[browser] " + uri);
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => host.queue.Add(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
            }
            /// <summary>
            /// Always Android, so Device.RuntimePlatform checks in the app take their Android
            /// branch.
            /// </summary>
            public string RuntimePlatform => Device.Android;
            public void QuitApplication() => host.Quit = true;
            /// <summary>
            /// Every view measures 100 by 20 whatever its kind and constraints, where a platform
            /// measures the native control. Layout sizes here therefore say nothing about a phone.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
        }

        class Screen : DeviceInfo
        {
            /// <summary>
            /// A fixed 360 by 640 screen at scale 2, whatever the machine.
            /// </summary>
            public override Size PixelScreenSize => new Size(720, 1280);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 2;
        }

        /// <summary>The app's storage (Forms caches downloaded images there), in a temporary folder.</summary>
        class FolderStore : IIsolatedStorageFile
        {
            static readonly string Root = Directory.CreateTempSubdirectory("lanreria-store").FullName;
            static string Full(string path) => Path.Combine(Root, path);
            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult((DateTimeOffset)File.GetLastWriteTime(Full(path)));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// An empty dictionary, so Device.Styles and other system resources the app looks up
            /// are missing, where Android fills them.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Keeps Application.Properties (strings and booleans) in a JSON file.</summary>
        class PropertiesFile : IDeserializer
        {
            static string FilePath => Environment.GetEnvironmentVariable("LANRERIA_PROPERTIES") ?? Path.Combine(Path.GetTempPath(), "lanreria-properties.json");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                IDictionary<string, object> values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var (key, value) in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                        values[key] = value.ValueKind == JsonValueKind.String ? value.GetString() : (object)value.GetBoolean();
                return Task.FromResult(values);
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                File.WriteAllText(FilePath, JsonSerializer.Serialize(properties));
                return Task.CompletedTask;
            }
        }

        class LocationArgs : EventArgs, ILocationEventArgs
        {
            public double lat { get; set; }
            public double lng { get; set; }
        }

        /// <summary>The position is the LANRERIA_LOCATION setting, reported a moment after it is asked for.</summary>
        class SettingLocation : ILocationService
        {
            public event EventHandler<ILocationEventArgs> locationObtained;

            public void ObtainMyLocation()
            {
                var parts = (Environment.GetEnvironmentVariable("LANRERIA_LOCATION") ?? "21.003,105.840").Split(',');
                var args = new LocationArgs { lat = double.Parse(parts[0], CultureInfo.InvariantCulture), lng = double.Parse(parts[1], CultureInfo.InvariantCulture) };
                Device.BeginInvokeOnMainThread(() => locationObtained?.Invoke(this, args));
            }
        }

        static string PhotoPath => Environment.GetEnvironmentVariable("LANRERIA_PHOTO");

        class ConsoleDevice : IDeviceService, IPhoneService, IMediaPicker
        {
            public IPhoneService PhoneService => this;
            public IMediaPicker MediaPicker => this;
            public string GetIdentifier() => "host-" + Environment.MachineName;
            public void DialNumber(string number) => Console.WriteLine("[call] " + number);
            public Task<MediaFile> TakePhotoAsync() => SelectPhotoAsync();
            public Task<MediaFile> SelectPhotoAsync() =>
                Task.FromResult(File.Exists(PhotoPath) ? new MediaFile { Path = PhotoPath, Source = File.OpenRead(PhotoPath) } : null);
        }

        /// <summary>Picks the LANRERIA_PHOTO file, a moment after it is asked for.</summary>
        class FilePicker : IPickImageService
        {
            public event EventHandler<ImageSourceEventArgs> ImageSelected;

            public void selectPicture()
            {
                if (!File.Exists(PhotoPath))
                    return;
                var bytes = File.ReadAllBytes(PhotoPath);
                Device.BeginInvokeOnMainThread(() => ImageSelected?.Invoke(this, new ImageSourceEventArgs(ImageSource.FromStream(() => new MemoryStream(bytes)))));
            }
        }
    }
}
