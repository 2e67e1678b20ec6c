/*
 * Code-behind for the main window; the constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace desktop;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
