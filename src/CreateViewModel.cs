/*
 * Backs the dialog that creates a new property configuration by copying an existing
 * configuration's property list. SaveCommand checks that CfgName is not empty, then calls
 * CreateCfg with _cfg as the template. When _cfg is null, the configuration with CID 1 is used
 * instead. On success, SaveCommand raises CfgRefreshEvent so the window that opened the dialog can
 * reload its list, then closes the window passed as the command parameter. CancelCommand only
 * closes that window.
 */
using MahApps.Metro.Controls.Dialogs;
using Smart3dStyles.Dialog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using CheckEnvironment;
using System.Data;

namespace PropertyCardV2
{
    class CreateViewModel : ViewModelBase
    {
        //属性类别
        public Propcfg _cfg;
        //提示文本
        string _lblText;
        //消息弹框
        Smart3dDialogCoordinator _coordinator = Smart3dDialogCoordinator.Instance;
        //属性名
        string _cfgName = string.Empty;

        /// <summary>
        /// 提示文本
        /// </summary>
        public string LblText { get { return _lblText; } set { _lblText = value; RaisePropertyChanged("LblText"); } }

        /// <summary>
        /// 属性类别
        /// </summary>
        public string CfgName { get { return _cfgName; } set { _cfgName = value; RaisePropertyChanged("CfgName"); } }

        #region 方法
        /// <summary>
        /// 新建属性
        /// </summary>
        /// <param name="propcfg"></param>
        /// <returns></returns>
        private bool CreateCfg(Propcfg propcfg)
        {
            // The new configuration is placed after every existing one. For example, if the
            // current maximum OrderID is 6, the new row gets 7.
            DataTable dt = SqLiteHelper.GetDataTable("select max(OrderID) from PROPCFG");
            if (dt == null)
            {
                return false;
            }
            int order = int.Parse(dt.Rows[0][0].ToString()) + 1;

            string name = CfgName;
            int id;
            // With no template selected, the properties are copied from the configuration whose
            // CID is 1.
            if (propcfg == null)
            {
                id = 1;
            }
            else
            {
                id = propcfg.CID;
            }
            // Single quotes in the name are doubled so that the name stays inside the SQL string
            // literal.
            string sql1 = string.Format("insert into PROPCFG(CName,OrderID) values('{0}',{1})", name == null ? null : name.Replace("'", "''"), order);
            // The INSERT…SELECT copies every PROPINFO row of the template CID and gives the copies
            // the row id just produced by sql1. This only works because sql1 runs first in the
            // same statement list.
            string sql2 = string.Format("insert into PROPINFO(CID,PName,IsCustom,IsCfg,TID,DefaultValue,ValueEnum,OrderID) select (SELECT LAST_INSERT_ROWID() FROM PROPCFG) as CID,PName,IsCustom,IsCfg,TID,DefaultValue,ValueEnum,OrderID from PROPINFO where CID={0}", id);
            // Both statements go in one list, and the list's combined outcome decides success.
            return SqLiteHelper.GetExecuteResult(new List<string> { sql1, sql2 });
        }

        #endregion

        #region 界面绑定
        /// <summary>
        /// 保存
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    if (string.IsNullOrEmpty(CfgName)) { _coordinator.MsgBoxAsync(this, "请输入配置名称"); return; }
                    if (CreateCfg(_cfg))
                    {
                        _coordinator.MsgBoxAsync(this, "创建新配置成功");
                        // Subscribers reload their configuration list before this dialog closes.
                        CfgRefreshMethod();
                        Window win = obj as Window;
                        win.Close();
                    }
                    else
                    {
                        _coordinator.MsgErrorBoxAsync(this, "创建新配置失败");
                    }
                });
            }
        }

        /// <summary>
        /// 刷新配置类型事件
        /// </summary>
        public event CfgRefreshEventHandler CfgRefreshEvent;
        public void CfgRefreshMethod() { if (CfgRefreshEvent != null) CfgRefreshEvent(); }

        /// <summary>
        /// 取消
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
        #endregion
    }
}
