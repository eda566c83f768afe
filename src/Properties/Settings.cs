/*
 * Keeps five per-user switches, each stored as the string "Visible" or "Collapsed", and falls back
 * to the value in DefaultSettingValue when nothing has been saved for the user. Every getter and
 * setter goes through the ApplicationSettingsBase indexer under the property's own name, so a
 * renamed property must keep that key string in step. Values changed here are written to the
 * user's settings only when Save is called on the instance, and all code reaches them through the
 * shared Default object.
 */
using System.Configuration;

namespace PropertyCardV2.Properties
{
    /// <summary>
    /// 用户设置，每项为 "Visible" 或 "Collapsed"
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        #region 全局变量
        /// <summary>
        /// Synchronized wraps the instance so reads and writes from several threads are serialized;
        /// Default hands out only this one wrapped object.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());
        #endregion

        #region 属性声明
        /// <summary>
        /// 共用实例
        /// </summary>
        public static Settings Default { get { return defaultInstance; } }

        /// <summary>
        /// 保存时设置零件材料
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Visible")]
        public string IsSetMaterial { get { return (string)this["IsSetMaterial"]; } set { this["IsSetMaterial"] = value; } }

        /// <summary>
        /// 保存后自动关闭
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Collapsed")]
        public string IsAutoClose { get { return (string)this["IsAutoClose"]; } set { this["IsAutoClose"] = value; } }

        /// <summary>
        /// 忽略空值
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Collapsed")]
        public string IsIgnoreNull { get { return (string)this["IsIgnoreNull"]; } set { this["IsIgnoreNull"] = value; } }

        /// <summary>
        /// 读取自定义属性
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Visible")]
        public string IsReadCust { get { return (string)this["IsReadCust"]; } set { this["IsReadCust"] = value; } }

        /// <summary>
        /// 读取配置特定属性
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Collapsed")]
        public string IsReadCfg { get { return (string)this["IsReadCfg"]; } set { this["IsReadCfg"] = value; } }
        #endregion
    }
}
