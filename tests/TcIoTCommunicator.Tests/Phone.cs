using System.Reflection;
using System.Text.Json.Nodes;
using CommunityToolkit.Mvvm.Messaging;
using PhoneHost;
using TcIoTCommunicator.Views;

namespace TcIoTCommunicator.Tests;

/// <summary>
/// Starts the app on the phone host (stubs/PhoneHost) with a fresh preferences file, and waits for
/// what the user would see.
/// </summary>
public static class Phone
{
    public const string Topic = "Plant";

    /// <summary>A device's retained description, as a device publishes it.</summary>
    public const string Desc = "{\"Timestamp\":\"2024-05-13T10:15:30.123\",\"Online\":\"true\",\"Icon\":\"Gear\",\"PermittedUsers\":\"*\"}";

    /// <summary>The phone's main view (tabs: device list, settings).</summary>
    public static MainView Main => (MainView)((NavigationPage)Host.Window.Page).RootPage;

    public static TwincatListViewModel List => (TwincatListViewModel)Main.Children[0].BindingContext;

    public static DeviceModel Listed(string name) => List.ListTwincat.FirstOrDefault(d => d.Name == name);

    /// <summary>
    /// A fresh launch. With a broker port the preferences hold its connection settings, as if entered
    /// before; extra preference values may be given.
    /// </summary>
    public static void Start(int? brokerPort = null, bool tablet = false, params (string Key, object Value)[] preferences)
    {
        string folder = Directory.CreateTempSubdirectory("phone").FullName;
        var prefs = new JsonObject();
        if (brokerPort != null)
        {
            prefs["BrokerAddress"] = "127.0.0.1";
            prefs["BrokerPort"] = brokerPort;
            prefs["BrokerTopic"] = Topic;
        }
        foreach (var (key, value) in preferences)
            prefs[key] = JsonValue.Create(value);
        File.WriteAllText(Path.Combine(folder, "preferences.json"), prefs.ToJsonString());

        while (Host.Answers.TryDequeue(out _)) { }
        if (Host.Window != null)
        {
            // The previous app is left the way the user closes it, so its broker connection ends.
            Host.RunOnMain(async () =>
            {
                if (Host.Window.Page is NavigationPage navigation)
                    await navigation.PopToRootAsync(false);
                else if (Host.Window.Page is MainViewTablet { Detail: NavigationPage detail })
                    await detail.PopToRootAsync(false);
            }).GetAwaiter().GetResult();
            object previousList = Host.Window.Page switch
            {
                NavigationPage { RootPage: MainView main } => main.Children[0].BindingContext,
                MainViewTablet flyout => ((NavigationPage)flyout.Flyout).RootPage.BindingContext,
                _ => null,
            };
            Host.Back();

            // On a phone its process would end with it. Here it stays in this process, so it gets
            // no more messages, and a reconnect loop it still runs (its broker went away while it
            // was in front) is ended the way a refresh ends it; else it would connect with the
            // next app's settings and client id.
            WeakReferenceMessenger.Default.Reset();
            if (previousList != null && Field("isCyclicReconnect").GetValue(previousList) is true)
            {
                Field("abortCyclicReconnect").SetValue(previousList, true);
                ((CancellationTokenSource)Field("cyclicReconnectCancellationToken").GetValue(previousList)).Cancel();
                for (int i = 0; Field("isCyclicReconnect").GetValue(previousList) is true && i < 200; i++)
                    Thread.Sleep(50);
            }
        }
        firstToast = Host.Toasts.Count;
        Host.Start(new HostOptions { DataFolder = folder, Tablet = tablet, Echo = false });
    }

    private static FieldInfo Field(string name) => typeof(TwincatListViewModel).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);

    /// <summary>Waits until the condition, read on the main thread, holds.</summary>
    public static async Task Until(Func<bool> condition, string what, int seconds = 15)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        while (!await Host.RunOnMain(condition))
        {
            if (DateTime.UtcNow > deadline)
                throw new TimeoutException($"{what}; the phone showed:\n{string.Join("\n", Host.Lines.TakeLast(30))}");
            await Task.Delay(50);
        }
    }

    public static Task UntilPrinted(string text, int seconds = 15) => Until(() => Host.Lines.Any(l => l.Contains(text)), $"no \"{text}\"", seconds);

    private static int firstToast;

    /// <summary>The toasts shown since this launch.</summary>
    public static IEnumerable<CommunityToolkit.Maui.Alerts.Snackbar> Toasts => Host.Toasts.Skip(firstToast);

    public static Task UntilToast(string text, int seconds = 15) => Until(() => Toasts.Any(t => t.Text == text), $"no toast \"{text}\"", seconds);

    /// <summary>The page on top of the screen (the innermost page shown).</summary>
    public static Page Top => Host.OnScreen.LastOrDefault();
}
