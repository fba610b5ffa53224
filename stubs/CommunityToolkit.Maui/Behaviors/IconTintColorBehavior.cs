// Stand-in for the CommunityToolkit.Maui package (not served here): IconTintColorBehavior holds the
// colour an image's icon is tinted with. Tinting is the platform's drawing; nothing is drawn here.

namespace CommunityToolkit.Maui.Behaviors;

public class IconTintColorBehavior : Behavior<Image>
{
	public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(IconTintColorBehavior), null);

	Image element;

	/// <summary>Colour the icon is drawn in; null shows the icon in its own colours.</summary>
	public Color TintColor
	{
		get => (Color)GetValue(TintColorProperty);
		set => SetValue(TintColorProperty, value);
	}

	protected override void OnAttachedTo(Image bindable)
	{
		base.OnAttachedTo(bindable);
		element = bindable;
		element.BindingContextChanged += OnElementBindingContextChanged;
		SetInheritedBindingContext(this, element.BindingContext);
	}

	protected override void OnDetachingFrom(Image bindable)
	{
		element.BindingContextChanged -= OnElementBindingContextChanged;
		element = null;
		base.OnDetachingFrom(bindable);
	}

	// Takes the image's BindingContext (e.g. the list item in a template), so TintColor can be bound.
	void OnElementBindingContextChanged(object sender, EventArgs e)
	{
		SetInheritedBindingContext(this, element.BindingContext);
	}
}
