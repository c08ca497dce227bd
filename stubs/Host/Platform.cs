// Stand-in for the Forms platform of the Android head: one main thread that runs posted work,
// awaits and timers, and the platform services Forms asks for. Nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZenreLia.Host
{
    public class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread thread = Thread.CurrentThread;
        private int operations;

        // Async void methods of the app that have not finished yet.
        public int Operations => operations;

        public bool IsMainThread => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback work, object state) => queue.Add((work, state));

        public override void Send(SendOrPostCallback work, object state)
        {
            if (IsMainThread)
                work(state);
            else
            {
                var done = new ManualResetEventSlim();
                Post(_ => { work(state); done.Set(); }, null);
                done.Wait();
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public override SynchronizationContext CreateCopy() => this;

        // Runs one piece of posted work, waiting up to the given time for it.
        public bool RunOne(int milliseconds)
        {
            if (!queue.TryTake(out var item, milliseconds))
                return false;
            item.Item1(item.Item2);
            return true;
        }
    }

    public class HostPlatform : IPlatformServices, ISystemResourcesProvider
    {
        private readonly MainLoop loop;

        public HostPlatform(MainLoop loop) => this.loop = loop;

        public bool IsInvokeRequired => !loop.IsMainThread;

        /// <summary>
        /// Always Dark here, where an Android device reports the theme the user set.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Dark;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => loop.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => loop.Post(__ =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        /// <summary>
        /// Every named size is 14 here, where Android gives each NamedSize its own value.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        public Ticker CreateTicker() => new HostTicker();

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        /// <summary>
        /// Both hash calls throw here, where the Android platform returns a computed hash string.
        /// </summary>
        public string GetHash(string input) => throw new NotSupportedException();

        public string GetMD5Hash(string input) => throw new NotSupportedException();

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Its timer hooks do nothing, so the ticker never fires and Forms animations do not
        /// advance here, unlike on Android.
        /// </summary>
        private class HostTicker : Ticker
        {
            protected override void EnableTimer() { }

            protected override void DisableTimer() { }
        }
    }
}
