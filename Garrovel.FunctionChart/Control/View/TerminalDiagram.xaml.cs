using System.Windows.Controls;

namespace Garrovel.FunctionChart.Control.View;

/// <summary>
/// Interaction logic for TerminalDiagram.xaml
/// </summary>
public partial class TerminalDiagram : UserControl
{
    /// <summary>
    /// Created by the XAML view; holds no state of its own.
    /// </summary>
    public TerminalDiagram()
    {
        // Loads the layout from TerminalDiagram.xaml; child elements are unavailable until this
        // runs.
        InitializeComponent();
    }
}
