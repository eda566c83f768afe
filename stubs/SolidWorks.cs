// 替身：SolidWorks 互操作程序集（SolidWorks.Interop.sldworks 与 SolidWorks.Interop.swconst）。
// SolidWorks 是宿主 CAD 系统，这里不重建它：只声明程序调用到的成员；SldWorks 在内存中保存用户字符串选项，
// 且没有打开的文档（ActiveDoc 为 null）。
using System.Collections.Generic;

namespace SolidWorks.Interop.sldworks
{
    /// <summary>
    /// SolidWorks 应用程序
    /// </summary>
    public class SldWorks
    {
        #region 全局变量
        /// <summary>
        /// 用户字符串选项，按选项编号保存
        /// </summary>
        private readonly Dictionary<int, string> _preferences = new Dictionary<int, string>();
        #endregion

        #region 属性声明
        /// <summary>
        /// 当前活动文档；替身中没有打开的文档
        /// </summary>
        public object ActiveDoc { get { return null; } }
        #endregion

        #region 方法
        /// <summary>
        /// 读取用户字符串选项，未设置时为空字符串
        /// </summary>
        public string GetUserPreferenceStringValue(int userPreference)
        {
            string value;
            // An option never set gives an empty string in this stub, whereas SolidWorks reads the
            // value from its own stored settings.
            return _preferences.TryGetValue(userPreference, out value) ? value : string.Empty;
        }

        /// <summary>
        /// 设置用户字符串选项
        /// </summary>
        public bool SetUserPreferenceStringValue(int userPreference, string value)
        {
            // The stub keeps the value only in this instance's memory and always reports success;
            // SolidWorks writes the option to its own settings.
            _preferences[userPreference] = value;
            return true;
        }
        #endregion
    }

    /// <summary>
    /// 模型文档
    /// </summary>
    public interface ModelDoc2
    {
        ModelDocExtension Extension { get; }
        ConfigurationManager ConfigurationManager { get; }
        IDictionary<string, string> CustomInfo { get; }
        string MaterialIdName { get; }
        int GetType();
        string GetTitle();
        string GetPathName();
        double[] GetMassProperties();
        bool AddCustomInfo2(string fieldName, int fieldType, string fieldValue);
        Configuration GetActiveConfiguration();
        void Save();
    }

    /// <summary>
    /// 零件文档
    /// </summary>
    public interface IPartDoc
    {
        double[] GetPartBox(bool noUpdate);
    }

    /// <summary>
    /// 零件文档
    /// </summary>
    public interface PartDoc : IPartDoc
    {
        bool SetMaterialPropertyName2(string configName, string database, string name);
    }

    /// <summary>
    /// 装配体文档
    /// </summary>
    public interface AssemblyDoc
    {
        double[] GetBox(int options);
    }

    /// <summary>
    /// 模型文档扩展
    /// </summary>
    public interface ModelDocExtension
    {
        /// <summary>
        /// 按配置名取自定义属性管理器，空字符串为文件级
        /// </summary>
        IDictionary<string, CustomPropertyManager> CustomPropertyManager { get; }
        int GetUserPreferenceInteger(int userPreferenceValue, int userPreferenceOption);
    }

    /// <summary>
    /// 自定义属性管理器
    /// </summary>
    public interface CustomPropertyManager
    {
        string[] GetNames();
        string Get(string fieldName);
        void Get2(string fieldName, out string valOut, out string resolvedValOut);
        int Add2(string fieldName, int fieldType, string fieldValue);
        int Set(string fieldName, string fieldValue);
        int Delete(string fieldName);
    }

    /// <summary>
    /// 配置
    /// </summary>
    public interface Configuration
    {
        string Name { get; }
        CustomPropertyManager CustomPropertyManager { get; }
    }

    /// <summary>
    /// 配置管理器
    /// </summary>
    public interface ConfigurationManager
    {
        Configuration ActiveConfiguration { get; }
    }
}

namespace SolidWorks.Interop.swconst
{
    public enum swDocumentTypes_e
    {
        swDocPART = 1,
        swDocASSEMBLY = 2,
        swDocDRAWING = 3,
    }

    public enum swUserPreferenceOption_e
    {
        swDetailingNoOptionSpecified = 0,
    }

    public enum swCustomInfoType_e
    {
        swCustomInfoText = 30,
    }

    public enum swUserPreferenceStringValue_e
    {
        /// <summary>
        /// 材料数据库所在文件夹，多个以“;”分隔
        /// </summary>
        swMaterialPropertyDatabase = 28,
    }
}
