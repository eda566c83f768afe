using System.Windows;
using System.Windows.Controls;

using Smart3dStyles.Control;


namespace PropertyCardV2
{
    /// <summary>
    /// ModuleMgrView.xaml 的交互逻辑
    /// </summary>
    public partial class ModuleMgrView : Smart3dWindow
    {

        /// <summary>
        /// Window whose content comes from the XAML.
        /// </summary>
        public ModuleMgrView()
        {
             InitializeComponent();
        }
     
    }
}
