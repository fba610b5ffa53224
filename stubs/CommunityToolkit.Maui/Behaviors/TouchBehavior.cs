// Stand-in for the CommunityToolkit.Maui package (not served here): TouchBehavior makes any view
// tappable. It adds a TapGestureRecognizer to the view whose Command and CommandParameter are bound
// to the behavior's, so tapping the view (a host invokes that recognizer's Command) runs Command.

using System.Windows.Input;

namespace CommunityToolkit.Maui.Behaviors;

public class TouchBehavior : Behavior<View>
{
	public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TouchBehavior), null);

	public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TouchBehavior), null);

	public static readonly BindableProperty PressedOpacityProperty = BindableProperty.Create(nameof(PressedOpacity), typeof(double), typeof(TouchBehavior), 1.0);

	View element;
	TapGestureRecognizer tapRecognizer;

	public ICommand Command
	{
		get => (ICommand)GetValue(CommandProperty);
		set => SetValue(CommandProperty, value);
	}

	public object CommandParameter
	{
		get => GetValue(CommandParameterProperty);
		set => SetValue(CommandParameterProperty, value);
	}

	/// <summary>Opacity of the view while it is pressed (a platform draws it; nothing is drawn here).</summary>
	public double PressedOpacity
	{
		get => (double)GetValue(PressedOpacityProperty);
		set => SetValue(PressedOpacityProperty, value);
	}

	protected override void OnAttachedTo(View bindable)
	{
		base.OnAttachedTo(bindable);
		element = bindable;
		element.BindingContextChanged += OnElementBindingContextChanged;
		SetInheritedBindingContext(this, element.BindingContext);

		tapRecognizer = new TapGestureRecognizer();
		tapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
		tapRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
		element.GestureRecognizers.Add(tapRecognizer);
	}

	protected override void OnDetachingFrom(View bindable)
	{
		element.GestureRecognizers.Remove(tapRecognizer);
		tapRecognizer.RemoveBinding(TapGestureRecognizer.CommandProperty);
		tapRecognizer.RemoveBinding(TapGestureRecognizer.CommandParameterProperty);
		tapRecognizer = null;
		element.BindingContextChanged -= OnElementBindingContextChanged;
		element = null;
		base.OnDetachingFrom(bindable);
	}

	// Takes the element's BindingContext unless the app set or bound the behavior's own.
	void OnElementBindingContextChanged(object sender, EventArgs e)
	{
		SetInheritedBindingContext(this, element.BindingContext);
	}
}
