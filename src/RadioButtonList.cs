/*
 * Extends a type entry with a plain, non-notifying checked flag.
 */
namespace PropertyCardV2
{
    class RadioButtonList: Propcfg
    {
        #region 属性声明
        /// <summary>
        /// 按钮是否选中
        /// </summary>
        public bool IsChecked { get; set; }
        #endregion
    }
}
