// 替身：MD_SW_ConnectSW（与正在运行的 SolidWorks 的连接）。这里没有 SolidWorks 可连，
// 它交出一个 SolidWorks 互操作替身中的 SldWorks。
using SolidWorks.Interop.sldworks;

namespace MD_SW_ConnectSW
{
    /// <summary>
    /// 连接SolidWorks
    /// </summary>
    public static class ConnectSW
    {
        /// <summary>
        /// SolidWorks 应用程序，整个进程共用一个
        /// </summary>
        public static readonly SldWorks iSwApp = new SldWorks();
    }
}
