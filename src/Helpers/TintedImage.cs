using CommunityToolkit.Maui.Behaviors;

namespace TcIoTCommunicator.Helpers;

/// <summary>
/// An image whose icon is tinted with TintColor through the toolkit's IconTintColorBehavior. A null
/// TintColor shows the icon in its own colours.
/// </summary>
public class TintedImage : Image
{
    public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(TintedImage), null, propertyChanged: OnTintColorChanged);

    public Color TintColor
    {
        get => (Color)GetValue(TintColorProperty);
        set => SetValue(TintColorProperty, value);
    }

    private static void OnTintColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var image = (TintedImage)bindable;

        foreach (var behavior in image.Behaviors.OfType<IconTintColorBehavior>().ToList())
            image.Behaviors.Remove(behavior);

        if (newValue is Color color)
            image.Behaviors.Add(new IconTintColorBehavior { TintColor = color });
    }
}
