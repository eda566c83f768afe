// 替身：Smart3dStyles（窗口样式与消息框库）。Smart3dWindow 是普通的 WPF 窗口，
// Smart3dDialogCoordinator 用 WPF 的 MessageBox 显示消息。
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using MahApps.Metro.Controls.Dialogs;

namespace Smart3dStyles.Control
{
    /// <summary>
    /// 窗口基类
    /// </summary>
    public class Smart3dWindow : Window
    {
    }
}

namespace Smart3dStyles.Dialog
{
    /// <summary>
    /// 消息弹框
    /// </summary>
    public class Smart3dDialogCoordinator
    {
        #region 属性声明
        /// <summary>
        /// 共用实例
        /// </summary>
        public static Smart3dDialogCoordinator Instance { get; } = new Smart3dDialogCoordinator();
        #endregion

        #region 方法
        /// <summary>
        /// 提示
        /// </summary>
        public Task MsgBoxAsync(object context, string message)
        {
            MessageBox.Show(message, "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            return Task.FromResult(0);
        }

        /// <summary>
        /// 错误
        /// </summary>
        public Task MsgErrorBoxAsync(object context, string message)
        {
            MessageBox.Show(message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            return Task.FromResult(0);
        }

        /// <summary>
        /// 警告
        /// </summary>
        public Task MsgWarnBoxAsync(object context, string message)
        {
            MessageBox.Show(message, "警告", MessageBoxButton.OK, MessageBoxImage.Warning);
            return Task.FromResult(0);
        }

        /// <summary>
        /// 确认：是为 Affirmative，否为 Canceled
        /// </summary>
        public Task<MessageDialogResult> MsgYesNoBoxAsync(object context, string message)
        {
            MessageBoxResult result = MessageBox.Show(message, "确认", MessageBoxButton.YesNo, MessageBoxImage.Question);
            return Task.FromResult(result == MessageBoxResult.Yes ? MessageDialogResult.Affirmative : MessageDialogResult.Canceled);
        }

        /// <summary>
        /// 关于：程序名称与版本
        /// </summary>
        public Task ShowAboutUsAsync(object context)
        {
            AssemblyName name = Assembly.GetEntryAssembly().GetName();
            MessageBox.Show(name.Name + " " + name.Version, "关于", MessageBoxButton.OK, MessageBoxImage.Information);
            return Task.FromResult(0);
        }
        #endregion
    }
}
