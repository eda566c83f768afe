/*
 * Sends the bound item of the edited row to CellEditEndingCommand and sends window closing to
 * CloseCommand on the PropertyMgrViewModel held in DataContext. CellEditEnding fires before the
 * cell edit is committed or canceled, so the item may not yet hold the new value.
 */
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
  
        public PropertyMgrView()
        {
             InitializeComponent();
        }

        /// <summary>
        /// 单元格编辑结束时以该行执行 CellEditEndingCommand
        /// </summary>
        private void GridProp_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e) { ((PropertyMgrViewModel)DataContext).CellEditEndingCommand.Execute(e.Row.Item); }

        /// <summary>
        /// 窗口关闭时执行 CloseCommand
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e) { ((PropertyMgrViewModel)DataContext).CloseCommand.Execute(null); }

    }
}
