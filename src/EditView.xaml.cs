using System.Windows;
using System.Windows.Controls;

using Smart3dStyles.Control;

namespace PropertyCardV2
{
    /// <summary>
    /// EditView.xaml 的交互逻辑
    /// </summary>
    public partial class EditView : Smart3dWindow
    {

        /// <summary>
        /// Window whose content comes from the XAML.
        /// </summary>
        public EditView()
        {
             InitializeComponent();
        }
    }
}
