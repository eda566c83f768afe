/*
 * Drives a SolidWorks property card. It connects to the running session, reads templates from
 * SQLite (PROPCFG holds the templates, propinfo their rows) and turns each row into a
 * ControlsCollection. Each row's value comes from the active document's properties, mass
 * properties, title or bounding box, the template default or today's date. Every assignment to
 * SelectedValue rebuilds the rows, so the constructor, LoadConfigCmb and the commands all reload
 * through that setter. Two list views show every file-level or active-configuration property
 * instead. SaveCommand writes rows back, records new text choices and recent materials, and saves
 * the document.
 */
using MahApps.Metro.Controls.Dialogs;
using Smart3dStyles.Dialog;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;

namespace PropertyCardV2
{
    /// <summary>
    /// Keeps the SldWorks and ModelDoc2 references in fields. Most methods re-read ActiveDoc into
    /// _doc2 before they use it, so a document switched in SolidWorks is picked up on the next
    /// load, save or delete.
    /// </summary>
    class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Integer preference IDs passed to the SolidWorks preference calls. The first is read and
        /// written as a string of material database folders. The other two are per-document
        /// integers that GetDocParameter casts to WeightUnit_e and LengthUnit_e.
        /// </summary>
        private const int FileLocationsMaterialDatabases = 28;
        private const int UnitsMassPropMass = 259;
        private const int UnitSystem = 47;

        /// <summary>
        /// Only CheckLink assigns this. When SolidWorks isn't running it stays null, and each later
        /// ActiveDoc read sits in a try, so the resulting exception just leaves _doc2 null.
        /// </summary>
        private SldWorks _swApp;
        private ModelDoc2 _doc2;

        /// <summary>
        /// Most calls on this coordinator aren't awaited, so the method that shows a message
        /// carries on or returns straight away while the dialog is still pending.
        /// </summary>
        private Smart3dDialogCoordinator _coordinator = Smart3dDialogCoordinator.Instance;

        /// <summary>
        /// Recent-materials XML in the user's Documents folder. It holds a root element with node
        /// children that carry classification, path, density and name attributes. CreateXml seeds
        /// it and WriteProperty moves the chosen material to the front.
        /// </summary>
        private string _usedmat_path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\迈迪材质\usedmat.xml";

        /// <summary>
        /// Material library file looked up under the application's base folder; its folder is what
        /// the constructor adds to the SolidWorks material search paths.
        /// </summary>
        private string _sldmat_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"迈迪材质\迈迪材质V6.sldmat";
        
        public MainWindowViewModel()
        {
            // CheckLink must run first, because every step below reads _swApp. On failure it only
            // queues a message, so construction continues with _swApp possibly null.
            CheckLink();

            // This runs only on first use with SolidWorks linked: the recent-materials file is
            // missing but the shipped material library exists. It seeds the file and adds the
            // library folder to the material database search paths once.
            if (_swApp != null && !File.Exists(_usedmat_path) && File.Exists(_sldmat_path))
            {
                this.CreateXml();
                // A ";" is appended to both sides so that only a whole entry matches. For example,
                // with paths "D:\x;E:\迈迪材质2", the text "E:\迈迪材质;" is not found, so the folder is
                // still added.
                string paths = _swApp.GetUserPreferenceStringValue(FileLocationsMaterialDatabases);
                if (!(paths + ";").Contains(Path.GetDirectoryName(_sldmat_path) + ";"))
                {
                    paths = paths + ";" + Path.GetDirectoryName(_sldmat_path);
                    _swApp.SetUserPreferenceStringValue(FileLocationsMaterialDatabases, paths);
                }
            }

            // With _swApp null this line throws a NullReferenceException. The catch turns it into
            // a null _doc2, so the window still opens with template 1.
            try
            {
                _doc2 = (ModelDoc2)_swApp.ActiveDoc;
            }
            catch (Exception)
            {
                _doc2 = null;
            }

            if (_doc2 != null)
            {
                // These numbers are PROPCFG template IDs: 2 for a part, 3 for an assembly, 4 for a
                // drawing, and 1 for anything else or no document. Each assignment goes through
                // the setter, which at once runs LoadAllControls for that template.
                if (_doc2.GetType() == (int)swDocumentTypes_e.swDocPART)
                {
                    SelectedValue = 2;
                }
                else if (_doc2.GetType() == (int)swDocumentTypes_e.swDocASSEMBLY)
                {
                    SelectedValue = 3;
                }
                else if (_doc2.GetType() == (int)swDocumentTypes_e.swDocDRAWING)
                {
                    SelectedValue = 4;
                }
                else
                {
                    SelectedValue = 1;
                }
            }
            else
            {
                SelectedValue = 1;
            }
            // ModelVisibility starts as Visible, so this goes to LoadConfigCmb. That fills the
            // combo box and assigns SelectedValue again, so the rows load a second time once the
            // combo items exist.
            LoadPropertyList();
        }

        /// <summary>
        /// Image for the pin button. ChangeTopState swaps it between the two images whenever it
        /// flips the window's Topmost flag.
        /// </summary>
        private string _topPic = "Resources/top_normal.png";
        public string TopPic { get { return _topPic; } set { _topPic = value; RaisePropertyChanged("TopPic"); } }

        /// <summary>
        /// The template view shows the refresh button and hides home; both list views do the
        /// reverse.
        /// </summary>
        private Visibility _refreshVisibility;
        public Visibility RefreshVisibility { get { return _refreshVisibility; } set { _refreshVisibility = value; RaisePropertyChanged("RefreshVisibility"); } }

        private Visibility _homeVisibility;
        public Visibility HomeVisibility { get { return _homeVisibility; } set { _homeVisibility = value; RaisePropertyChanged("HomeVisibility"); } }

        /// <summary>
        /// Placeholder image for the list views. It is back2.png when no document is open and
        /// back.png when the document has no properties or is a drawing in the configuration view.
        /// It is null whenever rows are shown.
        /// </summary>
        private string _picSource;
        public string PicSource { get { return _picSource; } set { _picSource = value; RaisePropertyChanged("PicSource"); } }

        /// <summary>
        /// Visible means the template view is active. LoadPropertyList, ModuleMgrCommand,
        /// PropertyMgrCommand and RefreshCommand branch on it. The list loaders set it to
        /// Collapsed, and LoadConfigCmb and ReadModuleCommand set it back.
        /// </summary>
        private Visibility _modelVisibility = Visibility.Visible;
        public Visibility ModelVisibility { get { return _modelVisibility; } set { _modelVisibility = value; RaisePropertyChanged("ModelVisibility"); } }

        private int _selectedValue;
        /// <summary>
        /// Any assignment, even of the current value, raises the change and rebuilds every row from
        /// the database and the active document. LoadConfigCmb relies on this by assigning
        /// SelectedValue to itself.
        /// </summary>
        public int SelectedValue { get { return _selectedValue; } set { _selectedValue = value; RaisePropertyChanged("SelectedValue"); LoadAllControls(); } }

        /// <summary>
        /// Template choices loaded from PROPCFG in OrderID order; each ID is a CID value that
        /// SelectedValue can hold.
        /// </summary>
        private ObservableCollection<ComboBoxSource> _configSource = new ObservableCollection<ComboBoxSource>();
        public ObservableCollection<ComboBoxSource> ConfigSource { get { return _configSource; } set { _configSource = value; RaisePropertyChanged("ConfigSource"); } }

        /// <summary>
        /// One instance is cleared and refilled by every loader, and WriteProperty reads the same
        /// instance back. Whatever the user edited in these rows is therefore what gets written.
        /// </summary>
        private ObservableCollection<ControlsCollection> _allControlsSource = new ObservableCollection<ControlsCollection>();
        public ObservableCollection<ControlsCollection> AllControlsSource { get { return _allControlsSource; } set { _allControlsSource = value; RaisePropertyChanged("AllControlsSource"); } }

        private ObservableCollection<TreeSource> _treeItems = new ObservableCollection<TreeSource>();
        public ObservableCollection<TreeSource> TreeItems { get { return _treeItems; } set { _treeItems = value; RaisePropertyChanged("TreeItems"); } }

        /// <summary>
        /// Material name. LoadAllControls sets it from the material row's loaded value,
        /// GetSelectedNode overwrites it with the tree pick, and WriteProperty copies it into the
        /// material row before writing.
        /// </summary>
        private string _selectedNode;
        public string SelectedNode { get { return _selectedNode; } set { _selectedNode = value; RaisePropertyChanged("SelectedNode"); } }

