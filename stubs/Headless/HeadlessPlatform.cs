/*
 * Stand-in for the phone's renderer and device: a headless Xamarin.Forms platform. It gives
 * Device.PlatformServices, Device.Info and the system resources that `new Application()` needs,
 * runs the app's continuations on one main thread whose queue the driver pumps, and keeps each
 * DisplayAlert / DisplayActionSheet open until the driver answers it. Nothing is drawn.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SydeVex.Headless
{
    public static class HeadlessPlatform
    {
        public static MainThread MainThread { get; } = new MainThread();

        public static List<AlertArguments> Alerts { get; } = new List<AlertArguments>();

        public static List<ActionSheetArguments> ActionSheets { get; } = new List<ActionSheetArguments>();

        static bool ready;

        public static void Init()
        {
            if (ready)
                return;
            ready = true;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            MessagingCenter.Subscribe<Page, AlertArguments>(Alerts, Page.AlertSignalName, (page, args) => Alerts.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(ActionSheets, Page.ActionSheetSignalName, (page, args) => ActionSheets.Add(args));
        }
    }

    /// <summary>
    /// The main thread's queue. Async void methods report their start and end here, so the driver
    /// can run the queue until every handler has finished or waits on an open alert.
    /// </summary>
    public class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int operations;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public void Invoke(Action action) => queue.Add(action);

        /// <summary>
        /// Runs queued work until nothing is left running, or until what runs waits on an open
        /// alert or action sheet and no new work comes for a short while.
        /// </summary>
        public void RunUntilIdle(TimeSpan timeout)
        {
            SynchronizationContext.SetSynchronizationContext(this);
            var end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                if (queue.TryTake(out var action, 50))
                {
                    action();
                    continue;
                }
                var open = HeadlessPlatform.Alerts.Count + HeadlessPlatform.ActionSheets.Count > 0;
                if (Volatile.Read(ref operations) == 0 || (open && !queue.TryTake(out action, 200)))
                    return;
                action?.Invoke();
            }
        }
    }

    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => SynchronizationContext.Current != HeadlessPlatform.MainThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => HeadlessPlatform.MainThread.Invoke(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new System.Net.Http.HttpClient().GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => Console.WriteLine("open " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(t => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }));
        }

        public void QuitApplication() => Environment.Exit(0);

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    class HeadlessTicker : Ticker
    {
        protected override void EnableTimer() { }

        protected override void DisableTimer() { }
    }

    class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
