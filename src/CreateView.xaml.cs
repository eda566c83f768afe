/*
 * Code-behind for a Smart3dWindow that only loads its XAML; no DataContext is set here.
 */
using System.Windows;
using System.Windows.Controls;

using Smart3dStyles.Control;

namespace PropertyCardV2
{
    /// <summary>
    /// CreateView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateView : Smart3dWindow
    {
        public CreateView()
        {
            InitializeComponent();
        }
    }
}
