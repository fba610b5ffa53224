/*
 * Code-behind for a XAML page whose markup is compiled at build time.
 */
namespace TcIoTCommunicator;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class GraphView : ContentPage
{
    public GraphView()
    {
        // Builds the controls declared in the page's XAML.
        InitializeComponent();
    }
}
