/*
 * Forwards the window's Loaded event and mouse clicks on txtValue to commands of the EditViewModel
 * in DataContext, passing the text box itself to SelLineCmd. The cast throws if DataContext holds
 * another type.
 */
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

        public EditView()
        {
             InitializeComponent();
        }

        /// <summary>
        /// 窗口加载时执行 LoadedCommand
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) { ((EditViewModel)DataContext).LoadedCommand.Execute(null); }

        /// <summary>
        /// 点击文本框时执行 SelLineCmd，选中所在行
        /// </summary>
        private void TxtValue_Click(object sender, System.Windows.Input.MouseButtonEventArgs e) { ((EditViewModel)DataContext).SelLineCmd.Execute(txtValue); }
    }
}
