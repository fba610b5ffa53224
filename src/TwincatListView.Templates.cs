/*
 * Builds the page's list item views in code. Three nested loader classes each hold a
 * back-reference to the page in root, and each call to their LoadDataTemplate returns a new view.
 * A shared static factory produces a two-row text template with a label over a divider. root must
 * be set before LoadDataTemplate runs, because the device and favourite loaders read it.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TcIoTCommunicator
{
    public partial class TwincatListView : ContentPage
    {
        private sealed class DeviceTemplateLoader
        {
            public TwincatListView root;

            /// <summary>
            /// Hands view creation back to the page, so each call returns whatever that page method
            /// builds.
            /// </summary>
            public object LoadDataTemplate() => root.CreateDeviceItemView();
        }

        private sealed class HeaderTemplateLoader
        {
            public TwincatListView root;

            /// <summary>
            /// Builds a new DataTemplate on each call and materialises it at once, so every header
            /// gets its own grid; root is not read here.
            /// </summary>
            public object LoadDataTemplate() => CreateTextRowTemplate().CreateContent();
        }

        /// <summary>
        /// One star button per favourite; a tap loads and connects that favourite.
        /// </summary>
        private sealed class RecentConnectionTemplateLoader
        {
            public TwincatListView root;

            public object LoadDataTemplate()
            {
                var button = new Button
                {
                    BackgroundColor = Constants.Color_PrivalixDarkGray,
                    TextColor = Colors.White,
                    HorizontalOptions = LayoutOptions.End
                };
                // The converter must already be in the page's resources when the template loads,
                // since it is looked up by key at that moment.
                button.SetBinding(Button.TextProperty, new Binding("CustomConnectionName", converter: (IValueConverter)root.Resources["CutTextToXCharsConverter"]));
                // The command sits on the page's binding context rather than on the item, so the
                // page is the source and the path walks through BindingContext; the next binding
                // passes the tapped item as the parameter.
                button.SetBinding(Button.CommandProperty, new Binding("BindingContext.FavoriteConnectionTappedCommand", source: root));
                button.SetBinding(Button.CommandParameterProperty, new Binding("."));

                return button;
            }
        }

        private static DataTemplate CreateTextRowTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto)
                    }
                };
                // The first colour applies in the light theme and the second in the dark theme.
                grid.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#E5E9EC"), Color.FromArgb("#333333"));

                var label = new Label
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // Binds to the whole item, so the header object itself is shown as the text.
                label.SetBinding(Label.TextProperty, new Binding("."));
                grid.Children.Add(label);

                var divider = new BoxView
                {
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill,
                    Color = Color.FromArgb("#8E8E93"),
                    Margin = new Thickness(-5, 0)
                };
                // Puts the divider in the second row, under the label; its margin of -5 on each
                // side stretches it slightly past the grid's left and right edges.
                Grid.SetRow(divider, 1);
                grid.Children.Add(divider);

                return grid;
            });
        }
    }
}
