namespace PropertyCardV2
{
    /// <summary>
    /// A property category; OrderID is an integer that sets where the category sits among the
    /// others.
    /// </summary>
    class Propcfg
    {
        #region 属性声明
        /// <summary>
        /// 类型ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 类型名称
        /// </summary>
        public string CName { get; set; }

        /// <summary>
        /// 类型顺序
        /// </summary>
        public int OrderID { get; set; }
        #endregion
    }
}
