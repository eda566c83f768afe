/*
 * Holds one property definition: its ID, owning type ID, name, type, default value, enumeration
 * text and order. Only the IsCustom and IsCfg flags notify bound views when they change; the other
 * properties notify nothing when reassigned.
 */
namespace PropertyCardV2
{
    class Propinfo : ViewModelBase
    {
        #region 全局变量
        /// <summary>
        /// Backing field for IsCustom; write it through the property so the change event fires.
        /// </summary>
        private bool _isCustom;
        private bool _isCfg;
        #endregion

        #region 属性声明
        /// <summary>
        /// 属性ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 类型ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 属性名称
        /// </summary>
        public string PName { get; set; }

        /// <summary>
        /// 是否是自定义属性
        /// </summary>
        public bool IsCustom
        {
            get
            {
                return _isCustom;
            }
            set
            {
                _isCustom = value;
                // The string must match the property name exactly, or bindings to IsCustom will
                // not refresh.
                RaisePropertyChanged("IsCustom");
            }
        }

        public bool IsCfg
        {
            get
            {
                return _isCfg;
            }
            set
            {
                _isCfg = value;
                // Same rule applies here: the name must stay "IsCfg".
                RaisePropertyChanged("IsCfg");
            }
        }

        /// <summary>
        /// 属性类型
        /// </summary>
        public int TID { get; set; }

        /// <summary>
        /// 默认值
        /// </summary>
        public string DefaultValue { get; set; } 
        
        /// <summary>
        /// 属性枚举
        /// </summary>
        public string ValueEnum { get; set; }

        /// <summary>
        /// 属性类型顺序
        /// </summary>
        public int OrderID { get; set; }

        #endregion
    }
}
