// Stand-in for the CommunityToolkit.Maui package (not served here): the popups being shown, where
// a host or a test finds the popup "on screen" (there is no platform to draw it).

using CommunityToolkit.Maui.Views;

namespace CommunityToolkit.Maui.Core.Primitives;

public static class OpenPopups
{
	internal static readonly object Sync = new();
	internal static readonly List<Popup> List = new();

	/// <summary>The popups shown and not closed yet, oldest first (a copy).</summary>
	public static IReadOnlyList<Popup> All
	{
		get
		{
			lock (Sync)
				return List.ToArray();
		}
	}
}
