// Stand-in for the phone platform: its main (UI) thread. One dedicated thread runs the actions of a
// queue in order; a SynchronizationContext, an IDispatcher (with real timers) and MAUI's MainThread
// all post to that queue, so "await" on the main thread comes back to it, as on a phone.
// Reflection: MainThread.SetCustomImplementation is internal in MAUI 10.0.100, so Install() calls
// it by reflection. DispatcherProvider.SetCurrent is public.

using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Dispatching;

namespace PhoneHost;

public sealed class MainLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
	readonly BlockingCollection<Action> queue = new();
	readonly Thread thread;

	/// <summary>Called after each action; the host checks there what is on screen now.</summary>
	public Action AfterEachAction;

	/// <summary>Exceptions no one caught on the main thread (a phone would crash).</summary>
	public event Action<Exception> UnhandledException;

	public MainLoop()
	{
		thread = new Thread(Loop) { IsBackground = true, Name = "main" };
		thread.Start();
	}

	public bool IsMainThread => Thread.CurrentThread == thread;

	/// <summary>Makes MAUI's MainThread and Dispatcher use this loop.</summary>
	public void Install()
	{
		DispatcherProvider.SetCurrent(this);
		typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)
			.Invoke(null, [(Func<bool>)(() => IsMainThread), (Action<Action>)Enqueue]);
	}

	public void Enqueue(Action action) => queue.Add(action);

	public void EnqueueAfter(TimeSpan delay, Action action)
	{
		Task.Delay(delay < TimeSpan.Zero ? TimeSpan.Zero : delay).ContinueWith(_ => Enqueue(action));
	}

	void Loop()
	{
		SetSynchronizationContext(this);
		foreach (var action in queue.GetConsumingEnumerable())
		{
			try
			{
				action();
				AfterEachAction?.Invoke();
			}
			catch (Exception e)
			{
				UnhandledException?.Invoke(e);
			}
		}
	}

	// ---- running something on the main thread and waiting for it ----

	public Task<T> InvokeAsync<T>(Func<Task<T>> func)
	{
		var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
		Enqueue(async () =>
		{
			try
			{
				done.SetResult(await func());
			}
			catch (Exception e)
			{
				done.SetException(e);
			}
		});
		return done.Task;
	}

	public Task InvokeAsync(Func<Task> func) => InvokeAsync(async () => { await func(); return true; });

	public Task<T> InvokeAsync<T>(Func<T> func) => InvokeAsync(() => Task.FromResult(func()));

	public Task InvokeAsync(Action action) => InvokeAsync(() => { action(); return true; });

	/// <summary>Runs the action on the main thread and waits for it (inline when already there).</summary>
	public void Run(Action action)
	{
		if (IsMainThread)
			action();
		else
			InvokeAsync(action).GetAwaiter().GetResult();
	}

	// ---- SynchronizationContext ----

	public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

	public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));

	public override SynchronizationContext CreateCopy() => this;

	// ---- IDispatcher / IDispatcherProvider: the same loop for every thread ----

	public IDispatcher GetForCurrentThread() => this;

	public bool IsDispatchRequired => !IsMainThread;

	public bool Dispatch(Action action)
	{
		Enqueue(action);
		return true;
	}

	public bool DispatchDelayed(TimeSpan delay, Action action)
	{
		EnqueueAfter(delay, action);
		return true;
	}

	public IDispatcherTimer CreateTimer() => new LoopTimer(this);

	/// <summary>A timer whose Tick runs on the main loop.</summary>
	sealed class LoopTimer(MainLoop loop) : IDispatcherTimer
	{
		Timer timer;
		int run;
		TimeSpan interval;

		public TimeSpan Interval
		{
			get => interval;
			set
			{
				interval = value;
				if (IsRunning)
				{
					Stop();
					Start();
				}
			}
		}

		public bool IsRepeating { get; set; } = true;

		public bool IsRunning { get; private set; }

		public event EventHandler Tick;

		public void Start()
		{
			if (IsRunning)
				return;
			IsRunning = true;
			int thisRun = ++run;
			var due = interval > TimeSpan.Zero ? interval : TimeSpan.FromMilliseconds(1);
			timer = new Timer(_ => loop.Enqueue(() =>
			{
				if (!IsRunning || thisRun != run)
					return;
				if (!IsRepeating)
					Stop();
				Tick?.Invoke(this, EventArgs.Empty);
			}), null, due, IsRepeating ? due : Timeout.InfiniteTimeSpan);
		}

		public void Stop()
		{
			IsRunning = false;
			run++;
			timer?.Dispose();
			timer = null;
		}
	}
}