        /// <summary>
        /// Each flag is a setting read once at construction as the text "Visible" or "Collapsed".
        /// The code only ever tests for "Visible", so any other stored text acts as off.
        /// SettingCommand toggles the flags and saves them.
        /// </summary>
        private string _isSetMaterial = Properties.Settings.Default["IsSetMaterial"].ToString();
        public string IsSetMaterial { get { return _isSetMaterial; } set { _isSetMaterial = value; RaisePropertyChanged("IsSetMaterial"); } }

        private string _isAutoClose = Properties.Settings.Default["IsAutoClose"].ToString();
        public string IsAutoClose { get { return _isAutoClose; } set { _isAutoClose = value; RaisePropertyChanged("IsAutoClose"); } }

        private string _isIgnoreNull = Properties.Settings.Default["IsIgnoreNull"].ToString();
        public string IsIgnoreNull { get { return _isIgnoreNull; } set { _isIgnoreNull = value; RaisePropertyChanged("IsIgnoreNull"); } }

        private string _isReadCust = Properties.Settings.Default["IsReadCust"].ToString();
        public string IsReadCust { get { return _isReadCust; } set { _isReadCust = value; RaisePropertyChanged("IsReadCust"); } }

        private string _isReadCfg = Properties.Settings.Default["IsReadCfg"].ToString();
        public string IsReadCfg { get { return _isReadCfg; } set { _isReadCfg = value; RaisePropertyChanged("IsReadCfg"); } }

        /// <summary>
        /// Library path and category of the material picked in the tree. Both stay null until
        /// GetSelectedNode runs, and WriteProperty checks them before it touches the XML or assigns
        /// a material to the part.
        /// </summary>
        private string _nodePath;

        private string _classification;

        /// <summary>
        /// Records which list view was opened last, so that LoadPropertyList reloads the same one
        /// when the template view isn't active.
        /// </summary>
        private bool _isCustProp;

        /// <summary>
        /// Builds nine entries in three classifications, all pointing at the shipped library, and
        /// writes them in list order. Saving overwrites any file already at that path.
        /// </summary>
        private void CreateXml()
        {
            //按原样创建一个xml文档，而不是复制文件
            XDocument xDoc = new XDocument();
            XElement root = new XElement("root");
            xDoc.Add(root);
            List<TreeSource> _List = new List<TreeSource>();
            _List.Add(new TreeSource() { Name = "钢", Density = "7900", Path = _sldmat_path, Classification = "常用材质" });
            _List.Add(new TreeSource() { Name = "不锈钢", Density = "7900", Path = _sldmat_path, Classification = "常用材质" });
            _List.Add(new TreeSource() { Name = "碳钢", Density = "7900", Path = _sldmat_path, Classification = "常用材质" });
            _List.Add(new TreeSource() { Name = "3.6级", Density = "7900", Path = _sldmat_path, Classification = "性能等级" });
            _List.Add(new TreeSource() { Name = "4.6级", Density = "7900", Path = _sldmat_path, Classification = "性能等级" });
            _List.Add(new TreeSource() { Name = "4.8级", Density = "7900", Path = _sldmat_path, Classification = "性能等级" });
            _List.Add(new TreeSource() { Name = "RQTSi4", Density = "7550.000000", Path = _sldmat_path, Classification = "耐热铸铁" });
            _List.Add(new TreeSource() { Name = "RQTSi4Mo", Density = "7550.000000", Path = _sldmat_path, Classification = "耐热铸铁" });
            _List.Add(new TreeSource() { Name = "RQTSi5", Density = "7550.000000", Path = _sldmat_path, Classification = "耐热铸铁" });

            foreach (TreeSource _Source in _List)
            {
                XElement node = new XElement("node");
                node.SetAttributeValue("classification", _Source.Classification);
                node.SetAttributeValue("path", _Source.Path);
                node.SetAttributeValue("density", _Source.Density);
                node.SetAttributeValue("name", _Source.Name);
                root.Add(node);
            }

            // XDocument.Save needs the target folder to exist, so the Documents subfolder is
            // created first when missing.
            if (!Directory.Exists(Path.GetDirectoryName(_usedmat_path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_usedmat_path));
            }
            xDoc.Save(_usedmat_path);
        }

