// Stand-in for the phone platform: starts the app the way a phone's launcher would and plays the
// screen. It installs the main thread (MainLoop), the device services (Essentials) and the dialogs
// (AlertSubscription), creates the app and its window, raises the window lifecycle (created,
// activated, sleep, resume), shows pages (Appearing/Disappearing as they come on and go off
// screen, as a platform's renderer does) and prints what the user would see.
// Reflection: the private Page.FlushPendingActions (shows the dialogs a page asked for before it was
// on screen; the platform's NavigatedTo runs it). Page.SendAppearing, SendDisappearing and
// VisualElement.IsPlatformEnabled are public (marked "for internal use").

using System.Collections.Concurrent;
using System.Reflection;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;

namespace PhoneHost;

public class HostOptions
{
	/// <summary>The phone's storage: AppData and Cache folders, the secure storage file (securestorage.json), and the preferences file by default.</summary>
	public string DataFolder { get; set; } = "phone-data";

	/// <summary>The preferences JSON file; default DataFolder/preferences.json.</summary>
	public string PrefsFile { get; set; }

	/// <summary>Where FileSystem.OpenAppPackageFileAsync reads; default the host's own folder.</summary>
	public string PackageFolder { get; set; } = AppContext.BaseDirectory;

	/// <summary>A tablet (DeviceIdiom.Tablet) instead of a phone.</summary>
	public bool Tablet { get; set; }

	/// <summary>Write what happens to the console too (it is always kept in Host.Lines).</summary>
	public bool Echo { get; set; } = true;
}

public static class Host
{
	static readonly List<string> lines = [];
	static readonly List<Snackbar> toasts = [];
	static List<Page> screen = [];
	static List<Popup> popups = [];
	static bool refreshing;

	/// <summary>The phone's main thread.</summary>
	public static MainLoop Loop { get; } = new();

	public static HostOptions Options { get; private set; }
	public static HostPreferences Preferences { get; private set; }
	public static HostFileSystem FileSystem { get; private set; }
	public static HostAppActions AppActions { get; private set; }
	public static HostClipboard Clipboard { get; } = new();
	public static HostFilePicker FilePicker { get; } = new();
	public static HostDeviceInfo DeviceInfo { get; private set; }

	public static MauiApp MauiApp { get; private set; }
	public static Application App { get; private set; }
	public static Window Window { get; private set; }

	/// <summary>
	/// What the user answers to the next dialogs, in order: for an alert a bool or the button text,
	/// for an action sheet the button text, for a prompt the text entered (null = cancel).
	/// A dialog with no answer waiting is cancelled.
	/// </summary>
	public static ConcurrentQueue<object> Answers { get; } = new();

	/// <summary>Everything printed so far (dialogs, toasts, screens, shares...).</summary>
	public static IReadOnlyList<string> Lines
	{
		get
		{
			lock (lines)
				return lines.ToArray();
		}
	}

	public static event Action<string> Printed;

	/// <summary>Toasts (snackbars) shown so far; Snackbar.Tap() taps one's action button.</summary>
	public static IReadOnlyList<Snackbar> Toasts
	{
		get
		{
			lock (toasts)
				return toasts.ToArray();
		}
	}

	/// <summary>The pages on screen now, outermost first (read on the main thread).</summary>
	public static IReadOnlyList<Page> OnScreen => screen;

	/// <summary>Exceptions nothing caught on the main thread.</summary>
	public static ConcurrentQueue<Exception> Errors { get; } = new();

	public static void Print(string line)
	{
		lock (lines)
			lines.Add(line);
		if (Options?.Echo ?? true)
			Console.WriteLine("[phone] " + line);
		Printed?.Invoke(line);
	}

