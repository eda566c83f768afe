using System.Windows;
using System.Windows.Controls;

using Smart3dStyles.Control;

namespace PropertyCardV2
{
    /// <summary>
    /// PropertyMgrView.xaml 的交互逻辑
    /// </summary>
    public partial class PropertyMgrView : Smart3dWindow
    {
  
        /// <summary>
        /// Window whose content comes from the XAML.
        /// </summary>
        public PropertyMgrView()
        {
             InitializeComponent();
        }

    }
}
