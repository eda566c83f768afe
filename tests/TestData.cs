using System;
using System.IO;

namespace PropertyCardV2.Tests
{
    /// <summary>
    /// 测试数据：每个测试前把随程序发布的 property.db 复制到 SqLiteHelper 打开的位置
    /// </summary>
    static class TestData
    {
        /// <summary>
        /// 测试输出目录
        /// </summary>
        public static readonly string OutputFolder = Path.GetDirectoryName(typeof(TestData).Assembly.Location);

        /// <summary>
        /// 恢复发布时的数据库
        /// </summary>
        public static void ResetDatabase()
        {
            File.Copy(Path.Combine(OutputFolder, "property.db"), AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "property.db", true);
        }
    }
}
