// Stand-in for the phone platform: the device services MAUI Essentials leaves to the platform
// (on plain net10.0 they throw NotImplementedInReferenceAssemblyException). Only what the app uses:
// Preferences (a JSON file, saved on every change), SecureStorage (its own JSON file, not
// encrypted), FileSystem (folders of the host), AppActions
// (shortcut list kept and printed; the host fires them), Share, Clipboard, FilePicker (answers
// with a path the host was given), Vibration, HapticFeedback (printed), DeviceInfo (phone or
// tablet), AppInfo (light theme) and the named font sizes (Device.GetNamedSize).
// Reflection: the slots are internal in MAUI 10.0.100: Preferences/SecureStorage/Share/Clipboard/
// FilePicker/Vibration/HapticFeedback.SetDefault and FileSystem/AppActions/DeviceInfo/AppInfo.SetCurrent;
// Install() calls them by reflection.

using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace PhoneHost;

public static class Essentials
{
	public static void Install(HostPreferences preferences, HostSecureStorage secureStorage, HostFileSystem fileSystem, HostAppActions appActions,
		HostClipboard clipboard, HostFilePicker filePicker, HostDeviceInfo deviceInfo)
	{
		Set(typeof(Preferences), "SetDefault", preferences);
		Set(typeof(SecureStorage), "SetDefault", secureStorage);
		Set(typeof(FileSystem), "SetCurrent", fileSystem);
		Set(typeof(AppActions), "SetCurrent", appActions);
		Set(typeof(Share), "SetDefault", new HostShare());
		Set(typeof(Clipboard), "SetDefault", clipboard);
		Set(typeof(FilePicker), "SetDefault", filePicker);
		Set(typeof(Vibration), "SetDefault", new HostVibration());
		Set(typeof(HapticFeedback), "SetDefault", new HostVibration());
		Set(typeof(DeviceInfo), "SetCurrent", deviceInfo);
		Set(typeof(AppInfo), "SetCurrent", new HostAppInfo());
		DependencyService.RegisterSingleton<Microsoft.Maui.Controls.Internals.IFontNamedSizeService>(new HostFontSizes());
	}

	static void Set(Type type, string method, object implementation)
	{
		type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, [implementation]);
	}
}

/// <summary>Preferences kept in one JSON file (key -> value), written on every change.</summary>
public class HostPreferences(string file) : IPreferences
{
	static readonly Type[] supported = [typeof(string), typeof(int), typeof(bool), typeof(long), typeof(double), typeof(float), typeof(DateTime), typeof(DateTimeOffset)];

	readonly JsonObject values = System.IO.File.Exists(file) ? (JsonObject)JsonNode.Parse(System.IO.File.ReadAllText(file)) : new JsonObject();

	public string FilePath => file;

	static string Key(string key, string sharedName) => string.IsNullOrEmpty(sharedName) ? key : sharedName + "/" + key;

	public bool ContainsKey(string key, string sharedName = null)
	{
		lock (values)
			return values.ContainsKey(Key(key, sharedName));
	}

	public void Remove(string key, string sharedName = null)
	{
		lock (values)
		{
			values.Remove(Key(key, sharedName));
			Save();
		}
	}

	public void Clear(string sharedName = null)
	{
		lock (values)
		{
			foreach (var key in values.Select(x => x.Key).ToList())
				if (string.IsNullOrEmpty(sharedName) ? !key.Contains('/') : key.StartsWith(sharedName + "/"))
					values.Remove(key);
			Save();
		}
	}

	public void Set<T>(string key, T value, string sharedName = null)
	{
		if (!supported.Contains(typeof(T)))
			throw new NotSupportedException($"Preferences using '{typeof(T)}' type is not supported");
		lock (values)
		{
			if (value is null)
				values.Remove(Key(key, sharedName));
			else
				values[Key(key, sharedName)] = JsonSerializer.SerializeToNode(value);
			Save();
		}
	}

	public T Get<T>(string key, T defaultValue, string sharedName = null)
	{
		lock (values)
		{
			if (!values.TryGetPropertyValue(Key(key, sharedName), out var node) || node is null)
				return defaultValue;
			try
			{
				return node.Deserialize<T>();
			}
			catch (JsonException)
			{
				return defaultValue;
			}
		}
	}

	void Save()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
		System.IO.File.WriteAllText(file + ".tmp", values.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
		System.IO.File.Move(file + ".tmp", file, true);
	}
}

/// <summary>
/// Stand-in for the platform's secure storage (Android Keystore, iOS Keychain): the values are kept
/// in their own JSON file beside the preferences, NOT encrypted; only the app's use of it is real.
/// Like the platform, a null value is refused and a missing key reads as null.
/// </summary>
public class HostSecureStorage(string file) : ISecureStorage
{
	readonly HostPreferences values = new(file);

	public Task<string> GetAsync(string key) => Task.FromResult(values.Get<string>(key, null));

	public Task SetAsync(string key, string value)
	{
		ArgumentNullException.ThrowIfNull(value);
		values.Set(key, value);
		return Task.CompletedTask;
	}

	public bool Remove(string key)
	{
		bool found = values.ContainsKey(key);
		values.Remove(key);
		return found;
	}

	public void RemoveAll() => values.Clear();
}

