// Stand-in for the CommunityToolkit.Maui package (not served here): Expander shows a Header and,
// below it, Content only while IsExpanded; tapping the header toggles IsExpanded (through a
// TapGestureRecognizer on the header, which a host can invoke).

namespace CommunityToolkit.Maui.Views;

/// <summary>
/// Keeps Header as the first child and Content after it, with Content hidden unless IsExpanded, and
/// the header's tap command flips IsExpanded. Unlike the toolkit's Expander, this stub has no
/// Direction setting and raises no ExpandedChanged event.
/// </summary>
[ContentProperty(nameof(Content))]
public class Expander : VerticalStackLayout
{
	public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null, propertyChanged: OnHeaderChanged);

	public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), null, propertyChanged: OnContentChanged);

	public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: OnIsExpandedChanged);

	readonly TapGestureRecognizer headerTap;

	public Expander()
	{
		headerTap = new TapGestureRecognizer { Command = new Command(() => IsExpanded = !IsExpanded) };
	}

	public View Header
	{
		get => (View)GetValue(HeaderProperty);
		set => SetValue(HeaderProperty, value);
	}

	public View Content
	{
		get => (View)GetValue(ContentProperty);
		set => SetValue(ContentProperty, value);
	}

	public bool IsExpanded
	{
		get => (bool)GetValue(IsExpandedProperty);
		set => SetValue(IsExpandedProperty, value);
	}

	static void OnHeaderChanged(BindableObject bindable, object oldValue, object newValue)
	{
		var expander = (Expander)bindable;
		if (oldValue is View oldHeader)
		{
			oldHeader.GestureRecognizers.Remove(expander.headerTap);
			expander.Children.Remove(oldHeader);
		}
		if (newValue is View header)
		{
			header.GestureRecognizers.Add(expander.headerTap);
			expander.Children.Insert(0, header);
		}
	}

	static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
	{
		var expander = (Expander)bindable;
		if (oldValue is View oldContent)
			expander.Children.Remove(oldContent);
		if (newValue is View content)
		{
			content.IsVisible = expander.IsExpanded;
			expander.Children.Add(content);
		}
	}

	static void OnIsExpandedChanged(BindableObject bindable, object oldValue, object newValue)
	{
		var expander = (Expander)bindable;
		if (expander.Content != null)
			expander.Content.IsVisible = (bool)newValue;
	}
}
