// Stand-in for the CommunityToolkit.Maui package (not served here): the snackbar that shows a short
// message with an optional action button. No renderer exists, so Show hands it to Shown, where the
// phone host prints it; the action runs when its button is tapped (Tap).

using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Alerts;

public class Snackbar
{
	public static event EventHandler<Snackbar> Shown;

	public string Text { get; private init; }
	public Action Action { get; private init; }
	public string ActionButtonText { get; private init; }
	public TimeSpan Duration { get; private init; }
	public SnackbarOptions VisualOptions { get; private init; }

	public static Snackbar Make(string message, Action action = null, string actionButtonText = "OK", TimeSpan? duration = null, SnackbarOptions visualOptions = null)
	{
		return new Snackbar
		{
			Text = message,
			Action = action,
			ActionButtonText = actionButtonText,
			Duration = duration ?? TimeSpan.FromSeconds(3),
			VisualOptions = visualOptions ?? new SnackbarOptions(),
		};
	}

	public Task Show()
	{
		Shown?.Invoke(this, this);
		return Task.CompletedTask;
	}

	/// <summary>Taps the action button.</summary>
	public void Tap() => Action?.Invoke();
}
