// Stand-in for the phone that runs the app (on Android: MainActivity with Forms.Init and the
// renderers): it sets up Xamarin.Forms' platform, registers the device's dependencies, creates
// and starts the app on its one main thread, sends the pages their appearing and disappearing,
// shows alerts and action sheets, and lets a person (the host) or a test use the screen:
// tap, type, pick, switch tabs, go back, answer alerts and hand the app a link.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using IxdeNor.Dependencies;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace IxdeNor.Platform
{
    public sealed class Phone : IDisposable
    {
        readonly List<string> log = new List<string>();
        readonly List<Exception> errors = new List<Exception>();
        readonly List<object> dialogs = new List<object>();
        List<Page> shown = new List<Page>();
        int reportedErrors;

        Phone(PhoneOptions options)
        {
            Options = options;
            Context = new PhoneContext(this);
        }

        /// <summary>The phone in use (one at a time: Xamarin.Forms keeps its platform in static state).</summary>
        public static Phone Current { get; private set; }

        public PhoneOptions Options { get; }

        /// <summary>The app running on the phone.</summary>
        public Application App { get; private set; }

        /// <summary>The screen size and system bars the app is given (App.DeviceDimensions).</summary>
        public IDeviceDimensions Dimensions { get; } = new DeviceDimensions();

        internal PhoneContext Context { get; }

        /// <summary>What the phone did for the app, in order: "open: URI", "view file: PATH", "analytics: ...".</summary>
        public IReadOnlyList<string> Log
        {
            get { lock (log) return log.ToArray(); }
        }

        /// <summary>The URIs the phone was asked to open (browser, mail, phone, other apps, stores), in order.</summary>
        public IReadOnlyList<string> OpenedUris => Log.Where(l => l.StartsWith("open: ")).Select(l => l.Substring(6)).ToList();

        /// <summary>Exceptions that reached the main loop (the app would have crashed).</summary>
        public IReadOnlyList<Exception> Errors
        {
            get { lock (errors) return errors.ToArray(); }
        }

        /// <summary>Raised when the app asks to quit (Application.Quit).</summary>
        public event Action QuitRequested;

        /// <summary>
        /// Sets up the phone, creates the app with createApp on the main thread (after the device's
        /// dependencies are registered), starts it and waits until it is idle.
        /// </summary>
        public static Phone Start(Func<Application> createApp, PhoneOptions options = null)
        {
            Current?.Dispose();
            var phone = new Phone(options ?? new PhoneOptions());
            Current = phone;
            phone.Run(() =>
            {
                phone.SetUp();
                phone.App = createApp();
                if (Application.Current != phone.App)
                    Application.Current = phone.App;
                phone.App.SendStart();
            });
            phone.WaitIdle();
            return phone;
        }

        void SetUp()
        {
            Directory.CreateDirectory(Options.DataFolder);
            Xamarin.Essentials.Preferences.Folder = Options.DataFolder;
            Device.PlatformServices = new PhonePlatformServices(this);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            // The app's field initialisers read IApp and IAppVersion: all before the app is created.
            DependencyService.RegisterSingleton<IApp>(new DeviceApp());
            DependencyService.RegisterSingleton<IAppVersion>(new DeviceAppVersion(this));
            DependencyService.RegisterSingleton<IArApp>(new DeviceArApp(this));
            DependencyService.RegisterSingleton<ICalvalixApp>(new DeviceCalvalixApp(this));
            DependencyService.RegisterSingleton<FileSystem>(new DeviceFileSystem(this));
            DependencyService.RegisterSingleton<FileViewer>(new DeviceFileViewer(this));
            DependencyService.RegisterSingleton<Analytics>(new DeviceAnalytics(this));
            DependencyService.RegisterSingleton<Localization>(new DeviceLocalization(this));
            IxdeNor.App.DeviceDimensions = Dimensions;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (_, alert) => dialogs.Add(alert));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (_, sheet) => dialogs.Add(sheet));
            Xamarin.Essentials.OpenedUris.Opened += OnOpened;
        }

        void OnOpened(string uri)
        {
            lock (log)
                log.Add("open: " + uri);
        }

        /// <summary>Records and prints what the device did for the app.</summary>
        internal void Report(string line)
        {
            lock (log)
                log.Add(line);
            Options.Output?.WriteLine($"[phone] {line}");
        }

        internal void Crash(Exception e)
        {
            lock (errors)
                errors.Add(e);
            Options.Output?.WriteLine($"[crash] {e}");
        }

        internal void RequestQuit()
        {
            QuitRequested?.Invoke();
        }

        /// <summary>
        /// After each piece of work on the main thread, the pages that came into view get a
        /// renderer (IsPlatformEnabled: alerts wait for it) and their Appearing, those that left it
        /// their Disappearing, as the renderers send them. Popups send their own.
        /// </summary>
        internal void AfterWork()
        {
            if (App == null || Application.Current != App)
                return;
            var modals = App.MainPage?.Navigation.ModalStack;
            var now = ScreenModel.Chain(modals != null && modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage).ToList();
            foreach (var page in now.Concat(PopupNavigation.Instance.PopupStack).Where(p => !p.IsPlatformEnabled))
                page.IsPlatformEnabled = true;
            var before = shown;
            shown = now;
            foreach (var page in Enumerable.Reverse(before).Where(p => !now.Contains(p)))
                page.SendDisappearing();
            foreach (var page in now.Where(p => !before.Contains(p)))
                page.SendAppearing();
        }

        /// <summary>Runs the action on the main thread (as the app's code runs) and waits for it.</summary>
        public void Run(Action action)
        {
            MainThread.Instance.Invoke(Context, () =>
            {
                action();
                return 0;
            });
        }

        /// <summary>Runs the function on the main thread and returns its result.</summary>
        public T Run<T>(Func<T> function)
        {
            return MainThread.Instance.Invoke(Context, function);
        }

        /// <summary>The screen now, as text (see Execute for the commands that use its numbers).</summary>
        public string Screen()
        {
            return Run(() => ScreenModel.Build(this).Text);
        }

        /// <summary>The page whose content the screen shows (a popup, a modal page, the current page of the main page).</summary>
        public Page TopPage()
        {
            return Run(() => ScreenModel.Build(this).Leaf);
        }

        /// <summary>
        /// Waits until the app is idle: no work on the main thread or HTTP request in flight, and
        /// nothing for Options.Quiet; at most Options.Timeout. Throws if the app crashed.
        /// </summary>
        public void WaitIdle()
        {
            Settle();
            ThrowIfCrashed();
        }

        void Settle()
        {
            var clock = Stopwatch.StartNew();
            while (!MainThread.Instance.IsIdle(Options.Quiet) && clock.Elapsed < Options.Timeout)
                Thread.Sleep(10);
        }

        /// <summary>Waits (at most Options.Timeout) until the condition, checked on the main thread, holds.</summary>
        public void WaitUntil(Func<bool> condition, string what = "the condition")
        {
            var clock = Stopwatch.StartNew();
            while (!Run(condition))
            {
                ThrowIfCrashed();
                if (clock.Elapsed > Options.Timeout)
                    throw new TimeoutException($"Waited {Options.Timeout.TotalSeconds} s for {what}. The screen:\n{Screen()}");
                Thread.Sleep(20);
            }
            ThrowIfCrashed();
        }

        /// <summary>Waits until the screen shows the text (ignoring case) and returns the screen.</summary>
        public string WaitFor(string text)
        {
            string screen = null;
            WaitUntil(() => (screen = ScreenModel.Build(this).Text).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0, $"\"{text}\" on the screen");
            return screen;
        }

        /// <summary>Taps the numbered element.</summary>
        public void Tap(int number) => Act(m => ByNumber(m, number), i => i.Tap != null, i => i.Tap(), "tap");

        /// <summary>Taps the element that the text names (see the class notes on names); waits for it to appear.</summary>
        public void Tap(string name) => Act(m => m.Find(name, i => i.Tap != null), i => i.Tap != null, i => i.Tap(), $"tap \"{name}\"");

        /// <summary>Types the text into the numbered entry (its text becomes the text).</summary>
        public void Type(int number, string text) => Act(m => ByNumber(m, number), i => i.Type != null, i => i.Type(text), "type into");

        /// <summary>Types the text into the entry that the name names (its placeholder, its text, or a label above it).</summary>
        public void Type(string name, string text) => Act(m => m.Find(name, i => i.Type != null), i => i.Type != null, i => i.Type(text), $"type into \"{name}\"");

        /// <summary>Picks the item at the index (from 0) of the numbered picker.</summary>
        public void Pick(int number, int index) => Act(m => ByNumber(m, number), i => i.Pick != null, i => PickAt(i, index), "pick in");

        /// <summary>Picks the item at the index (from 0) of the picker that the name names (its title, its choice, or a label above it).</summary>
        public void Pick(string name, int index) => Act(m => m.Find(name, i => i.Pick != null), i => i.Pick != null, i => PickAt(i, index), $"pick in \"{name}\"");

        /// <summary>Picks the item with the text in the picker that the name names.</summary>
        public void Pick(string name, string item) => Act(m => m.Find(name, i => i.Pick != null), i => i.Pick != null,
            i => PickAt(i, i.Choices.ToList().FindIndex(c => string.Equals(c, item, StringComparison.OrdinalIgnoreCase))), $"pick \"{item}\" in \"{name}\"");

        static void PickAt(ScreenItem item, int index)
        {
            if (index < 0 || index >= item.Choices.Count)
                throw new InvalidOperationException($"The picker has no item {index}: {string.Join(" | ", item.Choices)}.");
            item.Pick(index);
        }

        /// <summary>Switches to the tab with the number (from 1) of the tabbed page on the screen.</summary>
        public void Tab(int number) => SwitchTab(t => number - 1, $"tab {number}");

        /// <summary>Switches to the tab with the title.</summary>
        public void Tab(string title) => SwitchTab(t => t.Children.ToList().FindIndex(p => string.Equals(p.Title, title, StringComparison.OrdinalIgnoreCase)), $"tab \"{title}\"");

        void SwitchTab(Func<TabbedPage, int> index, string what)
        {
            Act(m => m.Tabs == null ? null : new ScreenItem { Element = m.Tabs }, _ => true, item =>
            {
                var tabs = (TabbedPage)item.Element;
                var i = index(tabs);
                if (i < 0 || i >= tabs.Children.Count)
                    throw new InvalidOperationException($"No {what}: {string.Join(" | ", tabs.Children.Select(p => p.Title))}.");
                tabs.CurrentPage = tabs.Children[i];
            }, what);
        }

        /// <summary>
        /// The back button: closes the top popup (unless the page keeps it), else the top modal page
        /// goes back or closes, else the main page goes back (its navigation stack, its tab).
        /// At the root nothing in the app happens (the phone would leave it).
        /// </summary>
        public void Back()
        {
            Act(m => new ScreenItem(), _ => true, _ =>
            {
                var popups = PopupNavigation.Instance.PopupStack;
                if (popups.Count > 0)
                {
                    var popup = popups[popups.Count - 1];
                    // The page's own back handling counts only when the app overrides it.
                    var own = popup.GetType().GetMethod("OnBackButtonPressed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    if (own.DeclaringType.Assembly == typeof(Page).Assembly || own.DeclaringType == typeof(PopupPage) || !popup.SendBackButtonPressed())
                        PopupNavigation.Instance.RemovePageAsync(popup);
                    return;
                }
                var modals = App.MainPage.Navigation.ModalStack;
                if (modals.Count > 0)
                {
                    var modal = modals[modals.Count - 1];
                    if (!modal.SendBackButtonPressed())
                        App.MainPage.Navigation.PopModalAsync();
                    return;
                }
                if (!App.MainPage.SendBackButtonPressed())
                    Options.Output?.WriteLine("[phone] back at the root: the phone would leave the app");
            }, "go back");
        }

        /// <summary>Answers the open alert or action sheet with the button that has the text.</summary>
        public void Answer(string button)
        {
            WaitIdle();
            Run(() =>
            {
                var dialog = dialogs.LastOrDefault() ?? throw new InvalidOperationException("No alert or action sheet is open.");
                bool Is(string s) => s != null && string.Equals(s.Trim(), button.Trim(), StringComparison.OrdinalIgnoreCase);
                if (dialog is AlertArguments alert && (Is(alert.Accept) || Is(alert.Cancel)))
                {
                    dialogs.Remove(dialog);
                    alert.SetResult(Is(alert.Accept));
                }
                else if (dialog is ActionSheetArguments sheet && new[] { sheet.Cancel, sheet.Destruction }.Concat(sheet.Buttons ?? new string[0]).FirstOrDefault(Is) is string chosen)
                {
                    dialogs.Remove(dialog);
                    sheet.SetResult(chosen);
                }
                else
                    throw new InvalidOperationException($"The open dialog has no button \"{button}\":\n{Dialog}");
            });
            WaitIdle();
        }

        /// <summary>The phone hands the app a link (an https link to the app's host, as from a browser or mail).</summary>
        public void OpenUrl(string uri)
        {
            WaitIdle();
            Run(() =>
            {
                ((IxdeNor.App)App).HandleUrl(new Uri(uri));
            });
            WaitIdle();
        }

        /// <summary>The open alert or action sheet as the screen shows it, or null.</summary>
        internal string Dialog
        {
            get
            {
                switch (dialogs.LastOrDefault())
                {
                    case AlertArguments alert:
                        return $"-- alert: {alert.Title} --\n{(string.IsNullOrEmpty(alert.Message) ? "" : alert.Message + "\n")}"
                            + $"answer: {string.Join(" | ", new[] { alert.Cancel, alert.Accept }.Where(b => b != null))}\n";
                    case ActionSheetArguments sheet:
                        return $"-- action sheet: {sheet.Title} --\n"
                            + $"answer: {string.Join(" | ", new[] { sheet.Destruction }.Concat(sheet.Buttons ?? new string[0]).Concat(new[] { sheet.Cancel }).Where(b => b != null))}\n";
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Waits until the app is idle, then for the target (at most Options.Timeout, while the
        /// loading indicator is shown or the target is not there yet), acts on it on the main
        /// thread and waits until the app is idle again.
        /// </summary>
        void Act(Func<ScreenModel, ScreenItem> find, Func<ScreenItem, bool> usable, Action<ScreenItem> act, string what)
        {
            WaitIdle();
            var clock = Stopwatch.StartNew();
            while (true)
            {
                var failure = Run(() =>
                {
                    var model = ScreenModel.Build(this);
                    if (Dialog != null)
                        return $"Cannot {what}: an alert is open.\n{model.Text}";
                    if (Acr.UserDialogs.UserDialogs.Instance is Acr.UserDialogs.UserDialogs loading && loading.IsLoading)
                        return $"Cannot {what}: the loading indicator is shown.\n{model.Text}";
                    var item = find(model);
                    if (item == null || !usable(item))
                        return $"Cannot {what}: not on the screen.\n{model.Text}";
                    if (!item.Enabled)
                        return $"Cannot {what}: {item.Number} is disabled.\n{model.Text}";
                    act(item);
                    return null;
                });
                if (failure == null)
                    break;
                if (clock.Elapsed > Options.Timeout || failure.Contains("an alert is open"))
                    throw new InvalidOperationException(failure);
                Thread.Sleep(50);
            }
            WaitIdle();
        }

        static ScreenItem ByNumber(ScreenModel model, int number)
        {
            return number >= 1 && number <= model.Items.Count ? model.Items[number - 1] : null;
        }

        void ThrowIfCrashed()
        {
            lock (errors)
            {
                if (reportedErrors < errors.Count)
                {
                    var e = errors[reportedErrors];
                    reportedErrors = errors.Count;
                    throw new InvalidOperationException("The app crashed: " + e.Message, e);
                }
            }
        }

        /// <summary>
        /// One command of the screen (the host's standard input): tap N, type N TEXT, pick N INDEX,
        /// tab N, back, answer TEXT, url URI; N may also be a text that names the element. Returns
        /// the screen after it (or what went wrong, then the screen).
        /// </summary>
        public string Execute(string command)
        {
            var parts = (command ?? "").Trim().Split(new[] { ' ' }, 2);
            var verb = parts[0].ToLowerInvariant();
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            var args = rest.Split(new[] { ' ' }, 2);
            var first = args[0];
            var tail = args.Length > 1 ? args[1] : "";
            var isNumber = int.TryParse(first, out var n);
            try
            {
                switch (verb)
                {
                    case "":
                        WaitIdle();
                        break;
                    case "tap":
                        if (isNumber) Tap(n); else Tap(rest);
                        break;
                    case "type":
                        if (isNumber) Type(n, tail); else throw new InvalidOperationException("type N TEXT");
                        break;
                    case "pick":
                        if (isNumber && int.TryParse(tail, out var index)) Pick(n, index); else throw new InvalidOperationException("pick N INDEX");
                        break;
                    case "tab":
                        if (isNumber) Tab(n); else Tab(rest);
                        break;
                    case "back":
                        Back();
                        break;
                    case "answer":
                        Answer(rest);
                        break;
                    case "url":
                        OpenUrl(rest);
                        break;
                    default:
                        throw new InvalidOperationException("Commands: tap N, type N TEXT, pick N INDEX, tab N, back, answer TEXT, url URI, quit.");
                }
                return Screen();
            }
            catch (Exception e)
            {
                var message = e.Message.Split('\n')[0];
                return $"! {message}\n{Screen()}";
            }
        }

        /// <summary>Puts the phone away: closes its popups and dialogs and stops its app's pending work.</summary>
        public void Dispose()
        {
            if (Context.IsClosed)
                return;
            Run(() =>
            {
                foreach (var popup in PopupNavigation.Instance.PopupStack.Reverse().ToList())
                    PopupNavigation.Instance.RemovePageAsync(popup, false);
                if (Acr.UserDialogs.UserDialogs.Instance is Acr.UserDialogs.UserDialogs loading && loading.IsLoading)
                    loading.HideLoading();
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
                Xamarin.Essentials.OpenedUris.Opened -= OnOpened;
                if (Application.Current == App)
                    Application.Current = null;
            });
            Context.Close();
            if (Current == this)
                Current = null;
        }
    }
}
