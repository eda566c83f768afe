using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PropertyCardV2
{
    /// <summary>
    /// One row of the property card, with label, value and the visibility of each input control. Of
    /// its properties, only ShowValue raises change notification, so only ShowValue updates a bound
    /// view after the row is first shown.
    /// </summary>
    class ControlsCollection : ViewModelBase
    {
        #region 全局变量
        /// <summary>
        /// Backing field for ShowValue; it is the only field here that pairs with a change
        /// notification.
        /// </summary>
        private string _showValue;
        #endregion

        #region 属性声明
        /// <summary>
        /// 属性ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 属性名称
        /// </summary>
        public string LblName { get; set; }

        /// <summary>
        /// 属性值
        /// </summary>
        public string LblValue { get; set; }

        /// <summary>
        /// 属性名称是否显示
        /// </summary>
        public Visibility LblVisibility { get; set; }

        /// <summary>
        /// 属性值
        /// </summary>
        public string ShowValue
        {
            get
            {
                return _showValue;
            }
            // Raises the notification even when the new value equals the old one, so bound
            // controls refresh on every assignment.
            set
            {
                _showValue = value;
                RaisePropertyChanged("ShowValue");
            }
        }

        /// <summary>
        /// 属性值枚举
        /// </summary>
        public string ValueEnum { get; set; }

        /// <summary>
        /// 属性值是否显示
        /// </summary>
        public Visibility TxtVisibility { get; set; }

        /// <summary>
        /// 下拉列表源
        /// </summary>
        public List<string> CmbSource { get; set; }

        /// <summary>
        /// 下拉列表是否显示
        /// </summary>
        public Visibility CmbVisibility { get; set; }

        /// <summary>
        /// 树形显示
        /// </summary>
        public Visibility TreeVisibility { get; set; }

        /// <summary>
        /// 日期选择器
        /// </summary>
        public Visibility DpkVisibility { get; set; }

        /// <summary>
        /// 是否自定义
        /// </summary>
        public bool IsCustom{ get; set; }

        /// <summary>
        /// Plain auto-property with no change notification, unlike the matching IsCfg on Propinfo;
        /// a binding to it does not see later changes.
        /// </summary>
        public bool IsCfg { get; set; }

        /// <summary>
        /// 属性类型
        /// </summary>
        public int TypeID { get; set; }

        /// <summary>
        /// 背景色
        /// </summary>
        public string BgColor { get; set; }
        #endregion
    }

    /// <summary>
    /// One dropdown option, an integer ID paired with its display text.
    /// </summary>
    class ComboBoxSource
    {
        #region 属性声明
        /// <summary>
        /// 属性ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 属性名称
        /// </summary>
        public string Value { get; set; }
        #endregion
    }

    /// <summary>
    /// Node of the material tree. Density, picture and classification are held as strings. Children
    /// may be null on a node, so walking the tree should check it.
    /// </summary>
    class TreeSource
    {
        #region
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 密度
        /// </summary>
        public string Density { get; set; }

        /// <summary>
        /// 路径
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 是否为根结点
        /// </summary>
        public bool Root { get; set; }

        /// <summary>
        /// 是否为子结点
        /// </summary>
        public bool Leaf { get; set; }

        /// <summary>
        /// 材料图片
        /// </summary>
        public string Picture { get; set; }

        /// <summary>
        /// 材料分类
        /// </summary>
        public string Classification { get; set; }

        /// <summary>
        /// 子结点
        /// </summary>
        public ObservableCollection<TreeSource> Children { get; set; }
        #endregion
    }
}
