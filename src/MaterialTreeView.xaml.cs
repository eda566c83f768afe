/*
 * Forwards tree selection changes, passing the newly selected node, to SelectedItemChangedCommand
 * of the MaterialTreeViewModel expected in DataContext. The cast throws if another type is set.
 */
using System.Windows;
using System.Windows.Controls;

using Smart3dStyles.Control;

namespace PropertyCardV2
{
    /// <summary>
    /// MaterialTreeView.xaml 的交互逻辑
    /// </summary>
    public partial class MaterialTreeView : Smart3dWindow
    {

        public MaterialTreeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选中结点时执行 SelectedItemChangedCommand
        /// </summary>
        private void TreeMaterial_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) { ((MaterialTreeViewModel)DataContext).SelectedItemChangedCommand.Execute(e.NewValue); }
    }
}
