/*
 * Checks the settings page from the app's start, and that what it stores is what the device list
 * connects with. The local Start records how many host lines exist before launching, so Shown only
 * matches text printed by this launch. Tests act as the user does: through the settings view
 * model, by typing into entries found by placeholder, or by feeding codes to the stub camera via
 * Camera and Scan. They check the results in Settings and Host.Preferences, and, where a
 * connection should take effect, wait for the device published under that test's own topic to
 * appear in the list.
 */
using BarcodeScanning;
using Newtonsoft.Json;
using PhoneHost;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using TcIoTCommunicator.Resources.Localization;
using TcIoTCommunicator.Views;

using static TcIoTCommunicator.Tests.Phone;

namespace TcIoTCommunicator.Tests;

/// <summary>
/// The settings page from the program's start: the primary connection entered or loaded (recent
/// connections, star menu, QR code) is what the device list connects with; the fallback page's
/// broker is used while the primary one is down.
/// </summary>
[Collection("broker")]
public class SettingsTests(Broker broker)
{
    /// <summary>
    /// View model of the second tab, the settings page.
    /// </summary>
    private static SettingsViewModel Page => (SettingsViewModel)Main.Children[1].BindingContext;

    /// <summary>
    /// True once the list holds a device of that name.
    /// </summary>
    private static bool Listed(TwincatListViewModel list, string name) => list.ListTwincat.Any(d => d.Name == name);

    /// <summary>A device on its own topic, so tests do not see each other's devices.</summary>
    private async Task<Broker.Peer> Device(string topic, string name)
    {
        // The device only publishes its retained description; listing it is enough to show which
        // broker and topic the app used.
        var device = await broker.Connect();
        await device.Publish($"{topic}/{name}/Main/Desc", Desc, retain: true);
        return device;
    }

    /// <summary>
    /// A recent connection to the local test broker under the given topic; the name and favourite
    /// flag serve the star menu and favourite tests.
    /// </summary>
    private ConnectionDetailsModel Connection(string topic, string name = null, bool favorite = false) =>
        new("127.0.0.1", broker.Port, "", topic, "", "", "None", "", "", "", false) { CustomConnectionName = name, IsFavorite = favorite };

    /// <summary>
    /// A preference pair that starts a launch with these recent connections, serialized as JSON
    /// under RecentConnections.
    /// </summary>
    private static (string, object) Recent(params ConnectionDetailsModel[] connections) => ("RecentConnections", JsonConvert.SerializeObject(connections));

    /// <summary>Types into the page's entry with this placeholder, as the user does.</summary>
    private static void Type(Page page, string placeholder, string text) =>
        page.GetVisualTreeDescendants().OfType<Entry>().Single(e => e.Placeholder == placeholder).Text = text;

    /// <summary>
    /// Count of host lines at this test's launch; Shown skips everything before it.
    /// </summary>
    private int mark;

    /// <summary>A fresh launch; Shown then sees only what this launch prints (Host.Lines keeps earlier tests' lines).</summary>
    private void Start(int? brokerPort = null, bool tablet = false, params (string, object)[] preferences)
    {
        // Set before launching, so lines printed while the app starts are counted as this
        // launch's.
        mark = Host.Lines.Count;
        Phone.Start(brokerPort, tablet, preferences);
    }

    /// <summary>Waits for a toast, alert or screen line with this text since the launch.</summary>
    private Task Shown(string text) => Phone.Until(() => Host.Lines.Skip(mark).Any(l => l.Contains(text)), $"no \"{text}\"");

    /// <summary>
    /// Tab 0 is the device list and tab 1 the settings.
    /// </summary>
    private static Task Show(int tab) => Host.RunOnMain(() => Main.CurrentPage = Main.Children[tab]);

    [Fact]
    public async Task EnteredSettingsAreStoredAndTheListConnectsWithThemOnReturningToIt()
    {
        await using var device = await Device("Entered", "Press");
        Start();
        // Without a broker port in the preferences, the launch is expected to open on the settings
        // tab.
        await Phone.Until(() => Main.CurrentPage == Main.Children[1], "the settings tab is not selected");

        await Host.RunOnMain(() =>
        {
            Type(Main.Children[1], LocalizationV2.LOCSettingsBrokerAddress, "127.0.0.1");
            // The port entry is found by its placeholder "1883".
            Type(Main.Children[1], "1883", broker.Port.ToString());
            Type(Main.Children[1], LocalizationV2.LOCSettingsTopic, "Entered");
        });
        // Typing alone stores the preferences, with no save step.
        Assert.Equal(("127.0.0.1", broker.Port, "Entered"), (Host.Preferences.Get("BrokerAddress", ""), Host.Preferences.Get("BrokerPort", 0), Host.Preferences.Get("BrokerTopic", "")));
        await Show(0);

        await Phone.Until(() => Listed(List, "Press"), "the device of the entered broker is not listed");
        // The connection the list used is recorded as the only recent connection.
        var recent = Settings.RecentConnections.Single();
        Assert.Equal(("127.0.0.1", broker.Port, "Entered"), (recent.BrokerAddress, recent.BrokerPort, recent.BrokerTopic));
    }

