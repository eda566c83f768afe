// 替身：CheckEnvironment（运行环境检查库）。检查程序所需的数据文件 property.db 是否在程序目录中。
using System;
using System.IO;
using System.Windows;

namespace CheckEnvironment
{
    /// <summary>
    /// 运行环境检查
    /// </summary>
    public class CheckMethod
    {
        /// <summary>
        /// 数据文件不在程序目录时提示并返回 false
        /// </summary>
        public bool CheckData()
        {
            if (File.Exists(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "property.db"))
            {
                return true;
            }
            MessageBox.Show("程序目录中缺少数据文件 property.db", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }
    }
}
