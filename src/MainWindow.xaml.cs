/*
 * Loads the XAML and then sets a new MainWindowViewModel as DataContext, so the window's bindings
 * resolve against it.
 */
using System.Windows;
using System.Windows.Controls;
using Smart3dStyles.Control;

namespace PropertyCardV2
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Smart3dWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new MainWindowViewModel();
        }
    }

}