    [Fact]
    public async Task OnATabletAChangedSettingAsksForReconnectWhichConnectsWithIt()
    {
        await using var device = await Device("Tablet", "Saw");
        // On a tablet the device list sits in the flyout and the settings in the detail page.
        Start(broker.Port, tablet: true);
        var tablet = (MainViewTablet)Host.Window.Page;
        var list = (TwincatListViewModel)((NavigationPage)tablet.Flyout).RootPage.BindingContext;
        await Shown(LocalizationV2.LOCTcListConnectionSuccess);

        await Host.RunOnMain(() => Type(tablet.Detail.Navigation.NavigationStack[0], LocalizationV2.LOCSettingsTopic, "Tablet"));
        // Changing the topic while connected should make the list offer to reconnect, not
        // reconnect by itself.
        await Phone.Until(() => list.ShowSettingsChanged, "the list does not ask to reconnect");

        // Running the offered command reconnects, now with the topic "Tablet".
        await Host.RunOnMain(() => list.CheckUpdatedSettingsCommand.Execute(null));
        await Phone.Until(() => Listed(list, "Saw"), "the device of the changed topic is not listed");
    }

    [Fact]
    public async Task PasswordsStayOutOfThePreferencesFileAndAreReadBackAfterARestart()
    {
        // The broker password as an older version saved it, in the preferences.
        Start(preferences: ("BrokerUserPassword", "saved-before"));
        // The broker password was preset in the preferences file, and the PFX password is typed
        // now.
        await Host.RunOnMain(() => Type(Main.Children[1], LocalizationV2.LOCSettingsPfxPassword, "typed-now"));
        // The preset broker password is still read into the page.
        Assert.Equal("saved-before", await Host.RunOnMain(() => Page.BrokerUserPassword));

        Host.Back();
        // Closing and starting again with the same data folder reads the same preferences file.
        Host.Start(new HostOptions { DataFolder = Host.Options.DataFolder, Echo = false });
        string preferences = File.ReadAllText(Host.Preferences.FilePath);
        // Neither password is left in the file, yet both are read back through Settings after the
        // restart.
        Assert.DoesNotContain("saved-before", preferences);
        Assert.DoesNotContain("typed-now", preferences);
        Assert.Equal(("saved-before", "typed-now"), (Settings.BrokerUserPassword, Settings.PfxPassword));
    }

    [Fact]
    public async Task ARecentConnectionIsLoadedFromTheRecentConnectionsPage()
    {
        await using var device = await Device("Recent", "Drill");
        Start(broker.Port, preferences: Recent(Connection("Recent")));
        await Shown(LocalizationV2.LOCTcListConnectionSuccess);
        await Show(1);

        // Opens the recent connections page; tapping an entry loads it and returns to settings.
        await Host.RunOnMain(() => Page.OpenRecentConnectionCommand.Execute(null));
        await Phone.Until(() => Phone.Top is RecentConnectionsView, "the recent connections are not shown");
        await Host.RunOnMain(() =>
        {
            var recent = (RecentConnectionsViewModel)Phone.Top.BindingContext;
            recent.ConnectionTappedCommand.Execute(recent.RecentConnectionsList.Single(c => c.BrokerTopic == "Recent"));
        });
        await Phone.Until(() => Phone.Top is SettingsView, "the recent connections stay open");
        Assert.Equal("Recent", Settings.BrokerTopic);

        // Switching to the list tab connects with the loaded topic "Recent", where Drill is
        // published.
        await Show(0);
        await Phone.Until(() => Listed(List, "Drill"), "the device of the loaded connection is not listed");
    }

