// Stand-in for the CommunityToolkit.Maui package (not served here): UseMauiCommunityToolkit().

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
	/// <summary>
	/// The stand-in's controls and behaviors need no handlers or services, so there is nothing to
	/// register; the builder is handed back for chaining.
	/// </summary>
	public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
	{
		return builder;
	}
}
