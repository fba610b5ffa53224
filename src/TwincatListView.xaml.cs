using System;

using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;

namespace TcIoTCommunicator;

public partial class TwincatListView : ContentPage
{
    private TwincatListView root;
    private VerticalStackLayout exFabButtonList;
    private Button exFab;

    public TwincatListView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Flips when the margin animation finishes, so both lambdas see the pre-tap state. A tap
    /// during the animation aborts it without a flip and runs it again from the same state.
    /// </summary>
    bool rotated = false;

    private void ExFab_Clicked(object sender, EventArgs e)
    {
        _ = ((Button)sender).RotateTo(rotated ? 0 : -72, 250);
        exFabButtonList.Animate("exFab",
            t => {
                int step = Convert.ToInt32(t * 30);
                // Closed: right margin goes -290 to 10; open: 0 to -300.
                int target = rotated ? (step * 10) * -1 : ((step * 10) - 290);
                return new Thickness(0, 0, target, 0);
            },
            newThickness => exFabButtonList.Margin = newThickness,
                finished: (t, canceled) => { if (!canceled) rotated = !rotated; });
    }
}