    [Fact]
    public async Task AFavouriteTappedInTheStarMenuIsLoadedAndConnected()
    {
        await using var device = await Device("Star", "Lathe");
        Start(broker.Port, preferences: Recent(Connection("Star", "Workshop", favorite: true), Connection("Other", "Other")));
        await Shown(LocalizationV2.LOCTcListConnectionSuccess);

        // The star menu offers only the favourite, as the single button bound to a connection,
        // labelled with its custom name.
        var star = await Host.RunOnMain(() => Main.Children[0].GetVisualTreeDescendants().OfType<Button>().Single(b => b.BindingContext is ConnectionDetailsModel));
        Assert.Equal("Workshop", star.Text);
        await Host.RunOnMain(() => star.Command.Execute(star.CommandParameter));

        await Phone.Until(() => Listed(List, "Lathe"), "the device of the favourite is not listed");
        Assert.Equal("Star", Settings.BrokerTopic);
    }

    [Fact]
    public async Task TheRecentConnectionsPageRenamesFavouritesAtMostThreeDeletesAndDeletesAll()
    {
        // Five connections A to E; only A has no name.
        Start(preferences: Recent(Connection("A"), Connection("B", "b"), Connection("C", "c"), Connection("D", "d"), Connection("E", "e")));
        await Host.RunOnMain(() => Page.OpenRecentConnectionCommand.Execute(null));
        await Phone.Until(() => Phone.Top is RecentConnectionsView, "the recent connections are not shown");
        var page = await Host.RunOnMain(() => (RecentConnectionsViewModel)Phone.Top.BindingContext);
        var list = page.RecentConnectionsList;
        Assert.Equal("ABCDE", string.Concat(list.Select(c => c.BrokerTopic)));

        await Host.RunOnMain(() =>
        {
            // Worked case: toggling A without a name raises the name error; once A is renamed
            // Hall, toggling A, B, C and D makes the first three favourites and D hits the limit
            // of three, leaving ABC.
            page.ToggleIsFavoriteCommand.Execute(list[0]);
            list[0].CustomConnectionName = "Hall";
            page.ConnectionNameEditEndCommand.Execute(list[0]);
            foreach (var connection in list.Take(4))
                page.ToggleIsFavoriteCommand.Execute(connection);
        });
        await Shown(LocalizationV2.LOCRecentConnectionsFavoriteNameError);
        await Shown(LocalizationV2.LOCRecentConnectionsFavoriteLimitError);
        Assert.Equal("Hall", Settings.RecentConnections[0].CustomConnectionName);
        Assert.Equal("ABC", string.Concat(Settings.RecentConnections.Where(c => c.IsFavorite).Select(c => c.BrokerTopic)));

        // Deleting B removes it from both the page's list and the stored connections.
        await Host.RunOnMain(() => page.DeleteConnectionCommand.Execute(list[1]));
        await Phone.Until(() => string.Concat(list.Select(c => c.BrokerTopic)) == "ACDE", "the deleted connection is still listed");
        Assert.Equal("ACDE", string.Concat(Settings.RecentConnections.Select(c => c.BrokerTopic)));

        // Answers the delete-all confirmation dialog with yes ahead of time.
        Host.Answers.Enqueue(true);
        await Host.RunOnMain(() => page.DeleteAllCommand.Execute(null));
        await Phone.Until(() => list.Count == 0, "the connections are still listed");
        Assert.Empty(Settings.RecentConnections);
    }

    /// <summary>Waits for the scanner page and switches its camera on (Permissions cannot answer on plain net10.0).</summary>
    private static async Task<CameraView> Camera()
    {
        await Phone.Until(() => Phone.Top is ContentPage { Content: CameraView }, "the scanner is not shown");
        return await Host.RunOnMain(() =>
        {
            var camera = (CameraView)((ContentPage)Phone.Top).Content;
            camera.CameraEnabled = true;
            return camera;
        });
    }

    /// <summary>
    /// Opens the scanner from the settings page, detects the given code and waits until the
    /// settings page is back.
    /// </summary>
    private async Task Scan(string code)
    {
        await Host.RunOnMain(() => Page.ScanQrCommand.Execute(null));
        var camera = await Camera();
        await Host.RunOnMain(() => camera.Detect(code));
        await Phone.Until(() => Phone.Top is SettingsView, "the scanner stays open");
    }

