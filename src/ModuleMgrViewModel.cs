/*
 * Manages the list of property configurations (PROPCFG rows): listing, renaming, creating,
 * copying, deleting and reordering them. The list is read into PropcfgList ordered by OrderID,
 * both on construction and after every change that succeeds. Each change is written as SQL text
 * through SqLiteHelper, then the list is rebuilt from the table. Reordering relies on OrderID
 * forming a gap-free run that starts at 1, and deletion keeps that run intact. Create and copy
 * open a CreateView dialog whose view model calls back into LoadCfg when it succeeds. CloseCommand
 * raises MainRefreshEvent so that the main window can refresh.
 */
using CheckEnvironment;
using MahApps.Metro.Controls.Dialogs;
using Smart3dStyles.Dialog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Input;

namespace PropertyCardV2
{
    class ModuleMgrViewModel : ViewModelBase
    {
        //消息弹框
        Smart3dDialogCoordinator _coordinator = Smart3dDialogCoordinator.Instance;
        //配置信息
        ObservableCollection<Propcfg> _propcfgList = new ObservableCollection<Propcfg>();
        //主窗口刷新参数
        public event MainRefreshEventHandler MainRefreshEvent;

        /// <summary>
        /// The list is filled right away, so bindings show the configurations as soon as the view
        /// appears.
        /// </summary>
        public ModuleMgrViewModel()
        {
            LoadCfg();
        }

        #region 方法

        /// <summary>
        /// 读取配置信息
        /// </summary>
        private void LoadCfg()
        {
            // The same collection instance is cleared and refilled instead of replaced, so bound
            // controls update through collection notifications.
            if (PropcfgList.Count > 0) PropcfgList.Clear();
            DataTable dtCfg = SqLiteHelper.GetDataTable("select CID,CName,OrderID from PROPCFG order by OrderID");
            foreach (DataRow dr in dtCfg.Rows)
            {
                PropcfgList.Add(new Propcfg
                {
                    CID = int.Parse(dr[0].ToString()),
                    CName = dr[1].ToString(),
                    OrderID = int.Parse(dr[2].ToString())
                });
            }
        }

        /// <summary>
        /// 配置文件顺序移动
        /// </summary>
        /// <param name="type"></param>
        /// <param name="propcfg"></param>
        /// <returns></returns>
        private List<string> Move(string type, Propcfg propcfg)
        {
            // Builds two statements that swap the selected configuration with its neighbour. For
            // "up" with OrderID 5, the first statement sets the selected row to 4. The second then
            // sets every other row whose OrderID is 4 to 5. The pre- and post-increments on
            // orderID produce exactly these values.
            int orderID = propcfg.OrderID;
            string sql = "update PROPCFG set OrderID={0} where CID={1}";
            // The CID != filter is needed because, after the first statement runs, the selected
            // row and its neighbour both hold the target OrderID. Without the filter, the selected
            // row would be moved back as well.
            string sqlReverse = "update PROPCFG set OrderID={0} where CID!={1} and OrderID={2}";
            if (type.Equals("up"))
            {
                sql = string.Format(sql, --orderID, propcfg.CID);
                sqlReverse = string.Format(sqlReverse, ++orderID, propcfg.CID, --orderID);
            }
            else if (type.Equals("down"))
            {
                sql = string.Format(sql, ++orderID, propcfg.CID);
                sqlReverse = string.Format(sqlReverse, --orderID, propcfg.CID, ++orderID);
            }
            return new List<string> { sql, sqlReverse };
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string Escape(string value)
        {
            // Doubles single quotes so a value stays inside a quoted SQL literal, for example it's
            // becomes it''s. A null input returns null, which string.Format renders as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

            #endregion

        #region 界面绑定

        /// <summary>
        /// 配置列表
        /// </summary>
        public ObservableCollection<Propcfg> PropcfgList
        {
            get { return _propcfgList; }
            set { _propcfgList = value; RaisePropertyChanged("PropcfgList"); }
        }
        

        
        #region 类别管理按钮

        /// <summary>
        /// 重命名
        /// </summary>
        public ICommand CellEditEndingCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {

                    // Runs when a cell edit ends. The parameter is the edited row, already
                    // carrying the new name.
                    if (obj == null) return;
                    Propcfg propcfg = obj as Propcfg;
                    string sql = string.Format("update PROPCFG set CName='{0}' where CID={1}", Escape(propcfg.CName), propcfg.CID);

                    try
                    {
                        SqLiteHelper.GetExecuteResult(sql);
                    }
                    catch (Exception)
                    {
                        _coordinator.MsgErrorBoxAsync(this, "重命名时发生错误");
                    }
                });
            }
        }

