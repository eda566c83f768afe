/*
 * Shows the property configurations as a radio-button list and the properties of the chosen
 * configuration in a grid. Lets the user edit, add, delete, reorder and open the predefined-value
 * editor for those properties. The constructor that takes a cid checks the matching configuration
 * and loads its PROPINFO rows into PropertyInfo. LoadCfgCommand reloads the grid when another
 * configuration is chosen. Each grid change is written to SQLite as SQL text, then LoadGrid
 * rebuilds PropertyInfo for that CID. For special property types (by TID), LoadGrid shows display
 * text in place of the stored default and enumeration values. The edit and button handlers use the
 * TID to decide which columns may be written back and which actions are allowed.
 */
using CheckEnvironment;
using MahApps.Metro.Controls.Dialogs;
using Smart3dStyles.Dialog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PropertyCardV2
{
    /// <summary>
    /// 属性类别主界面
    /// </summary>
    class PropertyMgrViewModel : ViewModelBase
    {
        //消息弹框
        Smart3dDialogCoordinator _coordinator = Smart3dDialogCoordinator.Instance;
        //属性类别
        ObservableCollection<RadioButtonList> _cfgInfoList = new ObservableCollection<RadioButtonList>();
        //属性信息
        ObservableCollection<Propinfo> _propertyInfo = new ObservableCollection<Propinfo>();

        public PropertyMgrViewModel()
        { }
        public PropertyMgrViewModel(int cid)
        {
            // A cid of 0 is treated as CID 1.
            cid = cid == 0 ? 1 : cid;
            LoadCfg(cid);
            // Finds the row of the checked configuration so its properties can be loaded into the
            // grid.
            Propcfg propcfg = CfgInfoList.Where(x => x.CID == cid).SingleOrDefault();
            LoadGrid(propcfg.CID);
        }

        #region 方法
        /// <summary>
        /// 加载属性类别信息
        /// </summary>
        /// <param name="cid"></param>
        private void LoadCfg(int cid)
        {
            if (CfgInfoList.Count > 0) CfgInfoList.Clear();
            DataTable dtCfg = SqLiteHelper.GetDataTable("select CID,CName,OrderID from PROPCFG order by OrderID");
            foreach (DataRow dr in dtCfg.Rows)
            {
                CfgInfoList.Add(new RadioButtonList
                {
                    CID = int.Parse(dr[0].ToString()),
                    CName = dr[1].ToString(),
                    OrderID = int.Parse(dr[2].ToString()),
                    IsChecked = cid == int.Parse(dr[0].ToString())
                });
            }
            // With cid 0, no row matches in the loop above, so the first configuration in OrderID
            // order is checked instead.
            if (cid == 0) CfgInfoList[0].IsChecked = true;
        }
        /// <summary>
        /// 加载属性明细
        /// </summary>
        private void LoadGrid(int cid)
        {
            // Refills the same collection instance, so the bound grid updates without any
            // property-changed notification.
            if (PropertyInfo.Count > 0) PropertyInfo.Clear();

            DataTable dt = SqLiteHelper.GetDataTable(string.Format("select PID,CID,PName,IsCustom,IsCfg,TID,DefaultValue,ValueEnum,OrderID from PROPINFO where CID={0} order by OrderID", cid));
            foreach (DataRow dr in dt.Rows)
            {
                // The displayed DefaultValue depends on TID: the material, date, mass, density,
                // volume, surface-area and bounding-size types get fixed display text instead of
                // the stored column 6. TID values from TypeID_Value.日期 to TypeID_Value.包络尺寸 show
                // text saying predefined values are not supported instead of column 7.
                PropertyInfo.Add(new Propinfo
                {
                    PID = int.Parse(dr[0].ToString()),
                    CID = int.Parse(dr[1].ToString()),
                    PName = dr[2].ToString(),
                    IsCustom = bool.Parse(dr[3].ToString()),
                    IsCfg = bool.Parse(dr[4].ToString()),
                    TID = int.Parse(dr[5].ToString()),
                    DefaultValue = int.Parse(dr[5].ToString()) == (int)TypeID_Value.材料 ? "$材料" : int.Parse(dr[5].ToString()) == (int)TypeID_Value.日期 ? "$当天日期" : int.Parse(dr[5].ToString()) == (int)TypeID_Value.质量 ? "@质量" : int.Parse(dr[5].ToString()) == (int)TypeID_Value.密度 ? "@密度" : int.Parse(dr[5].ToString()) == (int)TypeID_Value.体积 ? "@体积" : int.Parse(dr[5].ToString()) == (int)TypeID_Value.表面积 ? "@表面积" : int.Parse(dr[5].ToString()) == (int)TypeID_Value.包络尺寸 ? "不可编辑" : dr[6].ToString(),
                    ValueEnum = (int.Parse(dr[5].ToString()) >= (int)TypeID_Value.日期 && int.Parse(dr[5].ToString()) <= (int)TypeID_Value.包络尺寸) ? "$不支持预定义值" : dr[7].ToString(),
                    OrderID = int.Parse(dr[8].ToString())
                });
            }

        }
        /// <summary>
        /// 属性列表移动
        /// </summary>
        /// <param name="type"></param>
        /// <param name="prop"></param>
        /// <returns></returns>
        private List<string> Move(string type, Propinfo prop)
        {
            // Same swap scheme as for configurations, but inside one CID. For "down" with OrderID
            // 3, the selected row becomes 4, then the other row of the same CID that holds 4
            // becomes 3.
            int orderID = prop.OrderID;
            string sql = "update PROPINFO set OrderID={0} where PID={1}";
            // OrderID runs separately for each CID, so without the CID filter the swap would also
            // change rows belonging to other configurations.
            string sqlReverse = "update PROPINFO set OrderID={0} where PID!={1} and OrderID={2} and CID={3}";
            if (type.Equals("up"))
            {
                sql = string.Format(sql, --orderID, prop.PID);
                sqlReverse = string.Format(sqlReverse, ++orderID, prop.PID, --orderID, prop.CID);
            }
            else if (type.Equals("down"))
            {
                sql = string.Format(sql, ++orderID, prop.PID);
                sqlReverse = string.Format(sqlReverse, --orderID, prop.PID, ++orderID, prop.CID);
            }
            return new List<string> { sql, sqlReverse };
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string Escape(string value)
        {
            // Doubles single quotes so that edited text stays inside its SQL literal. A null value
            // returns null.
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion

        #region 界面绑定
        /// <summary>
        /// 属性类别列表
        /// </summary>
        public ObservableCollection<RadioButtonList> CfgInfoList
        {
            get { return _cfgInfoList; }
            set { _cfgInfoList = value; RaisePropertyChanged("CfgInfoList"); }
        }
        /// <summary>
        /// 属性明细列表
        /// </summary>
        public ObservableCollection<Propinfo> PropertyInfo
        {
            get { return _propertyInfo; }
            set { _propertyInfo = value; RaisePropertyChanged("PropertyInfo"); }
        }
        /// <summary>
        /// 切换属性类别
        /// </summary>
        public ICommand LoadCfgCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    // Loads the grid for the configuration chosen in the radio-button list. The
                    // parameter carries that configuration.
                    Propcfg propcfg = obj as Propcfg;
                    LoadGrid(propcfg.CID);
                });
            }
        }

        #region 属性列表按钮
        /// <summary> 
        /// 修改列表值 
        /// </summary>
        public ICommand CellEditEndingCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    if (obj == null) return;
                    Propinfo info = obj as Propinfo;
                    string sql = string.Empty;
                    // For special types, the grid holds display text rather than the stored
                    // values. So only the name and the two flags are written, and the stored
                    // DefaultValue and ValueEnum stay unchanged.
                    if ((info.TID >= (int)TypeID_Value.日期 && info.TID <= (int)TypeID_Value.包络尺寸) || info.TID == (int)TypeID_Value.材料)
                    {
                        sql = string.Format("update PROPINFO set PName='{0}',IsCustom={1},IsCfg={2} where PID={3}", Escape(info.PName), info.IsCustom ? 1 : 0, info.IsCfg ? 1 : 0, info.PID);
                    }
                    else
                    {
                        // In ValueEnum, full-width commas become ASCII commas and commas at either
                        // end are trimmed. For example, "a，b," is stored as "a,b". The two flags
                        // are stored as 1 or 0.
                        sql = string.Format("update PROPINFO set PName='{0}',IsCustom={1},IsCfg={2},DefaultValue='{3}',ValueEnum='{4}' where PID={5}", Escape(info.PName), info.IsCustom ? 1 : 0, info.IsCfg ? 1 : 0, Escape(info.DefaultValue), Escape(info.ValueEnum.Replace("，", ",").Trim(',')), info.PID);
                    }
                    try
                    {
                        SqLiteHelper.GetExecuteResult(sql);
                    }
                    catch (Exception)
                    {
                        _coordinator.MsgErrorBoxAsync(this, "更新值异常");
                    }
                });
            }
        }

        /// <summary>
        /// 新增属性
        /// </summary>
        public ICommand AddProperty
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    // The target CID is taken from the first grid row, so the grid must already
                    // hold at least one property.
                    int cid = PropertyInfo[0].CID;
                    // The new property goes last. If the largest OrderID is 12, it gets OrderID 13
                    // and the name 新属性13.
                    int orderID = PropertyInfo.OrderByDescending(x => x.OrderID).First().OrderID + 1;

                    Propinfo pInfo = new Propinfo
                    {
                        CID = cid,
                        PName = "新属性" + orderID,
                        IsCustom = true,
                        IsCfg = false,
                        TID = (int)TypeID_Value.文本,
                        DefaultValue = string.Empty,
                        ValueEnum = string.Empty,
                        OrderID = orderID
                    };
                    string sql = string.Format("insert into PROPINFO(CID,PName,IsCustom,IsCfg,TID,DefaultValue,ValueEnum,OrderID) values({0},'{1}',{2},{3},{4},'{5}','{6}',{7})", pInfo.CID, pInfo.PName, pInfo.IsCustom ? 1 : 0, pInfo.IsCfg ? 1 : 0, pInfo.TID, pInfo.DefaultValue, pInfo.ValueEnum, pInfo.OrderID);

                    // This single-statement call returns a count, and a value above 0 is treated
                    // as success.
                    if (SqLiteHelper.GetExecuteResult(sql) > 0)
                    {
                        _coordinator.MsgBoxAsync(this, "新增属性成功,请于空白列填写详细属性信息");
                        LoadGrid(pInfo.CID);
                    }
                    else
                        _coordinator.MsgErrorBoxAsync(this, "新增属性失败");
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
                return new DelegateManager(obj =>
                {
                    if (obj == null) { _coordinator.MsgBoxAsync(this, "请选择一条数据"); return; }

                    Propinfo pInfo = obj as Propinfo;

                    // Properties whose TID is above TypeID_Value.文本 cannot be deleted. The warning
                    // tells the user to untick them instead.
                    if (pInfo.TID > (int)TypeID_Value.文本) { _coordinator.MsgWarnBoxAsync(this, "特殊属性不支持删除，无需使用请取消勾选"); return; }

                    string del = "delete from PROPINFO where PID=" + pInfo.PID;
                    // Later properties of the same CID shift up by one so that OrderID stays
                    // gap-free, which the Up and Down checks rely on.
                    string order = string.Format("update PROPINFO set OrderID=OrderID-1 where OrderID>{0} and CID ={1}", pInfo.OrderID, pInfo.CID);

                    if (SqLiteHelper.GetExecuteResult(new List<string> { del, order }))
                    {
                        _coordinator.MsgBoxAsync(this, "删除属性成功");
                        LoadGrid(pInfo.CID);
                    }
                    else
                    {
                        _coordinator.MsgErrorBoxAsync(this, "删除属性失败");
                    }
                });
            }
        }
        /// <summary>
        /// 属性上移
        /// </summary>
        public ICommand UpCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    if (obj == null) { _coordinator.MsgBoxAsync(this, "请选择一个配置"); return; }
                    Propinfo propinfo = obj as Propinfo;

                    // OrderID 1 is already first within its configuration.
                    if (propinfo.OrderID == 1)
                        return;

                    if (SqLiteHelper.GetExecuteResult(Move("up", propinfo)))
                    {
                        LoadGrid(propinfo.CID);
                    }
                    else
                        _coordinator.MsgErrorBoxAsync(this, "移动顺序时出现未知错误");
                });
            }
        }
        /// <summary>
        /// 属性下移
        /// </summary>
        public ICommand DownCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    if (obj == null) { _coordinator.MsgBoxAsync(this, "请选择一个配置"); return; }
                    Propinfo propinfo = obj as Propinfo;

                    // The last position is the largest OrderID within this property's own CID, not
                    // across the whole table.
                    int max = int.Parse(SqLiteHelper.GetSingleResult("select max(OrderID) from PROPINFO where CID=" + propinfo.CID).ToString());
                    if (propinfo.OrderID == max)
                        return;

                    if (SqLiteHelper.GetExecuteResult(Move("down", propinfo)))
                    {
                        LoadGrid(propinfo.CID);
                    }
                    else
                        _coordinator.MsgErrorBoxAsync(this, "移动顺序时出现未知错误");
                });
            }
        }
        /// <summary>
        /// 编辑属性
        /// </summary>
        public ICommand EditCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    if (obj == null) return;
                    Propinfo propinfo = obj as Propinfo;

                    // Predefined values can only be edited for types below TypeID_Value.材料 and for
                    // TypeID_Value.零件号. Material gets a message that its values come from the
                    // materials library; the other types get a message that they have none.
                    if (propinfo.TID >= (int)TypeID_Value.材料 && propinfo.TID != (int)TypeID_Value.零件号)
                    {
                        _coordinator.MsgBoxAsync(this, string.Format((propinfo.TID == (int)TypeID_Value.材料 ? "{0}属性的预定义值会自动添加使用过的材料,请于材料库界面中常用材料中管理" : "{0}属性不支持预定义值"), propinfo.PName));
                        return;
                    }

                    EditView ev = new EditView();
                    EditViewModel ed = new EditViewModel();

                    // The editor receives the property's CID and PID plus its current enumeration
                    // text.
                    ed._cid = propinfo.CID;
                    ed._pid = propinfo.PID;
                    ed.TxtValue = propinfo.ValueEnum;
                    // LoadGrid is attached to RefreshEvent so the editor can reload this grid.
                    ed.RefreshEvent += LoadGrid;
                    ev.DataContext = ed;
                    ev.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    ev.ShowDialog();
                });
            }
        }
        #endregion

        //主窗口刷新参数
        public event MainRefreshEventHandler MainRefreshEvent;

        /// <summary>
        /// 关闭
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    // Raises MainRefreshEvent only; no window is closed here.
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


    }
}
