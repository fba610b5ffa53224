using BarcodeScanning;
using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.Messaging;
using Firebase;
using LiveChartsCore.SkiaSharpView.Maui;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.LifecycleEvents;
using Plugin.Firebase.CloudMessaging;
using Plugin.Firebase.CloudMessaging.EventArgs;
using SkiaSharp.Views.Maui.Controls.Hosting;
using TcIoTCommunicator.Helpers;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;
#if ANDROID
using Plugin.Firebase.Core.Platforms.Android;
using Android.App;
#endif

namespace TcIoTCommunicator;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		// Firebase registration adds an Android OnCreate hook, so Firebase is initialized when the
		// activity is created, after this builder runs.
		var builder = MauiApp.CreateBuilder(true)
						.UseMauiApp<App>()
						.UseLiveCharts()
						.UseSkiaSharp()
						.UseMauiCommunityToolkit()
						.UseBarcodeScanning()
						.RegisterFirebaseServices()
						.ConfigureFonts(fonts =>
						{
							// App font
							fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
							fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
						});

		// Runs before Build, so all entries created afterwards get the change.
		EntryHandler.AddDone();

		// Subscribed once at startup; a tapped notification's title and body go out as a
		// two-element message to any WeakReferenceMessenger recipient.
		CrossFirebaseCloudMessaging.Current.NotificationTapped += (s, e) =>
		{
			WeakReferenceMessenger.Default.Send(new NotificationClickedMessage([e.Notification.Title, e.Notification.Body]));
		};

		// One arriving while the app runs goes out the same way as NotificationReceivedMessage
		// (the device list shows it as a toast with Open).
		CrossFirebaseCloudMessaging.Current.NotificationReceived += (s, e) =>
		{
			WeakReferenceMessenger.Default.Send(new NotificationReceivedMessage([e.Notification.Title, e.Notification.Body]));
		};

		// The push token is kept in Settings.FCMToken, which the push infos read on every
		// connect.
		CrossFirebaseCloudMessaging.Current.TokenChanged += (s, e) =>
		{
			Settings.FCMToken = e.Token;
		};

		return builder.Build();
	}


	// ------------------------ FIREBASE ------------------------

	static MauiAppBuilder RegisterFirebaseServices(this MauiAppBuilder builder)
	{
		builder.ConfigureLifecycleEvents(events =>
		{
#if ANDROID
			// Initialize needs the Android activity, which is only available once OnCreate fires.
			events.AddAndroid(android => android.OnCreate((activity, _) =>
				CrossFirebase.Initialize(activity)));
#endif
		});

		return builder;
	}
}