        /// <summary>
        /// 连接SolidWorks
        /// </summary>
        private bool CheckLink()
        {
            // Returns true only when the shared connection yields a non-null SldWorks. A thrown
            // exception and a null result show different messages. Callers run this before each
            // ActiveDoc read, so every command re-checks the session.
            try
            {
                _swApp = (SldWorks)(MD_SW_ConnectSW.ConnectSW.iSwApp);
            }
            catch (Exception)
            {
                // The message isn't awaited, so false is returned while the dialog is still
                // showing.
                _coordinator.MsgErrorBoxAsync(this, "连接SolidWorks时发生未知错误");
                return false;
            }
            if (_swApp == null)
            {
                _coordinator.MsgBoxAsync(this, "请先打开SolidWorks");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读取配置列表
        /// </summary>
        private void LoadPropertyList()
        {
            // Reloads whichever view is current. The template view refreshes the combo, and
            // through the SelectedValue setter the rows as well. Otherwise the file-level or
            // configuration list is rebuilt, depending on _isCustProp.
            if (ModelVisibility == Visibility.Visible)
            {
                RefreshVisibility = Visibility.Visible;
                HomeVisibility = Visibility.Collapsed;
                PicSource = null;
                LoadConfigCmb();
            }
            else
            {
                //加载全部配置中的自定义属性
                if (_isCustProp)
                {
                    LoadCustProp();
                }
                else//加载当前活动配置中的特定属性
                {
                    LoadCfgProp();
                }
            }
        }

        /// <summary>
        /// 加载配置列表
        /// </summary>
        private void LoadConfigCmb()
        {
            // Marks the template view active even when this runs from ModuleMgrCommand's refresh
            // event.
            ModelVisibility = Visibility.Visible;
            if (ConfigSource.Count > 0)
            {
                ConfigSource.Clear();
            }
            //查询数据库
            string sql = @"select CID,CName from PROPCFG order by OrderID";
            System.Data.DataTable dt = SqLiteHelper.GetDataTable(sql);
            // On a failed or empty query ConfigSource stays empty and SelectedValue isn't
            // reassigned, so the rows aren't reloaded here.
            if (dt == null || dt.Rows.Count == 0)
            {
                _coordinator.MsgErrorBoxAsync(this, "读取配置列表失败");
                return;
            }
            foreach (System.Data.DataRow row in dt.Rows)
            {
                ConfigSource.Add(new ComboBoxSource() { ID = Int32.Parse(row[0].ToString()), Value = row[1].ToString() });
            }
            //配置数量大于4说明用户上次用的是自定义配置,需容错
            if (SelectedValue > 4)
            {
                //当因某种原因找不到用户上次选择的配置时
                if (dt.Select("CID=" + SelectedValue).Count() == 0)
                {
                    SelectedValue = Int32.Parse(dt.Rows[0][0].ToString());
                }
                else
                {
                    // The value assigned is the current one on purpose: the setter reloads the
                    // rows for the same template now that the combo items exist.
                    SelectedValue = SelectedValue;
                }
            }
            else
            {
                SelectedValue = SelectedValue;
            }
        }

        /// <summary>
        /// Both unit properties are refreshed from the document on every GetDocParameter call and
        /// raise no change notification when set.
        /// </summary>
        private WeightUnit_e _weightunit;
        public WeightUnit_e WeightUnit { get { return _weightunit; } set { _weightunit = value; } }
        private LengthUnit_e _lengthunit;
        public LengthUnit_e LengthUnit { get { return _lengthunit; } set { _lengthunit = value; } }

        /// <summary>
        /// 获取模型的特殊属性信息
        /// </summary>
        private void GetDocParameter(ControlsCollection controls, double[] doc_parameter)
        {
            //获取单位
            WeightUnit = (WeightUnit_e)_doc2.Extension.GetUserPreferenceInteger(UnitsMassPropMass, (int)swUserPreferenceOption_e.swDetailingNoOptionSpecified);
            LengthUnit = (LengthUnit_e)_doc2.Extension.GetUserPreferenceInteger(UnitSystem, (int)swUserPreferenceOption_e.swDetailingNoOptionSpecified);
            // doc_parameter is the GetMassProperties array. As the conversions below show, index 3
            // is read as volume in m³, index 4 as surface area in m² and index 5 as mass in kg.
            // TypeIDs outside the four cases only get the label made visible.
            switch (controls.TypeID)
            {
                case (int)TypeID_Value.质量:

                    // An empty value is replaced by the link text from AttributeConfiguration and
                    // tinted #d2f3f3. A value already read from the document is kept and tinted
                    // #fff7c8. Either way LblValue then shows the computed figure.
                    if (controls.ShowValue == "")
                    {
                        controls.ShowValue = AttributeConfiguration(_doc2, controls);
                        controls.BgColor = "#d2f3f3";
                    }
                    else
                    {
                        controls.BgColor = "#fff7c8";
                    }
                    // Example: 0.25 kg with G gives 250, shown as "( 评估 : 250g)". With MG it gives
                    // 250000, which ScientificNotation turns into "2.50e5". A unit not listed here
                    // leaves LblValue as SetControlsInfo set it.
                    switch (WeightUnit)
                    {
                        case WeightUnit_e.MG:
                            controls.LblValue = "( 评估 : " + ScientificNotation((doc_parameter[5] * 1000 * 1000).ToString()) + "mg)";
                            break;
                        case WeightUnit_e.KG:
                            controls.LblValue = "( 评估 : " + ScientificNotation(doc_parameter[5].ToString()) + "kg)";
                            break;
                        case WeightUnit_e.G:
                            controls.LblValue = "( 评估 : " + ScientificNotation((doc_parameter[5] * 1000).ToString()) + "g)";
                            break;
                        case WeightUnit_e.GBP:
                            controls.LblValue = "( 评估 : " + ScientificNotation((doc_parameter[5] * 2.2046226).ToString()) + "lb)";
                            break;
                    }
                    break;
                case (int)TypeID_Value.密度:
                    // Mass over volume gives kg/m³. Example: 0.785 kg over 0.0001 m³ is 7850,
                    // shown as "7850kg/m³" with KG and as "7.85g/cm³" with any other weight unit.
                    double density = (doc_parameter[5] / doc_parameter[3]);
                    string symbol = "";
                    if (controls.ShowValue == "")
                    {
                        controls.ShowValue = AttributeConfiguration(_doc2, controls);
                        controls.BgColor = "#d2f3f3";
                    }
                    else
                    {
                        controls.BgColor = "#fff7c8";
                    }
                    if (WeightUnit == WeightUnit_e.KG)
                    {
                        symbol = "kg/m³";
                    }
                    else
                    {
                        symbol = "g/cm³";
                        density /= 1000;
                    }

                    string valueString = ScientificNotation(density.ToString());

                    controls.LblValue = $"( 评估 : {valueString}{symbol})";
                    break;
                case (int)TypeID_Value.体积:
                    if (string.IsNullOrEmpty(controls.ShowValue))
                    {
                        controls.ShowValue = AttributeConfiguration(_doc2, controls);
                        controls.BgColor = "#d2f3f3";
                    }
                    else
                    {
                        controls.BgColor = "#fff7c8";
                    }
                    // Example for 0.001 m³: MM gives 1000000, shown as "1.00e6mm³"; CM gives 1000,
                    // shown as "1000cm³"; M gives "0.001m³".
                    switch (LengthUnit)
                    {
                        case LengthUnit_e.MM:
                            controls.LblValue = "( 评估 : " + ScientificNotation((doc_parameter[3] * 1000 * 1000 * 1000).ToString()) + "mm³)";
                            break;
                        case LengthUnit_e.M:
                            controls.LblValue = "( 评估 : " + ScientificNotation(doc_parameter[3].ToString()) + "m³)";
                            break;
                        case LengthUnit_e.CM:
                            controls.LblValue = "( 评估 : " + ScientificNotation((doc_parameter[3] * 1000 * 1000).ToString()) + "cm³)";
                            break;
                        case LengthUnit_e.IC:
                            controls.LblValue = "( 评估 : " + ScientificNotation((doc_parameter[3] * 61023.844).ToString()) + "in³)";
                            break;
                        case LengthUnit_e.MR:
                            controls.LblValue = "( 评估 : " + ScientificNotation((doc_parameter[3] * 1000 * 1000 * 1000 * 1000 * 1000 * 1000).ToString()) + "μm³)";
                            break;
                    }
                    break;
                case (int)TypeID_Value.表面积:
                    if (controls.ShowValue == "")
                    {
                        controls.ShowValue = AttributeConfiguration(_doc2, controls);
                        controls.BgColor = "#d2f3f3";
                    }
                    else
                    {
                        controls.BgColor = "#fff7c8";
                    }
                    // Example for 0.5 m²: MM gives 500000, shown as "5.00e5mm²"; CM gives 5000,
                    // shown as "5000cm²"; M gives "0.5m²".
                    switch (LengthUnit)
                    {
                        case LengthUnit_e.MM:
                            controls.LblValue = "( 评估 : " + ScientificNotation((doc_parameter[4] * 1000 * 1000).ToString()) + "mm²)";
                            break;
                        case LengthUnit_e.M:
                            controls.LblValue = "( 评估 : " + ScientificNotation(doc_parameter[4].ToString()) + "m²)";
                            break;
                        case LengthUnit_e.CM:
                            controls.LblValue = "( 评估 : " + ScientificNotation((doc_parameter[4] * 10000).ToString()) + "cm²)";
                            break;
                        case LengthUnit_e.IC:
                            controls.LblValue = "( 评估 : " + ScientificNotation((doc_parameter[4] * 1550.0031).ToString()) + "in²)";
                            break;
                        case LengthUnit_e.MR:
                            controls.LblValue = "( 评估 : " + ScientificNotation((doc_parameter[4] * 1000 * 1000 * 1000 * 1000).ToString()) + "μm²)";
                            break;
                    }
                    break;
            }
            // The label is made visible for every row that reaches this method, even when no unit
            // case matched.
            controls.LblVisibility = Visibility.Visible;
        }

        /// <summary>
        /// 为控件赋自定义属性信息
        /// </summary>
        private void SetControlsInfo(ControlsCollection controls, CustomPropertyManager customPropMgr, CustomPropertyManager configPropMgr)
        {
            // The file-level manager takes priority over the configuration one; LoadAllControls
            // passes at most one non-null. Get2 returns the stored text and its evaluated result.
            // The label shows the result only when it differs, so a quoted SW-Mass link that
            // evaluates to 2.35 shows 2.35 beside the raw link.
            if (customPropMgr != null)
            {
                customPropMgr.Get2(controls.LblName, out string val, out string resolveval);
                controls.LblValue = (!string.IsNullOrWhiteSpace(resolveval) && (!resolveval.Equals(val))) ? $"{resolveval}" : null;
                controls.LblVisibility = string.IsNullOrEmpty(controls.LblValue) ? Visibility.Collapsed : Visibility.Visible;
                controls.ShowValue = val;
                controls.BgColor = "#fff7c8";
            }
            else if (configPropMgr != null)
            {
                configPropMgr.Get2(controls.LblName, out string val, out string resolveval);
                controls.LblValue = (!string.IsNullOrWhiteSpace(resolveval) && (!resolveval.Equals(val))) ? $"{resolveval}" : null;
                controls.LblVisibility = string.IsNullOrEmpty(controls.LblValue) ? Visibility.Collapsed : Visibility.Visible;
                controls.ShowValue = val;
                controls.BgColor = "#fff7c8";
            }
        }

        /// <summary>
        /// 为控件赋特定属性信息
        /// </summary>
        private void SetControlsInfo(ControlsCollection controls, double[] doc_parameter)
        {
            // doc_parameter is null when no document was open. In that case only the 零件号 and 包络尺寸
            // branches below can fill the row, and both also require _doc2.
            if (doc_parameter != null)
            {
                //获取模型的特殊属性
                if (controls.TypeID >= (int)TypeID_Value.质量 && controls.TypeID <= (int)TypeID_Value.表面积)
                {
                    GetDocParameter(controls, doc_parameter);
                }
                else if (controls.TypeID == (int)TypeID_Value.材料 && _doc2.GetType() == (int)swDocumentTypes_e.swDocPART)
                {
                    // Only parts are read here. The shown name is the second '|'-separated field
                    // of MaterialIdName. A name without '|' leaves the row for the template
                    // default to fill.
                    if (!string.IsNullOrEmpty(_doc2.MaterialIdName) && _doc2.MaterialIdName.Contains("|"))
                    {
                        controls.ShowValue = _doc2.MaterialIdName.Split('|')[1];

                        controls.BgColor = "#fff7c8";
                    }
                }
            }
            //单独给零件号控件赋值
            if (controls.TypeID == (int)TypeID_Value.零件号 && _doc2 != null)
            {
                // An unsaved document (empty path) shows its title as is. A saved one drops
                // everything after the last dot when its title has a part, assembly or drawing
                // extension in any case. For example, "Bracket.SLDPRT" becomes "Bracket" and
                // "A.1.sldasm" becomes "A.1".
                string title = _doc2.GetTitle();
                string path = _doc2.GetPathName();
                if (path == "")
                    controls.ShowValue = title;
                else
                {
                    if (title.ToLower().Contains(".sldprt") || title.ToLower().Contains(".sldasm") || title.ToLower().Contains(".slddrw"))
                    {
                        controls.ShowValue = title.Substring(0, title.LastIndexOf("."));
                    }
                    else
                    {
                        controls.ShowValue = title;
                    }
                }
                controls.BgColor = "#fff7c8";
            }
            //单独给包络尺寸控件赋值
            if (controls.TypeID == (int)TypeID_Value.包络尺寸 && _doc2 != null)
            {
                if (_doc2.GetType() == (int)swDocumentTypes_e.swDocPART)
                {
                    IPartDoc swPart = (IPartDoc)_doc2;
                    double[] boundingbox = swPart.GetPartBox(true);
                    // The box corners come back in metres, paired as 0-3, 1-4 and 2-5. Each extent
                    // is converted to mm, 0.4 is added, and the result is rounded half away from
                    // zero, so a fraction of 0.1 or more rounds up: 12.1 gives 13 and 12.05 gives
                    // 12. Example result: "120×45×13".
                    controls.ShowValue = (Math.Round(Math.Abs((boundingbox[0] - boundingbox[3]) * 1000) + 0.4, 0, MidpointRounding.AwayFromZero)).ToString() + "×"
                                        + (Math.Round(Math.Abs((boundingbox[1] - boundingbox[4]) * 1000) + 0.4, 0, MidpointRounding.AwayFromZero)).ToString() + "×"
                                        + (Math.Round(Math.Abs((boundingbox[2] - boundingbox[5]) * 1000) + 0.4, 0, MidpointRounding.AwayFromZero)).ToString();
                    controls.BgColor = "#fff7c8";
                }
                else if (_doc2.GetType() == (int)swDocumentTypes_e.swDocASSEMBLY)
                {
                    AssemblyDoc swAssembly = (AssemblyDoc)_doc2;
                    // Assemblies get the same arithmetic, applied to the box returned by GetBox.
                    double[] boundingbox = swAssembly.GetBox(1);
                    controls.ShowValue = (Math.Round(Math.Abs((boundingbox[0] - boundingbox[3]) * 1000) + 0.4, 0, MidpointRounding.AwayFromZero)).ToString() + "×"
                                        + (Math.Round(Math.Abs((boundingbox[1] - boundingbox[4]) * 1000) + 0.4, 0, MidpointRounding.AwayFromZero)).ToString() + "×"
                                        + (Math.Round(Math.Abs((boundingbox[2] - boundingbox[5]) * 1000) + 0.4, 0, MidpointRounding.AwayFromZero)).ToString();
                    controls.BgColor = "#fff7c8";
                }
            }
        }

        /// <summary>
        /// 加载所有控件(当选择实体模型时)
        /// </summary>
        private void LoadAllControls()
        {
            // SelectedNode is cleared along with the old rows, so a previous material doesn't
            // carry over; a material row below sets it again.
            if (AllControlsSource != null && AllControlsSource.Count > 0)
            {
                SelectedNode = string.Empty;
                AllControlsSource.Clear();
            }
            // SelectedValue is an int, so formatting it into the query can only add a number.
            string sql = string.Format(@"select PID,PName,IsCustom,IsCfg,TID,DefaultValue,ValueEnum from propinfo where CID={0} order by OrderID", SelectedValue);
            DataTable dt = SqLiteHelper.GetDataTable(sql);
            if (dt == null || dt.Rows.Count == 0)
            {
                _coordinator.MsgErrorBoxAsync(this, "读取详细配置信息失败");
                return;
            }
            CustomPropertyManager customPropMgr = default;
            CustomPropertyManager configPropMgr = default;
            double[] doc_parameter = default;
            // The active document is re-read on every load. If CheckLink fails, _doc2 keeps
            // whatever reference it held before.
            if (CheckLink())
            {
                try
                {
                    _doc2 = (ModelDoc2)_swApp.ActiveDoc;
                }
                catch (Exception)
                {
                    _doc2 = null;
                }
            }
            if (_doc2 != null)
            {
                //获取用户读取属性的方式
                if (IsReadCust.Equals("Visible"))
                {
                    customPropMgr = _doc2.Extension.CustomPropertyManager[""];
                }
                else
                {
                    if (_doc2.GetType() != (int)swDocumentTypes_e.swDocDRAWING)
                    {
                        configPropMgr = _doc2.ConfigurationManager.ActiveConfiguration.CustomPropertyManager;
                    }
                }
                // The mass properties are read once here and shared by every row through
                // SetControlsInfo.
                doc_parameter = _doc2.GetMassProperties();
            }
            foreach (DataRow row in dt.Rows)
            {
                // Rows flagged neither file-level nor configuration are never shown, so they are
                // also never written.
                if (!Convert.ToBoolean(row["IsCustom"]) && !Convert.ToBoolean(row["IsCfg"]))
                    continue;
                ControlsCollection controls = new ControlsCollection();
                controls.PID = Int32.Parse(row["PID"].ToString());
                controls.LblName = row["PName"].ToString().Trim();
                controls.LblVisibility = Visibility.Collapsed;
                controls.IsCustom = Convert.ToBoolean(row["IsCustom"]);
                controls.IsCfg = Convert.ToBoolean(row["IsCfg"]);
                controls.TypeID = Int32.Parse(row["TID"].ToString());
                // Order matters. Document properties come first, then document-derived values,
                // then the template default, then today's date for date rows. Mass-like rows only
                // fill a blank value, while 零件号, 包络尺寸 and a part's material overwrite whatever was
                // read.
                SetControlsInfo(controls, customPropMgr, configPropMgr);
                SetControlsInfo(controls, doc_parameter);
                if (string.IsNullOrWhiteSpace(controls.ShowValue))
                {
                    controls.ShowValue = row["DefaultValue"].ToString().Trim();
                    controls.BgColor = "#d2f3f3";
                }
                if (string.IsNullOrWhiteSpace(controls.ShowValue))
                {
                    if (controls.TypeID == (int)TypeID_Value.日期)
                    {
                        controls.ShowValue = DateTime.Now.ToString("yyyy-MM-dd");
                        controls.BgColor = "#d2f3f3";
                    }
                    else
                    {
                        // #fedcdc marks a row that nothing could fill: no property, no derived
                        // value and no default.
                        controls.BgColor = "#fedcdc";
                    }
                }
                controls.ValueEnum = row["ValueEnum"].ToString().Trim();
                if (controls.TypeID == (int)TypeID_Value.文本 || controls.TypeID == (int)TypeID_Value.零件号)
                {
                    if (!string.IsNullOrEmpty(controls.ValueEnum))
                    {
                        // Text and 零件号 rows that have choices become combo boxes: "A,B,C" gives
                        // three items. Only the whole string was trimmed, so spaces around each
                        // item are kept.
                        controls.CmbSource = controls.ValueEnum.Split(',').ToList<string>();
                        controls.TxtVisibility = Visibility.Collapsed;
                        controls.CmbVisibility = Visibility.Visible;
                    }
                    else
                    {
                        controls.TxtVisibility = Visibility.Visible;
                        controls.CmbVisibility = Visibility.Collapsed;
                    }
                    controls.TreeVisibility = Visibility.Collapsed;
                    controls.DpkVisibility = Visibility.Collapsed;
                }
                else if (controls.TypeID == (int)TypeID_Value.材料)
                {
                    // The material row's value seeds SelectedNode, which the tree editor shows and
                    // WriteProperty writes back.
                    SelectedNode = controls.ShowValue;
                    controls.TxtVisibility = Visibility.Collapsed;
                    controls.CmbVisibility = Visibility.Collapsed;
                    controls.TreeVisibility = Visibility.Visible;
                    controls.DpkVisibility = Visibility.Collapsed;
                }
                else if (controls.TypeID == (int)TypeID_Value.图号)
                {
                    controls.TxtVisibility = Visibility.Visible;
                    controls.CmbVisibility = Visibility.Collapsed;
                    controls.TreeVisibility = Visibility.Collapsed;
                    controls.DpkVisibility = Visibility.Collapsed;
                }
                else if (controls.TypeID == (int)TypeID_Value.日期)
                {
                    controls.TxtVisibility = Visibility.Collapsed;
                    controls.CmbVisibility = Visibility.Collapsed;
                    controls.TreeVisibility = Visibility.Collapsed;
                    controls.DpkVisibility = Visibility.Visible;
                }
                else
                {
                    controls.TxtVisibility = Visibility.Visible;
                    controls.CmbVisibility = Visibility.Collapsed;
                    controls.TreeVisibility = Visibility.Collapsed;
                    controls.DpkVisibility = Visibility.Collapsed;
                }
                AllControlsSource.Add(controls);
            }
        }

        /// <summary>
        /// 读取全部自定义属性
        /// </summary>
        private void LoadCustProp()
        {
            // The view switches before connecting, so even when SolidWorks is unavailable the
            // template rows are gone and the home button shows.
            ModelVisibility = Visibility.Collapsed;
            RefreshVisibility = Visibility.Collapsed;
            HomeVisibility = Visibility.Visible;
            AllControlsSource.Clear();
            if (!CheckLink())
                return;
            try
            {
                _doc2 = (ModelDoc2)_swApp.ActiveDoc;
            }
            catch (Exception)
            {
                _doc2 = null;
            }
            if (_doc2 == null)
            {
                PicSource = "Resources/back2.png";
                return;
            }
            CustomPropertyManager customPropMgr = _doc2.Extension.CustomPropertyManager[""];
            // A document without file-level properties returns null from GetNames and gets
            // back.png instead of rows.
            if (customPropMgr.GetNames() == null)
            {
                PicSource = "Resources/back.png";
                return;
            }
            else
            {
                PicSource = null;
            }
            foreach (string name in customPropMgr.GetNames())
            {
                customPropMgr.Get2(name, out string val, out string resolval);
                // A property whose raw text parses as a date becomes a date row with a picker;
                // anything else becomes a text row. The label shows whenever the evaluated text is
                // non-blank, even when LblValue is null because that text equals the stored one.
                if (DateTime.TryParse(customPropMgr.Get(name), out DateTime dt))
                {
                    AllControlsSource.Add(new ControlsCollection()
                    {
                        LblName = name,
                        LblValue = (!string.IsNullOrWhiteSpace(resolval) && (val != resolval)) ? $"（评估 = {resolval}）" : null,
                        LblVisibility = (!string.IsNullOrWhiteSpace(resolval)) ? Visibility.Visible : Visibility.Collapsed,
                        ShowValue = val,
                        TxtVisibility = Visibility.Collapsed,
                        CmbVisibility = Visibility.Collapsed,
                        TreeVisibility = Visibility.Collapsed,
                        DpkVisibility = Visibility.Visible,
                        IsCustom = true,
                        IsCfg = false,
                        TypeID = (int)TypeID_Value.日期,
                        BgColor = "#fff7c8"
                    });
                }
                else
                {
                    AllControlsSource.Add(new ControlsCollection()
                    {
                        LblName = name,
                        LblValue = (!string.IsNullOrWhiteSpace(resolval) && (val != resolval)) ? $"（评估 = {resolval}）" : null,
                        LblVisibility = (!string.IsNullOrWhiteSpace(resolval)) ? Visibility.Visible : Visibility.Collapsed,
                        ShowValue = val,
                        TxtVisibility = Visibility.Visible,
                        CmbVisibility = Visibility.Collapsed,
                        TreeVisibility = Visibility.Collapsed,
                        DpkVisibility = Visibility.Collapsed,
                        IsCustom = true,
                        IsCfg = false,
                        TypeID = (int)TypeID_Value.文本,
                        BgColor = "#fff7c8"
                    });
                }
            }
        }

        /// <summary>
        /// 读取当前配置特定属性
        /// </summary>
        private void LoadCfgProp()
        {
            ModelVisibility = Visibility.Collapsed;
            RefreshVisibility = Visibility.Collapsed;
            HomeVisibility = Visibility.Visible;
            AllControlsSource.Clear();
            if (!CheckLink())
                return;
            try
            {
                _doc2 = (ModelDoc2)_swApp.ActiveDoc;
                // Drawings are refused here with back.png and a message. A null active document
                // makes this GetType call throw, and the catch turns that into the back2.png case
                // below.
                if (_doc2.GetType() == (int)swDocumentTypes_e.swDocDRAWING)
                {
                    PicSource = "Resources/back.png";
                    _coordinator.MsgBoxAsync(this, "图纸文件无法读取配置特定属性");
                    return;
                }
            }
            catch (Exception)
            {
                _doc2 = null;
            }
            if (_doc2 == null)
            {
                PicSource = "Resources/back2.png";
                return;
            }
            CustomPropertyManager customPropMgr = _doc2.ConfigurationManager.ActiveConfiguration.CustomPropertyManager;
            if (customPropMgr.GetNames() == null)
            {
                PicSource = "Resources/back.png";
                return;
            }
            else
            {
                PicSource = null;
            }
            foreach (string name in customPropMgr.GetNames())
            {
                customPropMgr.Get2(name, out string val, out string resolval);
                // Rows are built as in LoadCustProp but flagged IsCfg, so WriteProperty writes
                // them back only to the active configuration.
                if (DateTime.TryParse(customPropMgr.Get(name), out DateTime dt))
                {
                    AllControlsSource.Add(new ControlsCollection()
                    {
                        LblName = name,
                        LblValue = (!string.IsNullOrWhiteSpace(resolval) && (val != resolval)) ? $"（评估 = {resolval}）" : null,
                        LblVisibility = (!string.IsNullOrWhiteSpace(resolval)) ? Visibility.Visible : Visibility.Collapsed,
                        ShowValue = val,
                        TxtVisibility = Visibility.Collapsed,
                        CmbVisibility = Visibility.Collapsed,
                        TreeVisibility = Visibility.Collapsed,
                        DpkVisibility = Visibility.Visible,
                        IsCustom = false,
                        IsCfg = true,
                        TypeID = (int)TypeID_Value.日期,
                        BgColor = "#fff7c8"
                    });
                }
                else
                {
                    AllControlsSource.Add(new ControlsCollection()
                    {
                        LblName = name,
                        LblValue = (!string.IsNullOrWhiteSpace(resolval) && (val != resolval)) ? $"（评估 = {resolval}）" : null,
                        LblVisibility = (!string.IsNullOrWhiteSpace(resolval)) ? Visibility.Visible : Visibility.Collapsed,
                        ShowValue = val,
                        TxtVisibility = Visibility.Visible,
                        CmbVisibility = Visibility.Collapsed,
                        TreeVisibility = Visibility.Collapsed,
                        DpkVisibility = Visibility.Collapsed,
                        IsCustom = false,
                        IsCfg = true,
                        TypeID = (int)TypeID_Value.文本,
                        BgColor = "#fff7c8"
                    });
                }
            }

        }

        /// <summary>
        /// 写入属性
        /// </summary>
        private bool WriteProperty()
        {
            Configuration cfg;
            CustomPropertyManager cfgManager;
            // enumprops collects UPDATE statements for new text choices. They run together in one
            // SqLiteHelper call, only after the document has been saved.
            List<string> enumprops = new List<string>();
            // Values are placed into the statement with string.Format, so the single quotes in
            // them are doubled below to keep the SQL literal whole: O'Neil becomes O''Neil.
            string sql = @"update PROPINFO set ValueEnum='{0}' where PID={1}";
            string realpropval = string.Empty;
            try
            {
                foreach (ControlsCollection item in this.AllControlsSource)
                {
                    //重要：对控件显示值进行预处理，以免出错
                    if (item.TypeID == (int)TypeID_Value.材料)
                    {
                        // The material row's value is replaced by SelectedNode, which is either
                        // the tree pick or the value loaded with the rows.
                        item.ShowValue = SelectedNode;
                    }
                    if (item.TypeID == (int)TypeID_Value.日期)
                    {
                        // A date value is rewritten as year-month-day text and an empty one stays
                        // empty. Text that DateTime.Parse can't read throws, which ends the write
                        // through the catch.
                        item.ShowValue = string.IsNullOrEmpty(item.ShowValue) ? string.Empty : DateTime.Parse(item.ShowValue).ToString("yyyy-MM-dd");
                    }
                    //当控件的值为null且用户选择了忽略空值
                    if (IsIgnoreNull.Equals("Visible") && string.IsNullOrEmpty(item.ShowValue.Trim()))
                    {
                        continue;
                    }
                    //如果是文本类型,则需要导出可选值
                    if (item.TypeID == (int)TypeID_Value.文本)
                    {
                        if (!string.IsNullOrEmpty(item.ShowValue.Trim()))
                        {
                            //当此属性尚无可选值时
                            if (item.PID > 0 && string.IsNullOrEmpty(item.ValueEnum))
                            {
                                enumprops.Add(string.Format(sql, item.ShowValue.Trim().Replace("'", "''"), item.PID));
                            }
                            else
                            {
                                //只增加不存在的可选值
                                if (item.PID > 0 && item.ValueEnum.Split(',').Where(x => x.Trim().Equals(item.ShowValue.Trim())).Count() == 0)
                                {
                                    enumprops.Add(string.Format(sql, (item.ValueEnum + "," + item.ShowValue.Trim()).Replace("'", "''"), item.PID));
                                }
                            }
                        }
                    }
                    // Moves the chosen material to the top of the recent list. Every node with
                    // that name is removed, one new node is inserted first, and the file is saved.
                    // The density comes from the tree view's static selection, not from the row.
                    if (item.TypeID == (int)TypeID_Value.材料 && !string.IsNullOrEmpty(_classification) && !string.IsNullOrEmpty(_nodePath) && !string.IsNullOrEmpty(SelectedNode))
                    {
                        XDocument xDoc = XDocument.Load(_usedmat_path);
                        IEnumerable<XElement> elements = xDoc.Descendants("node").Where(x => x.Attribute("name").Value.Equals(SelectedNode));
                        elements.Remove();
                        XElement root = xDoc.Element("root");
                        XElement node = new XElement("node");
                        node.SetAttributeValue("classification", _classification);
                        node.SetAttributeValue("path", _nodePath);
                        node.SetAttributeValue("density", MaterialTreeViewModel._selNode.Density);
                        node.SetAttributeValue("name", SelectedNode);
                        root.AddFirst(node);
                        xDoc.Save(_usedmat_path);
                    }
                    if (item.IsCustom)
                    {
                        if (item.TypeID > (int)TypeID_Value.日期)
                        {
                            GetRealPropValue(item.ShowValue, out realpropval);
                        }
                        else
                        {
                            realpropval = item.ShowValue;
                        }
                        switch (item.TypeID)
                        {
                            case (int)TypeID_Value.质量:
                                realpropval = "\"SW-Mass@" + _doc2.GetTitle() + "\"";
                                break;
                            case (int)TypeID_Value.密度:
                                realpropval = "\"SW-Density@" + _doc2.GetTitle() + "\"";
                                break;
                            case (int)TypeID_Value.体积:
                                realpropval = "\"SW-Volume@" + _doc2.GetTitle() + "\"";
                                break;
                            case (int)TypeID_Value.表面积:
                                realpropval = "\"SW-SurfaceArea@" + _doc2.GetTitle() + "\"";
                                break;
                        }
                        // When AddCustomInfo2 returns false the property wasn't added, so the
                        // value is written through CustomInfo under the same name.
                        if (!_doc2.AddCustomInfo2(item.LblName, (int)swCustomInfoType_e.swCustomInfoText, realpropval))
                        {
                            _doc2.CustomInfo[item.LblName] = realpropval;
                        }
                    }
                    // Configuration rows are skipped for drawings. A nonzero result from Add2
                    // falls back to Set on the same name. Mass-like rows are written here as
                    // shown, including the @@ link from AttributeConfiguration. A row flagged both
                    // ways is written to both places.
                    if (item.IsCfg)
                    {
                        if (_doc2.GetType() != (int)swDocumentTypes_e.swDocDRAWING)
                        {
                            if (item.TypeID > (int)TypeID_Value.日期)
                            {
                                GetRealPropValue(item.ShowValue, out realpropval);
                            }
                            else
                            {
                                realpropval = item.ShowValue;
                            }
                            cfg = _doc2.GetActiveConfiguration();
                            cfgManager = cfg.CustomPropertyManager;
                            int existResult = cfgManager.Add2(item.LblName, (int)swCustomInfoType_e.swCustomInfoText, realpropval);
                            if (existResult != 0)
                            {
                                cfgManager.Set(item.LblName, realpropval);
                            }
                        }
                    }
                }
                // Only when a material was picked in the tree and IsSetMaterial is Visible does a
                // part also get that material assigned, under the configuration name "默认" with the
                // pick's library path.
                if (!string.IsNullOrWhiteSpace(_nodePath))
                {
                    if (IsSetMaterial.Equals("Visible") && _doc2.GetType() == (int)swDocumentTypes_e.swDocPART)
                    {
                        ((PartDoc)_doc2).SetMaterialPropertyName2("默认", _nodePath, SelectedNode);
                    }
                }
                // The document is saved before the database update. A database failure therefore
                // still leaves the properties saved, but returns false with its own message, and
                // SaveCommand then skips the reload and auto-close.
                _doc2.Save();
                if (enumprops.Count > 0)
                {
                    if (SqLiteHelper.GetExecuteResult(enumprops))
                    {
                        _coordinator.MsgBoxAsync(this, "属性写入成功");
                        return true;
                    }
                    else
                    {
                        _coordinator.MsgErrorBoxAsync(this, "属性写入成功,但存为枚举值时出现错误");
                        return false;
                    }
                }
                else
                {
                    _coordinator.MsgBoxAsync(this, "属性写入成功");
                    return true;
                }

            }
            catch (Exception ex)
            {
                // Any exception above, from SolidWorks, the XML file or a null value, shows its
                // message and returns false. Properties set before it stay in the document but
                // aren't saved unless Save had already run.
                _coordinator.MsgErrorBoxAsync(this, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 将真实属性值与用户自定义符号对应
        /// </summary>
        /// <param name="inputValue">输入的属性值</param>
        /// <param name="propValue">转换后的属性值</param>
        private void GetRealPropValue(string inputValue, out string propValue)
        {
            // Maps the four user tokens to unqualified SolidWorks links with the quotes included,
            // for example "@质量" becomes the quoted SW-Mass. Any other text passes through
            // unchanged, including a token with extra spaces.
            switch (inputValue)
            {
                case "@质量":
                    propValue = "\"SW-Mass\"";
                    break;
                case "@密度":
                    propValue = "\"SW-Density\"";
                    break;
                case "@体积":
                    propValue = "\"SW-Volume\"";
                    break;
                case "@表面积":
                    propValue = "\"SW-SurfaceArea\"";
                    break;
                default:
                    propValue = inputValue;
                    break;
            }
        }

        /// <summary>
        /// 从materialtreeview获取所选择的材料属性
        /// </summary>
        private void GetSelectedNode()
        {
            // Runs as the tree window's GetNameEvent handler and reads the static
            // MaterialTreeViewModel._selNode, so it must be raised after that selection is set.
            this.SelectedNode = MaterialTreeViewModel._selNode.Name;
            this._nodePath = MaterialTreeViewModel._selNode.Path;
            this._classification = string.IsNullOrWhiteSpace(MaterialTreeViewModel._selNode.Classification) ? string.Empty : MaterialTreeViewModel._selNode.Classification;
            string density = MaterialTreeViewModel._selNode.Density;
            // The density row gets the picked density with a "kg/m³" suffix. A template without a
            // density, volume or mass row skips that row.
            ControlsCollection densityControl = this.AllControlsSource.Where(x => x.TypeID == ((int)TypeID_Value.密度)).FirstOrDefault();
            if (densityControl != null) densityControl.ShowValue = density + "kg/m³";
            // Mass is recomputed only when a non-blank volume row exists. The volume text is cut
            // before its last "m³": "0.5m³" gives "0.5", and with density "7850" the mass row
            // becomes "3925kg". Text that doesn't parse, such as a link, leaves 0 and gives "0kg".
            if (string.IsNullOrWhiteSpace(this.AllControlsSource.Where(x => x.TypeID == ((int)TypeID_Value.体积)).FirstOrDefault()?.ShowValue))
            {
                return;
            }
            string displayValue = this.AllControlsSource.Where(x => x.TypeID == ((int)TypeID_Value.体积)).First().ShowValue;
            displayValue = displayValue.Contains("m³") ? displayValue.Substring(0, displayValue.LastIndexOf("m³")) : displayValue;
            double.TryParse(density, out double densityValue);
            double.TryParse(displayValue, out double volumeValue);
            ControlsCollection massControl = AllControlsSource.Where(x => x.TypeID == ((int)TypeID_Value.质量)).FirstOrDefault();
            if (massControl != null) massControl.ShowValue = (densityValue * volumeValue) + "kg";
        }

        /// <summary>
        /// Each read of a command property returns a new command. The refresh hook is wired only in
        /// the template view; from a list view, changes made in that window reload nothing.
        /// </summary>
        public ICommand ModuleMgrCommand
        {
            get
            {
                return new DelegateManager((obj) =>
                {
                    ModuleMgrView newWindow = new ModuleMgrView();
                    ModuleMgrViewModel viewModel = new ModuleMgrViewModel();
                    if (ModelVisibility == Visibility.Visible)
                    {
                        viewModel.MainRefreshEvent += new MainRefreshEventHandler(LoadConfigCmb);
                    }
                    newWindow.DataContext = viewModel;
                    newWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    newWindow.ShowDialog();
                });
            }
        }

        public ICommand PropertyMgrCommand
        {
            get
            {
                // Opens the row editor for the current template. ShowDialog blocks until it
                // closes, and in the template view its MainRefreshEvent rebuilds the rows.
                return new DelegateManager((obj) =>
                {
                    PropertyMgrView newWindow = new PropertyMgrView();
                    PropertyMgrViewModel viewModel = new PropertyMgrViewModel(SelectedValue);
                    if (ModelVisibility == Visibility.Visible)
                    {
                        viewModel.MainRefreshEvent += new MainRefreshEventHandler(LoadAllControls);
                    }
                    newWindow.DataContext = viewModel;
                    newWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    newWindow.ShowDialog();
                });
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return new DelegateManager(async (obj) =>
                {
                    //如果当前加载列表为实体模型获取列表,则弹出提示信息
                    if (ModelVisibility == Visibility.Visible)
                    {
                        // In the template view a reload would discard the user's edits, so a
                        // yes/no dialog is awaited first. List views reload without asking.
                        MessageDialogResult result = await _coordinator.MsgYesNoBoxAsync(this, "是否刷新,并放弃当前界面所做的修改?");
                        if (result == MessageDialogResult.Affirmative)
                        {
                            LoadPropertyList();
                        }
                    }
                    else
                    {
                        LoadPropertyList();
                    }
                });
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new DelegateManager((obj) =>
                {
                    if (!CheckLink())
                        return;
                    //依次写入自定义属性
                    try
                    {
                        // Properties go to the document that is active now, even if it differs
                        // from the one the rows were loaded from.
                        _doc2 = (ModelDoc2)_swApp.ActiveDoc;
                    }
                    catch (Exception)
                    {
                        _doc2 = null;
                    }
                    if (_doc2 == null)
                    {
                        _coordinator.MsgBoxAsync(this, "请打开一个SolidWorks文件,再尝试");
                        return;
                    }
                    if (AllControlsSource.Count == 0)
                    {
                        _coordinator.MsgBoxAsync(this, "属性列表为空");
                        return;
                    }
                    // After a successful write the current view reloads so rows show the stored
                    // values. With IsAutoClose Visible the whole application then exits.
                    if (WriteProperty())
                    {
                        LoadPropertyList();
                        if (IsAutoClose.Equals("Visible"))
                        {
                            Application.Current.Shutdown();
                        }
                    }

                });
            }
        }

        public ICommand DropDownOpenedCommand
        {
            get
            {
                return new DelegateManager((obj) =>
                {
                    if (!CheckLink())
                        return;
                    // Opens the material tree modally. Picking a node raises GetNameEvent, which
                    // GetSelectedNode handles by filling the material, density and mass rows.
                    MaterialTreeView newWindow = new MaterialTreeView();
                    MaterialTreeViewModel viewModel = new MaterialTreeViewModel(_swApp);
                    viewModel.GetNameEvent += new MainRefreshEventHandler(GetSelectedNode);
                    newWindow.DataContext = viewModel;
                    newWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    newWindow.ShowDialog();
                });
            }
        }

        public ICommand DeleteAllProperty
        {
            get
            {
                return new DelegateManager(async (obj) =>
                {
                    if (!CheckLink())
                        return;
                    try
                    {
                        _doc2 = (ModelDoc2)_swApp.ActiveDoc;
                    }
                    catch (Exception)
                    {
                        _doc2 = null;
                    }
                    if (_doc2 == null)
                    {
                        await _coordinator.MsgBoxAsync(this, "请确认打开了SolidWorks文件");
                        return;
                    }
                    // Clears properties in the active document only after the user confirms.
                    MessageDialogResult result = await _coordinator.MsgYesNoBoxAsync(this, "确认清空文件的所有自定义属性,以及配置特定信息?");
                    if (result == MessageDialogResult.Affirmative)
                    {
                        try
                        {
                            // File-level properties are deleted first. An error there stops before
                            // the configuration properties are touched and without saving.
                            CustomPropertyManager customPropMgr = _doc2.Extension.CustomPropertyManager[""];
                            if (customPropMgr.GetNames() != null)
                            {
                                foreach (string name in customPropMgr.GetNames())
                                {
                                    customPropMgr.Delete(name);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            await _coordinator.MsgErrorBoxAsync(this, "删除自定义属性时出现错误");
                            return;
                        }

                        try
                        {
                            // Drawings have only file-level properties cleared.
                            if (_doc2.GetType() != (int)swDocumentTypes_e.swDocDRAWING)
                            {
                                CustomPropertyManager cfgPropMgr = _doc2.ConfigurationManager.ActiveConfiguration.CustomPropertyManager;
                                if (cfgPropMgr.GetNames() != null)
                                {
                                    foreach (string name in cfgPropMgr.GetNames())
                                    {
                                        cfgPropMgr.Delete(name);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            await _coordinator.MsgErrorBoxAsync(this, "删除配置特定时出现错误");
                            return;
                        }
                        // The document is saved only after both loops succeed. The rows on screen
                        // aren't reloaded, so they still show the old values.
                        _doc2.Save();
                        await _coordinator.MsgBoxAsync(this, "清空属性成功");
                    }
                });
            }
        }

        public ICommand ReadModuleCommand
        {
            get
            {
                return new DelegateManager((obj) =>
                {
                    // ModelVisibility is set first so that LoadPropertyList takes the template
                    // path through LoadConfigCmb.
                    ModelVisibility = Visibility.Visible;
                    _isCustProp = false;
                    LoadPropertyList();
                });
            }
        }

        public ICommand ReadCustCommand
        {
            get
            {
                return new DelegateManager((obj) =>
                {
                    // The flag is set before loading, so a later refresh reloads this same list.
                    _isCustProp = true;
                    LoadCustProp();
                });
            }
        }

        public ICommand ReadCfgCommand
        {
            get
            {
                return new DelegateManager((obj) =>
                {
                    _isCustProp = false;
                    LoadCfgProp();
                });
            }
        }

        public ICommand SettingCommand
        {
            get
            {
                return new DelegateManager((obj) =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    string tag = obj as string;
                    if (tag.Equals("IsReadCust") || tag.Equals("IsReadCfg"))
                    {
                        // At most one read mode can be on, because toggling one turns the other
                        // off. With IsReadCfg on, clicking IsReadCust gives [true, false];
                        // clicking it again gives [false, false]. LoadAllControls then uses the
                        // configuration manager.
                        bool[] switches = new[] { IsReadCust.Equals("Visible"), IsReadCfg.Equals("Visible") };
                        if (tag.Equals("IsReadCust"))
                        {
                            switches[0] = !switches[0];
                            switches[1] = false;
                        }
                        else
                        {
                            switches[1] = !switches[1];
                            switches[0] = false;
                        }
                        Properties.Settings.Default["IsReadCust"] = IsReadCust = switches[0] ? "Visible" : "Collapsed";
                        Properties.Settings.Default["IsReadCfg"] = IsReadCfg = switches[1] ? "Visible" : "Collapsed";
                    }
                    else
                    {
                        // The other tags flip their stored text between "Visible" and "Collapsed"
                        // and update the bound property along with the setting.
                        string val = Properties.Settings.Default[tag].ToString();
                        val = val.Equals("Visible") ? "Collapsed" : "Visible";
                        switch (tag)
                        {
                            case "IsSetMaterial":
                                Properties.Settings.Default["IsSetMaterial"] = IsSetMaterial = val;
                                break;
                            case "IsAutoClose":
                                Properties.Settings.Default["IsAutoClose"] = IsAutoClose = val;
                                break;
                            case "IsIgnoreNull":
                                Properties.Settings.Default["IsIgnoreNull"] = IsIgnoreNull = val;
                                break;
                        }
                    }
                    // Persists the change, so the next start reads the new flags in the field
                    // initializers.
                    Properties.Settings.Default.Save();
                });
            }
        }

        public ICommand HelpCommand
        {
            get
            {
                return new DelegateManager((obj) =>
                {
                    // Opens help.pdf from the application folder with the program the system
                    // associates with it. The using block disposes only the Process object, not
                    // the viewer.
                    string path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "help.pdf";
                    try
                    {
                        if (File.Exists(path))
                        {
                            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(path))
                            {

                            }
                        }
                        else
                        {
                            _coordinator.MsgErrorBoxAsync(this, "帮助文档丢失");
                        }
                    }
                    catch (Exception ex)
                    {
                        _coordinator.MsgErrorBoxAsync(this, ex.Message);
                    }
                });
            }
        }

        public ICommand AboutCommand
        {
            get
            {
                return new DelegateManager((obj) =>
                {
                    _coordinator.ShowAboutUsAsync(this);
                });
            }
        }

        public ICommand ChangeTopState
        {
            get
            {
                return new DelegateManager((obj) =>
                {
                    // The command parameter must be the window. The image is chosen from the state
                    // before the flip, so a normal window gets top_most.png and becomes topmost.
                    Window window = obj as Window;
                    if (window.Topmost)
                    {
                        TopPic = "Resources/top_normal.png";
                    }
                    else
                    {
                        TopPic = "Resources/top_most.png";
                    }
                    window.Topmost = !window.Topmost;
                });
            }
        }

        /// <summary>
        /// 数据保存为科学计数法字符串
        /// </summary>
        /// <param name="showvalue">期望数值</param>
        /// <returns>科学计数法字符串</returns>
        private string ScientificNotation(string showvalue)
        {
            string returnResult = showvalue; //返回值

            String propStr = "e"; //格式化科学计数法后的"e"
            double tmpValue = Convert.ToDouble(returnResult); //数字类型的 result ,用于逻辑条件的判断

            // Any text containing the letter f is returned unchanged, before any formatting.
            if (returnResult.Contains("f"))
            {
                return returnResult;
            }
            //如果数据值大于10000 和 数据小于 0.0001（10的-4次方），则进行科学计数法
            if (tmpValue >= 10000 || (tmpValue < 0.0001 && tmpValue != 0))
            {
                // Large values keep the first four characters of the "e" format and a plain
                // exponent. 1234567 gives "1.234567e+006", then "1.23e6". Digits are cut, not
                // rounded, so 1239000 gives "1.23e6" too.
                if (tmpValue > 1)
                {
                    string strResult = ""; //保存中间结果

                    //格式化大于19 位数的数，格式化为：1.0023230230e+019
                    strResult = tmpValue.ToString(propStr);

                    //得到"e"后面的字符（指数）  : +019
                    string strNum = strResult.Substring(strResult.IndexOf('+') + 1, strResult.Length - strResult.IndexOf('+') - 1);

                    //转换为int 型 清空整数前面的‘0’：  19
                    int num = Convert.ToInt32(strNum);

                    //组合成格式： 1.0023e19
                    returnResult = string.Format("{0}e{1}", strResult.Substring(0, 4), num);

                    return returnResult;
                }

                //处理小于0.0001的数，如0.00004此种格式，则科学计数： 格式化： 4.099999999999995E-05;
                else
                {
                    // Small values are cut after the '-' of the exponent. 0.00004 gives
                    // "4.000000e-005", then "4.00e-5".
                    string strResult = "";
                    strResult = tmpValue.ToString(propStr);
                    string strNum = strResult.Substring(strResult.IndexOf('-') + 1, strResult.Length - strResult.IndexOf('-') - 1);
                    int num = Convert.ToInt32(strNum);
                    string negativeValue = "-" + num.ToString();
                    returnResult = string.Format("{0}e{1}", strResult.Substring(0, 4), negativeValue);
                    return returnResult;
                }
            }
            else
            {
                //0.### 为保留三位小数
                returnResult = tmpValue.ToString("0.###"); //保存有效结果
                // Values from 0.0001 up to 10000, and zero, keep at most three decimals without
                // trailing zeros. 123.45678 gives "123.457", 2.5 gives "2.5", and 0.00015 gives
                // "0".
                return returnResult;
            }
        }

        private string AttributeConfiguration(ModelDoc2 _doc2,ControlsCollection controls)
        {
            string configurationname = _doc2.ConfigurationManager.ActiveConfiguration.Name;
            if (controls.IsCustom && controls.IsCfg || (!(controls.IsCustom) && controls.IsCfg))
            {
                switch (controls.TypeID)
                {
                    case (int)TypeID_Value.质量:
                        controls.ShowValue = "\"SW-Mass@@" + configurationname + "@" + _doc2.GetTitle() + "\"";
                        break;
                    case (int)TypeID_Value.密度:
                        controls.ShowValue = "\"SW-Density@@" + configurationname + "@" + _doc2.GetTitle() + "\"";
                        break;
                    case (int)TypeID_Value.体积:
                        controls.ShowValue = "\"SW-Volume@@" + configurationname + "@" + _doc2.GetTitle() + "\"";
                        break;
                    case (int)TypeID_Value.表面积:
                        controls.ShowValue = "\"SW-SurfaceArea@@" + configurationname + "@" + _doc2.GetTitle() + "\"";
                        break;
                }
            }
            else if (controls.IsCustom && !(controls.IsCfg))
            {
                switch (controls.TypeID)
                {
                    case (int)TypeID_Value.质量:
                        controls.ShowValue = "\"SW-Mass@@" + _doc2.GetTitle() + "\"";
                        break;
                    case (int)TypeID_Value.密度:
                        controls.ShowValue = "\"SW-Density@@" + _doc2.GetTitle() + "\"";
                        break;
                    case (int)TypeID_Value.体积:
                        controls.ShowValue = "\"SW-Volume@@" + _doc2.GetTitle() + "\"";
                        break;
                    case (int)TypeID_Value.表面积:
                        controls.ShowValue = "\"SW-SurfaceArea@@" + _doc2.GetTitle() + "\"";
                        break;
                }
            }
            else
            {
                switch (controls.TypeID)
                {
                    case (int)TypeID_Value.质量:
                        controls.ShowValue = "\"SW-Mass@@" + configurationname + "@" + _doc2.GetTitle() + "\"";
                        break;
                    case (int)TypeID_Value.密度:
                        controls.ShowValue = "\"SW-Density@@" + configurationname + "@" + _doc2.GetTitle() + "\"";
                        break;
                    case (int)TypeID_Value.体积:
                        controls.ShowValue = "\"SW-Volume@@" + configurationname + "@" + _doc2.GetTitle() + "\"";
                        break;
                    case (int)TypeID_Value.表面积:
                        controls.ShowValue = "\"SW-SurfaceArea@@" + configurationname + "@" + _doc2.GetTitle() + "\"";
                        break;
                }
            }
            return controls.ShowValue;
        }
    }
}