/// <summary>App data and cache folders under the host's data folder; package files from a folder.</summary>
public class HostFileSystem(string dataFolder, string packageFolder) : IFileSystem
{
	public string AppDataDirectory { get; } = Directory.CreateDirectory(Path.Combine(Path.GetFullPath(dataFolder), "AppData")).FullName;

	public string CacheDirectory { get; } = Directory.CreateDirectory(Path.Combine(Path.GetFullPath(dataFolder), "Cache")).FullName;

	public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(System.IO.File.OpenRead(Path.Combine(packageFolder, filename)));

	public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(System.IO.File.Exists(Path.Combine(packageFolder, filename)));
}

/// <summary>The home-screen shortcuts the app set; Fire() is the user tapping one.</summary>
public class HostAppActions : IAppActions
{
	public bool IsSupported => true;

	/// <summary>The shortcuts as the app last set them.</summary>
	public IReadOnlyList<AppAction> Actions { get; private set; } = [];

	public event EventHandler<AppActionEventArgs> AppActionActivated;

	public Task<IEnumerable<AppAction>> GetAsync() => Task.FromResult<IEnumerable<AppAction>>(Actions);

	public Task SetAsync(IEnumerable<AppAction> actions)
	{
		Actions = actions.ToList();
		Host.Print("APP ACTIONS " + (Actions.Count == 0 ? "(none)" : string.Join(", ", Actions.Select(x => $"{x.Id} \"{x.Title}\" \"{x.Subtitle}\""))));
		return Task.CompletedTask;
	}

	/// <summary>Raises the app action with this id; false when the app set no such shortcut.</summary>
	public bool Fire(string id)
	{
		var action = Actions.FirstOrDefault(x => x.Id == id);
		if (action is null)
		{
			Host.Print($"APP ACTION {id}: no such shortcut");
			return false;
		}
		Host.Print($"APP ACTION {id} tapped");
		AppActionActivated?.Invoke(this, new AppActionEventArgs(action));
		return true;
	}
}

public class HostShare : IShare
{
	public Task RequestAsync(ShareTextRequest request)
	{
		Host.Print($"SHARE \"{request.Title}\": {request.Text} {request.Uri}".TrimEnd());
		return Task.CompletedTask;
	}

	public Task RequestAsync(ShareFileRequest request)
	{
		Host.Print($"SHARE \"{request.Title}\": file {request.File?.FullPath}");
		return Task.CompletedTask;
	}

	public Task RequestAsync(ShareMultipleFilesRequest request)
	{
		Host.Print($"SHARE \"{request.Title}\": files {string.Join(", ", request.Files.Select(x => x.FullPath))}");
		return Task.CompletedTask;
	}
}

public class HostClipboard : IClipboard
{
	/// <summary>What was copied last (null: nothing).</summary>
	public string Text { get; private set; }

	public bool HasText => !string.IsNullOrEmpty(Text);

	public event EventHandler<EventArgs> ClipboardContentChanged;

	public Task SetTextAsync(string text)
	{
		Text = text;
		Host.Print("CLIPBOARD " + text);
		ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
		return Task.CompletedTask;
	}

	public Task<string> GetTextAsync() => Task.FromResult(Text);
}

/// <summary>The user picks the file the host was given (PickedFile); null = the picker was dismissed.</summary>
public class HostFilePicker : IFilePicker
{
	public string PickedFile { get; set; }

	public Task<FileResult> PickAsync(PickOptions options = null)
	{
		Host.Print("FILE PICKER " + (PickedFile ?? "(dismissed)"));
		return Task.FromResult(PickedFile is null ? null : new FileResult(PickedFile));
	}

	public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
	{
		var file = await PickAsync(options);
		return file is null ? [] : [file];
	}
}

public class HostVibration : IVibration, IHapticFeedback
{
	public bool IsSupported => true;

	public void Vibrate() => Host.Print("VIBRATE");

	public void Vibrate(TimeSpan duration) => Host.Print($"VIBRATE {duration.TotalMilliseconds} ms");

	public void Cancel()
	{
	}

	public void Perform(HapticFeedbackType type) => Host.Print("HAPTIC " + type);
}

public class HostDeviceInfo(bool tablet) : IDeviceInfo
{
	public string Model => "PhoneHost";
	public string Manufacturer => "PhoneHost";
	public string Name => Environment.MachineName;
	public string VersionString => Version.ToString();
	public Version Version => Environment.OSVersion.Version;
	public DevicePlatform Platform { get; } = DevicePlatform.Create("Linux");
	public DeviceIdiom Idiom => tablet ? DeviceIdiom.Tablet : DeviceIdiom.Phone;
	public DeviceType DeviceType => DeviceType.Virtual;
}

public class HostAppInfo : IAppInfo
{
	public string PackageName => "phonehost.app";
	public string Name => "PhoneHost";
	public string VersionString => Version.ToString();
	public Version Version => new(1, 0);
	public string BuildString => "1";
	public void ShowSettingsUI() => Host.Print("APP SETTINGS shown");
	public AppTheme RequestedTheme => AppTheme.Light;
	public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
	public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

/// <summary>The phone's named font sizes, in points.</summary>
public class HostFontSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
{
	public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
	{
		NamedSize.Micro => 10,
		NamedSize.Small or NamedSize.Caption => 12,
		NamedSize.Medium or NamedSize.Subtitle => 16,
		NamedSize.Large or NamedSize.Title => 20,
		NamedSize.Header => 24,
		_ => 14,
	};
}
