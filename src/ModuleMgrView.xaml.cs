/*
 * Forwards grid cell-edit endings, passing the row's bound item, and the window's Closed event to
 * commands of the ModuleMgrViewModel in DataContext. CellEditEnding fires before the edit is
 * committed or canceled, so the item may still hold its old value.
 */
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

        public ModuleMgrView()
        {
             InitializeComponent();
        }

        /// <summary>
        /// 单元格编辑结束时以该行执行 CellEditEndingCommand
        /// </summary>
        private void GridCfg_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e) { ((ModuleMgrViewModel)DataContext).CellEditEndingCommand.Execute(e.Row.Item); }

        /// <summary>
        /// 窗口关闭时执行 CloseCommand
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e) { ((ModuleMgrViewModel)DataContext).CloseCommand.Execute(null); }
     
    }
}