	/// <summary>
	/// Installs the platform, creates the app and its window on the main thread, and returns once
	/// the first screen is shown. May be called again (a new app, like a fresh launch).
	/// </summary>
	public static void Start(HostOptions options = null)
	{
		Options = options ??= new HostOptions();
		Preferences = new HostPreferences(options.PrefsFile ?? Path.Combine(options.DataFolder, "preferences.json"));
		FileSystem = new HostFileSystem(options.DataFolder, options.PackageFolder);
		AppActions = new HostAppActions();
		DeviceInfo = new HostDeviceInfo(options.Tablet);
		Loop.Install();
		Essentials.Install(Preferences, new HostSecureStorage(Path.Combine(options.DataFolder, "securestorage.json")), FileSystem, AppActions, Clipboard, FilePicker, DeviceInfo);
		Loop.UnhandledException -= OnUnhandled;
		Loop.UnhandledException += OnUnhandled;
		Loop.AfterEachAction = Refresh;
		PrintToasts();

		Loop.Run(() =>
		{
			screen = [];
			Print($"START {(options.Tablet ? "tablet" : "phone")}, preferences {Path.GetFullPath(Preferences.FilePath)}");
			MauiApp = TcIoTCommunicator.MauiProgram.CreateMauiApp();
			App = (Application)MauiApp.Services.GetRequiredService<IApplication>();
			Window = (Window)((IApplication)App).CreateWindow(new ActivationState(new MauiContext(MauiApp.Services)));
			AlertSubscription.Attach(Window);
			Lifecycle("created", w => w.Created());
			Lifecycle("activated", w => w.Activated());
		});
	}

	/// <summary>The app goes to the background (home button).</summary>
	public static void Sleep()
	{
		Loop.Run(() =>
		{
			Lifecycle("deactivated", w => w.Deactivated());
			Lifecycle("stopped", w => w.Stopped());
		});
	}

	/// <summary>The app comes back to the foreground.</summary>
	public static void Resume()
	{
		Loop.Run(() =>
		{
			Lifecycle("resumed", w => w.Resumed());
			Lifecycle("activated", w => w.Activated());
		});
	}

	/// <summary>The user closes the app: its window goes to the background and is destroyed.</summary>
	public static void Stop()
	{
		Loop.Run(() =>
		{
			if (Window is null)
				return;
			Lifecycle("deactivated", w => w.Deactivated());
			Lifecycle("stopped", w => w.Stopped());
			Print("WINDOW destroying");
			((IWindow)Window).Destroying();
			foreach (var page in screen.AsEnumerable().Reverse())
				page.SendDisappearing();
			screen = [];
			Window = null;
		});
	}

	/// <summary>The hardware back button.</summary>
	public static void Back() => Loop.Run(() => Lifecycle("back button", w => w.BackButtonClicked()));

	/// <summary>A link of the app's scheme was opened (from a browser, a QR code, ...).</summary>
	public static void OpenLink(string uri)
	{
		Loop.Run(() =>
		{
			Print("LINK " + uri);
			if (!uri.StartsWith(TcIoTCommunicator.Constants.CustomUrlAppScheme + "://"))
				Print("  (not the app's scheme " + TcIoTCommunicator.Constants.CustomUrlAppScheme + "://)");
			App.SendOnAppLinkRequestReceived(new Uri(uri));
		});
	}

	/// <summary>The user taps the home-screen shortcut with this id; false when the app set none.</summary>
	public static bool FireAppAction(string id)
	{
		bool fired = false;
		Loop.Run(() => fired = AppActions.Fire(id));
		return fired;
	}

	// ---- running things on the main thread ----

	public static Task RunOnMain(Func<Task> func) => Loop.InvokeAsync(func);
	public static Task<T> RunOnMain<T>(Func<Task<T>> func) => Loop.InvokeAsync(func);
	public static Task<T> RunOnMain<T>(Func<T> func) => Loop.InvokeAsync(func);
	public static Task RunOnMain(Action action) => Loop.InvokeAsync(action);

	/// <summary>Completes once everything queued on the main thread before it has run.</summary>
	public static Task WaitIdle() => Loop.InvokeAsync(() => { });

	// ---- the screen ----

	static void Lifecycle(string name, Action<IWindow> raise)
	{
		Print("WINDOW " + name);
		raise(Window);
		Refresh();
	}