    [Fact]
    public async Task TheQrScannerImportsAConnectionAndHandsOnALink()
    {
        await using var device = await Device("Scanned", "Mill");
        Start();

        // A connection code lists broker, port, topic and favoriteName; importing it loads the
        // connection and saves it as a favourite called Fav.
        await Scan($"broker=127.0.0.1&port={broker.Port}&topic=Scanned&favoriteName=Fav");
        await Shown(LocalizationV2.LOCSettingsConnectionDetailsUpdated);
        var favorite = Settings.RecentConnections.Single();
        Assert.Equal(("Fav", true, "Scanned", broker.Port), (favorite.CustomConnectionName, favorite.IsFavorite, favorite.BrokerTopic, favorite.BrokerPort));
        await Show(0);
        await Phone.Until(() => Listed(List, "Mill"), "the device of the scanned connection is not listed");

        // The quick action opens the scanner from outside the settings page.
        Assert.True(Host.FireAppAction("scan_qr_code_quick_action"));
        var camera = await Camera();
        await Host.RunOnMain(() => camera.Detect("tciotcommunicator://v1/navigate&device=Dev1&data=a-b"));
        // An app link scanned here is handed on to the list as a device and data path, with "a-b"
        // read back as "a.b".
        await Phone.Until(() => List.RequestOpenDevicePage == "Dev1" && List.RequestOpenDataPath == "a.b", "the link is not handed on");
        await Phone.Until(() => Phone.Top is TwincatListView, "the scanner stays open");
    }

    [Fact]
    public async Task ScannedCodesWithoutTopicWithLockOrBeyondThreeFavouritesAreHandled()
    {
        // Three favourites already fill the limit.
        Start(preferences: Recent(Connection("A", "a", true), Connection("B", "b", true), Connection("C", "c", true)));

        // A code without a topic is refused as wrong, and the settings stay empty.
        await Scan("broker=10.0.0.1&port=1884");
        await Shown(LocalizationV2.LOCSettingsQrCodeInWrongFormat);
        Assert.Equal("", Settings.BrokerAddress);

        await Scan($"broker=127.0.0.1&port={broker.Port}&topic=Full&favoriteName=Fourth");
        await Shown(LocalizationV2.LOCRecentConnectionsFavoriteLimitError);
        // A fourth favourite is refused, but its connection is still loaded, with topic Full and
        // three recent connections.
        Assert.Equal(("Full", 3), (Settings.BrokerTopic, Settings.RecentConnections.Count));

        // With lock=true the settings are locked, the list shows a private connection, and nothing
        // is added to the recent connections.
        await Scan($"broker=127.0.0.1&port={broker.Port}&topic=Private&lock=true&favoriteName=Secret");
        await Phone.Until(() => Page.LockSettings, "the settings are not locked");
        await Show(0);
        await Phone.Until(() => List.ConnectionDetailsText == LocalizationV2.LOCTcListPrivateConnection, "the private connection is not shown as such");
        Assert.DoesNotContain(Settings.RecentConnections, c => c.BrokerTopic == "Private");
    }

    [Fact]
    public async Task AConnectionScannedOnTheFallbackPageIsTheFallbackAndItsFavourite()
    {
        Start(broker.Port);
        await Host.RunOnMain(() => Page.OpenFallbackConnectionCommand.Execute(null));
        await Phone.Until(() => Phone.Top is FallbackConnectionView, "the fallback page is not shown");

        // Scanning from the fallback page fills the fallback settings instead of the primary ones.
        await Host.RunOnMain(() => ((FallbackConnectionViewModel)Phone.Top.BindingContext).ScanQrCommand.Execute(null));
        var camera = await Camera();
        await Host.RunOnMain(() => camera.Detect($"broker=127.0.0.1&port={broker.Port}&topic=Spare&favoriteName=Spare"));
        await Phone.Until(() => Phone.Top is FallbackConnectionView, "the scanner stays open");

        var favorite = Settings.RecentConnections.Single(c => c.IsFavorite);
        Assert.Equal(("Spare", "Spare", "Spare"), (favorite.CustomConnectionName, favorite.BrokerTopic, Settings.BrokerTopic_Fallback));
        // The primary topic stays the Plant set by the launch.
        Assert.Equal(Phone.Topic, Settings.BrokerTopic);
    }

    [Fact]
    public async Task TheLegalNoticeShowsItsNumbers()
    {
        Start();
        await Host.RunOnMain(() => Page.OpenLegalNoticeCommand.Execute(null));
        await Phone.Until(() => Phone.Top is LegalNoticeView, "the legal notice is not shown");

        // The legal notice is HTML given to a WebView; the phone number must be formatted into its
        // localized line.
        string html = ((HtmlWebViewSource)Phone.Top.GetVisualTreeDescendants().OfType<WebView>().Single().Source).Html;
        Assert.Contains(string.Format(LocalizationV2.LOCLegalNoticePhone, "+ 49 (0) 12 34 / 5 67 - 0"), html);
        // No placeholder may be left unformatted.
        Assert.DoesNotContain("{0}", html);
    }