        /// <summary>
        /// 关闭新建属性界面
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    Window win = obj as Window;
                    win.Close();
                });
            }
        }

        /// <summary>
        /// 新建属性类别
        /// </summary>
        public ICommand CreateCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    // With no _cfg set on the new view model, CreateCfg falls back to CID 1 as the
                    // template, which matches the label text.
                    CreateView cv = new CreateView();
                    CreateViewModel c = new CreateViewModel();
                    c.LblText = "是否以【通用配置】为模板,创建新配置?";
                    // After a successful save, the dialog reloads this list through LoadCfg.
                    // ShowDialog blocks until the dialog closes.
                    c.CfgRefreshEvent += LoadCfg;
                    cv.DataContext = c;
                    cv.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    cv.ShowDialog();
                });
            }
        }

        /// <summary>
        /// 复制
        /// </summary>
        public ICommand CopyCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    if (obj == null) { _coordinator.MsgBoxAsync(this, "请选择一个配置"); return; }
                    Propcfg propcfg = obj as Propcfg;
                    CreateView cv = new CreateView();
                    CreateViewModel c = new CreateViewModel();
                    // The selected configuration becomes the template whose properties are copied.
                    c._cfg = propcfg;
                    c.LblText = "是否以【" + propcfg.CName + "】为模板,创建新配置?";
                    c.CfgRefreshEvent += LoadCfg;
                    cv.DataContext = c;
                    cv.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    cv.ShowDialog();
                });
            }
        }

        /// <summary>
        /// 删除属性记录
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateManager(async obj =>
                {
                    if (obj == null) { await _coordinator.MsgBoxAsync(this, "请选择一个配置"); return; }

                    // Nothing is deleted unless the user confirms in the yes/no dialog.
                    MessageDialogResult result = await _coordinator.MsgYesNoBoxAsync(this, "确认删除此配置?");
                    if (result == MessageDialogResult.Affirmative)
                    {
                        Propcfg propcfg = obj as Propcfg;

                        // Configurations with CID 1 to 4 are refused with the warning that
                        // built-in templates cannot be deleted.
                        if (propcfg.CID <= 4)
                        {
                            await _coordinator.MsgWarnBoxAsync(this, "系统自带模板不可删除");
                            return;
                        }

                        // Deletes the configuration, deletes its property rows, and shifts every
                        // later configuration's OrderID down by one. For example, deleting OrderID
                        // 3 from 1..5 renumbers 4 and 5 to 3 and 4, which keeps the run gap-free
                        // as Up and Down require.
                        string cfg = "delete from PROPCFG where CID=" + propcfg.CID;
                        string info = "delete from PROPINFO where CID=" + propcfg.CID;
                        string order = "update PROPCFG set OrderID=OrderID-1 where OrderID>" + propcfg.OrderID;

                        if (SqLiteHelper.GetExecuteResult(new List<string> { cfg, info, order }))
                        {
                            await _coordinator.MsgBoxAsync(this, "删除配置成功");
                            LoadCfg();
                        }
                        else
                        {
                            await _coordinator.MsgErrorBoxAsync(this, "删除配置失败");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 上移
        /// </summary>
        public ICommand UpCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    if (obj == null) { _coordinator.MsgBoxAsync(this, "请选择一个配置"); return; }
                    Propcfg propcfg = obj as Propcfg;

                    // OrderID 1 is the top of the list, so there is nothing to swap with.
                    if (propcfg.OrderID == 1)
                        return;

                    if (SqLiteHelper.GetExecuteResult(Move("up", propcfg)))
                    {
                        LoadCfg();
                    }
                    else
                        _coordinator.MsgErrorBoxAsync(this, "移动顺序时出现未知错误");
                });
            }
        }

        /// <summary>
        /// 下移
        /// </summary>
        public ICommand DownCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    if (obj == null) { _coordinator.MsgBoxAsync(this, "请选择一个配置"); return; }
                    Propcfg propcfg = obj as Propcfg;

                    // The largest OrderID in the table marks the last configuration, which cannot
                    // move down.
                    int max = int.Parse(SqLiteHelper.GetSingleResult("select max(OrderID) from PROPCFG").ToString());
                    if (propcfg.OrderID == max)
                        return;

                    if (SqLiteHelper.GetExecuteResult(Move("down", propcfg)))
                    {
                        LoadCfg();
                    }
                    else
                        _coordinator.MsgErrorBoxAsync(this, "移动顺序时出现未知错误");
                });
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    // Only raises MainRefreshEvent; no window is closed here.
                    RefreshMethod();
                });
            }
        }

        /// <summary>
        /// 刷新界面事件
        /// </summary>
        private void RefreshMethod()
        {
            if (MainRefreshEvent != null)
            {
                MainRefreshEvent();
            }
        }

        #endregion

        #endregion

    }
}