	static void OnUnhandled(Exception e)
	{
		Errors.Enqueue(e);
		Print("UNHANDLED on main thread: " + e);
	}

	/// <summary>
	/// Works out which pages are on screen now and, like a platform renderer, sends Disappearing to
	/// those that went and Appearing to those that came. Runs after every main-thread action.
	/// </summary>
	public static void Refresh()
	{
		if (refreshing || Window is null)
			return;
		refreshing = true;
		try
		{
			for (int round = 0; round < 10; round++)
			{
				var modals = Window.Page?.Navigation.ModalStack ?? [];
				foreach (var page in modals.Prepend(Window.Page))
					EnablePlatform(page);
				var now = new List<Page>();
				Visible(modals.Count > 0 ? modals[^1] : Window.Page, now);
				if (now.SequenceEqual(screen))
					break;
				var gone = screen.Where(x => !now.Contains(x)).Reverse().ToList();
				var came = now.Where(x => !screen.Contains(x)).ToList();
				screen = now;
				foreach (var page in gone)
					page.SendDisappearing();
				foreach (var page in came)
					page.SendAppearing();
				Print("SCREEN " + string.Join(" > ", now.Select(Describe)));
			}
			var open = OpenPopups.All.ToList();
			foreach (var popup in open.Except(popups))
				Print("POPUP shown " + popup.GetType().Name);
			foreach (var popup in popups.Except(open))
				Print("POPUP closed " + popup.GetType().Name);
			popups = open;
		}
		finally
		{
			refreshing = false;
		}
	}

	static void Visible(Page page, List<Page> list)
	{
		if (page is null)
			return;
		list.Add(page);
		switch (page)
		{
			case NavigationPage navigation:
				Visible(navigation.CurrentPage, list);
				break;
			case TabbedPage tabbed:
				Visible(tabbed.CurrentPage, list);
				break;
			case FlyoutPage flyout:
				// A tablet shows the flyout beside the detail; a phone only while it is slid out.
				if (Options.Tablet || flyout.IsPresented)
					Visible(flyout.Flyout, list);
				Visible(flyout.Detail, list);
				break;
		}
	}

	static readonly MethodInfo flushPendingActions = typeof(Page).GetMethod("FlushPendingActions", BindingFlags.Instance | BindingFlags.NonPublic);

	/// <summary>
	/// A platform gives every page in the window (all tabs, the whole navigation stack) its native
	/// view; until then a page holds its dialogs back (Page.IsPlatformEnabled) and shows them once
	/// navigated to (the private Page.FlushPendingActions, which NavigatedTo would run).
	/// </summary>
	static void EnablePlatform(Page page)
	{
		if (page is null)
			return;
		if (!page.IsPlatformEnabled)
		{
			page.IsPlatformEnabled = true;
			flushPendingActions.Invoke(page, [page, EventArgs.Empty]);
		}
		IEnumerable<Page> children = page switch
		{
			NavigationPage navigation => navigation.Navigation.NavigationStack,
			TabbedPage tabbed => tabbed.Children,
			FlyoutPage flyout => [flyout.Flyout, flyout.Detail],
			_ => [],
		};
		foreach (var child in children)
			EnablePlatform(child);
	}

	static string Describe(Page page) => string.IsNullOrEmpty(page.Title) ? page.GetType().Name : $"{page.GetType().Name} \"{page.Title}\"";

	// ---- toasts ----

	static bool toastsWired;

	/// <summary>Prints each toast the app shows (CommunityToolkit.Maui stand-in's Snackbar.Shown) and keeps it in Toasts.</summary>
	static void PrintToasts()
	{
		if (toastsWired)
			return;
		toastsWired = true;
		Snackbar.Shown += (_, toast) =>
		{
			lock (toasts)
				toasts.Add(toast);
			Print($"TOAST {toast.Text}" + (string.IsNullOrEmpty(toast.ActionButtonText) || toast.Action is null ? "" : $" [{toast.ActionButtonText}]"));
		};
	}
}
