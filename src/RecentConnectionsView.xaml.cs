/*
 * Code-behind whose constructor only loads the view's XAML-defined layout.
 */
namespace TcIoTCommunicator;

public partial class RecentConnectionsView
{
    public RecentConnectionsView()
    {
        InitializeComponent();
    }
}