    [Fact]
    public async Task WithFallbackEnabledAndThePrimaryBrokerDownTheFallbackBrokerIsUsed()
    {
        await using var device = await Device("Spare", "Pump");
        Start();
        await Host.RunOnMain(() => Page.OpenFallbackConnectionCommand.Execute(null));
        await Phone.Until(() => Phone.Top is FallbackConnectionView, "the fallback page is not shown");
        await Host.RunOnMain(() =>
        {
            // The first switch on the fallback page enables the fallback.
            Phone.Top.GetVisualTreeDescendants().OfType<Switch>().First().IsToggled = true;
            Type(Phone.Top, LocalizationV2.LOCSettingsBrokerAddress, "127.0.0.1");
            Type(Phone.Top, "1883", broker.Port.ToString());
            Type(Phone.Top, LocalizationV2.LOCSettingsTopic, "Spare");
        });
        Assert.Equal((true, "127.0.0.1", broker.Port, "Spare"), (Settings.EnableFallback, Settings.BrokerAddress_Fallback, Settings.BrokerPort_Fallback, Settings.BrokerTopic_Fallback));
        Host.Back();
        await Phone.Until(() => Phone.Top is SettingsView, "the fallback page stays open");

        await Host.RunOnMain(() =>
        {
            Type(Main.Children[1], LocalizationV2.LOCSettingsBrokerAddress, "127.0.0.1");
            // A free port that nothing listens on makes the primary broker fail, so the list
            // should fall back.
            Type(Main.Children[1], "1883", Broker.FreePort().ToString());
            Type(Main.Children[1], LocalizationV2.LOCSettingsTopic, "Spare");
        });
        await Show(0);

        await Phone.Until(() => Listed(List, "Pump"), "the device of the fallback broker is not listed");
        // The connection text names the fallback broker's address and port followed by the
        // fallback heading.
        Assert.Equal($"127.0.0.1:{broker.Port} ({LocalizationV2.LOCSettingsFallbackHeading})", List.ConnectionDetailsText);
    }

    [Fact]
    public async Task PortAndTimeoutEntriesStoreDefaultsAndRefuseWhatIsNoNumber()
    {
        Start();
        await Host.RunOnMain(() =>
        {
            // The port entry gets "1884" and then "port"; the test expects 1883 stored and the
            // entry emptied, so text that is no number falls back to the default.
            Type(Main.Children[1], "1883", "1884");
            Type(Main.Children[1], "1883", "port");
            // The timeout "2.5" is stored as 2500, a factor of 1000, and the following "-1" leaves
            // it at 2500.
            Type(Main.Children[1], LocalizationV2.LOCSettingsCommunicationTimeout, "2.5");
            Type(Main.Children[1], LocalizationV2.LOCSettingsCommunicationTimeout, "-1");
        });
        await Shown(LocalizationV2.LOCSettingsErrorNotValidDecimal);
        Assert.Equal((1883, 2500), (Settings.BrokerPort, Settings.CommunicationTimeout));
        Assert.Equal("", Page.BrokerPort);
    }

    [Fact]
    public async Task TheFingerprintLockIsSwitchedOnlyWithAMatchingFingerprint()
    {
        Start();
        try
        {
            // The fingerprint stub answers Denied first, so switching the lock on is refused with
            // a message and the setting stays off.
            CrossFingerprint.Current.Answer = FingerprintAuthenticationResultStatus.Denied;
            await Host.RunOnMain(() => Page.UseFingerprint = true);
            await Shown(LocalizationV2.LOCSettingsFingerprintDeniedMessage);
            Assert.False(Settings.UseFingerprint);

            CrossFingerprint.Current.Answer = FingerprintAuthenticationResultStatus.Succeeded;
            // With a matching fingerprint the same switch is kept on.
            await Host.RunOnMain(() => Page.UseFingerprint = true);
            await Shown(LocalizationV2.LOCSettingsFingerprintRequestSuccess);
            Assert.True(Settings.UseFingerprint);
        }
        finally
        {
            // The stub's answer is shared by every test, so it is set back to NotAvailable even
            // when an assertion fails.
            CrossFingerprint.Current.Answer = FingerprintAuthenticationResultStatus.NotAvailable;
        }
    }
}
