// Stand-in for the CommunityToolkit.Maui package (not served here): EventToCommandBehavior runs a
// command whenever the named event of the element it is attached to fires.

using System.Reflection;
using System.Windows.Input;

namespace CommunityToolkit.Maui.Behaviors;

public class EventToCommandBehavior : Behavior<VisualElement>
{
	public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null, propertyChanged: OnEventNameChanged);

	public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

	public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);

	static readonly MethodInfo onEventRaisedMethod = typeof(EventToCommandBehavior).GetMethod(nameof(OnEventRaised), BindingFlags.Instance | BindingFlags.NonPublic);

	VisualElement element;
	EventInfo eventInfo;
	Delegate handler;

	/// <summary>Name of a public event of the element, e.g. "Appearing", "DragStarted".</summary>
	public string EventName
	{
		get => (string)GetValue(EventNameProperty);
		set => SetValue(EventNameProperty, value);
	}

	public ICommand Command
	{
		get => (ICommand)GetValue(CommandProperty);
		set => SetValue(CommandProperty, value);
	}

	/// <summary>Passed to the command; when null, the event's arguments are passed.</summary>
	public object CommandParameter
	{
		get => GetValue(CommandParameterProperty);
		set => SetValue(CommandParameterProperty, value);
	}

	protected override void OnAttachedTo(VisualElement bindable)
	{
		base.OnAttachedTo(bindable);
		element = bindable;
		element.BindingContextChanged += OnElementBindingContextChanged;
		SetInheritedBindingContext(this, element.BindingContext);
		Subscribe();
	}

	protected override void OnDetachingFrom(VisualElement bindable)
	{
		Unsubscribe();
		element.BindingContextChanged -= OnElementBindingContextChanged;
		element = null;
		base.OnDetachingFrom(bindable);
	}

	static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
	{
		var behavior = (EventToCommandBehavior)bindable;
		if (behavior.element == null)
			return;
		behavior.Unsubscribe();
		behavior.Subscribe();
	}

	// Takes the element's BindingContext unless the app set or bound the behavior's own.
	void OnElementBindingContextChanged(object sender, EventArgs e)
	{
		SetInheritedBindingContext(this, element.BindingContext);
	}

	void Subscribe()
	{
		if (string.IsNullOrEmpty(EventName))
			return;
		eventInfo = element.GetType().GetRuntimeEvent(EventName)
			?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: {element.GetType().Name} has no event named {EventName}.");
		handler = onEventRaisedMethod.CreateDelegate(eventInfo.EventHandlerType, this);
		eventInfo.AddEventHandler(element, handler);
	}

	void Unsubscribe()
	{
		if (eventInfo == null)
			return;
		eventInfo.RemoveEventHandler(element, handler);
		eventInfo = null;
		handler = null;
	}

	void OnEventRaised(object sender, EventArgs eventArgs)
	{
		var command = Command;
		if (command == null)
			return;
		// The toolkit's class also has an EventArgsConverter property for turning the event's
		// arguments into the parameter; this stub has none, so the arguments are passed
		// unconverted.
		var parameter = CommandParameter ?? eventArgs;
		if (command.CanExecute(parameter))
			command.Execute(parameter);
	}
}
