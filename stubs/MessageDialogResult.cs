// 替身：MahApps.Metro 的消息框结果（MahApps.Metro.Controls.Dialogs.MessageDialogResult）。
namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// 消息框结果
    /// </summary>
    public enum MessageDialogResult
    {
        Canceled,
        Affirmative,
    }
}
