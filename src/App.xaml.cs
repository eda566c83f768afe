/*
 * Handles application startup: it runs the CheckEnvironment check and shuts down if that check
 * fails. Next it takes a named mutex keyed on the entry assembly's full name, so that only one
 * instance runs. A second instance shows a message and exits, while the first one opens
 * MainWindow.
 */
using System.Windows;
using System.Threading;
using System.Reflection;
using System.Data.SQLite;

namespace PropertyCardV2
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        Mutex mutex;
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            CheckEnvironment.CheckMethod check = new CheckEnvironment.CheckMethod();
            if (!check.CheckData())
            {
                Shutdown();
                return;
            }

            string str = Assembly.GetEntryAssembly().FullName;
            bool ret;
            // The mutex is created already owned, and ret is true only if this call created it, so
            // a second copy finds ret false. The field keeps the mutex referenced while App lives.
            mutex = new Mutex(true, str, out ret);
            if (!ret)
            {
                MessageBox.Show("程序已经在运行");
                Shutdown();
            }
            else
            {
                MainWindow win = new MainWindow();
                win.Show();
            }
        }
    }

}
