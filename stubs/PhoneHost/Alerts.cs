// Stand-in for the phone platform: its alert, action sheet and prompt dialogs. MAUI hands a
// window's dialogs to the window's AlertManager, which passes them on to a platform
// subscription; here that subscription prints each dialog and answers it like the user would:
// with the next answer a test put into Host.Answers, else with the dialog's cancel choice (an
// alert with one button just has it tapped and takes no answer).
// Reflection: Window.AlertManager (internal), its private field _subscription and the internal
// interface Microsoft.Maui.Controls.Platform.IAlertManagerSubscription, implemented here with
// DispatchProxy.Create(Type, Type).

using System.Reflection;
using Microsoft.Maui.Controls.Internals;

namespace PhoneHost;

public class AlertSubscription : DispatchProxy
{
	/// <summary>Makes this subscription the platform part of the window's alert manager.</summary>
	public static void Attach(Window window)
	{
		var alertManager = typeof(Window).GetProperty("AlertManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
		var subscriptionType = typeof(Window).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManagerSubscription", true);
		alertManager.GetType().GetField("_subscription", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(alertManager, Create(subscriptionType, typeof(AlertSubscription)));
	}

	protected override object Invoke(MethodInfo method, object[] args)
	{
		switch (args[1])
		{
			case AlertArguments alert:
				Host.Print($"ALERT {alert.Title}: {alert.Message} [{string.Join(", ", new[] { alert.Accept, alert.Cancel }.Where(x => x != null))}]");
				if (alert.Accept is null)
				{
					// One button only: the user taps it; no answer is taken from the queue.
					Host.Print("  -> " + alert.Cancel);
					Host.Loop.Enqueue(() => alert.SetResult(false));
					break;
				}
				Answer(answer => alert.SetResult(answer switch
				{
					bool b => b,
					string s => s == alert.Accept,
					_ => false,
				}), () => alert.SetResult(false));
				break;
			case ActionSheetArguments sheet:
				Host.Print($"ACTION SHEET {sheet.Title} [{string.Join(", ", sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).Where(x => x != null))}]");
				Answer(answer => sheet.SetResult(answer?.ToString()), () => sheet.SetResult(sheet.Cancel));
				break;
			case PromptArguments prompt:
				Host.Print($"PROMPT {prompt.Title}: {prompt.Message} (initial \"{prompt.InitialValue}\") [{prompt.Accept}, {prompt.Cancel}]");
				Answer(answer => prompt.SetResult(answer?.ToString()), () => prompt.SetResult(null));
				break;
		}
		return null;
	}

	/// <summary>The user answers a moment later, on the main thread.</summary>
	static void Answer(Action<object> withAnswer, Action cancel)
	{
		bool answered = Host.Answers.TryDequeue(out var answer);
		Host.Print("  -> " + (answered ? answer ?? "(null)" : "(cancel)"));
		Host.Loop.Enqueue(answered ? () => withAnswer(answer) : cancel);
	}
}
