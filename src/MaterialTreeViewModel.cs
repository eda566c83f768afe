/*
 * Builds a WPF tree of SolidWorks material libraries with a favourites list, and handles
 * selecting, adding and deleting libraries, classifications and materials. LoadTree reads the
 * material database folders from a SolidWorks user preference and drops folders that no longer
 * exist. It then puts the favourites root, read from usedmat.xml, first, followed by one root per
 * .sldmat file, and publishes the result through CmbMaterial. A selected material is copied into
 * the static _selNode and announced through GetNameEvent. Deletion edits the .sldmat file,
 * usedmat.xml, the preference string and the in-memory tree together, relying on CmbMaterial[0]
 * being the favourites root.
 */
using Microsoft.Win32;
using MD_SW_ConnectSW;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Smart3dStyles.Dialog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Xml.Linq;
using Microsoft.VisualBasic.FileIO;

namespace PropertyCardV2
{
    class MaterialTreeViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by the constructor that takes it; every read and write of the material database
        /// preference goes through it.
        /// </summary>
        public SldWorks _swApp;
        Smart3dDialogCoordinator _coordinator = Smart3dDialogCoordinator.Instance;
        /// <summary>
        /// Static, so every instance shares one selection; ClearSelection and the selection command
        /// change its fields in place rather than replacing it, so anything holding this reference
        /// sees each change.
        /// </summary>
        public static TreeSource _selNode = new TreeSource();
        #region -- 控制字段、属性--
        /// <summary>
        /// Per-user favourites file in the Documents folder, loaded and saved by ReadXmlForTree and
        /// DeleteItemCommand.
        /// </summary>
        string _usedmat_path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\迈迪材质\" + "usedmat.xml";
        ObservableCollection<TreeSource> _cmbMaterial = new ObservableCollection<TreeSource>();
        public ObservableCollection<TreeSource> CmbMaterial
        {
            get
            {
                return _cmbMaterial;
            }
            set
            {
                _cmbMaterial = value;
                // LoadTree replaces the whole collection through this setter, so the notification
                // is what makes a binding pick up a reload.
                RaisePropertyChanged("CmbMaterial");
            }
        }
        #endregion
        #region -- 构造函数 --
        public MaterialTreeViewModel()
        {
        }
        /// <summary>
        /// Builds the tree immediately, so constructing reads the preference, usedmat.xml and every
        /// library file.
        /// </summary>
        public MaterialTreeViewModel(SldWorks swApp)
        {
            _swApp = swApp;
            LoadTree();
        }
        #endregion
        #region --控制方法--
        /// <summary>
        /// Returns the full path of each .sldmat file directly inside the preference's folders,
        /// comparing the extension case-insensitively. As a side effect it writes the preference
        /// back without the folders it could not find.
        /// </summary>
        List<string> GetMaterialList()//获取材料库列表
        {
            var s = _swApp.GetUserPreferenceStringValue((int)swUserPreferenceStringValue_e.swMaterialPropertyDatabase);
            // Trimming first keeps a trailing separator from giving an empty entry: "C:\A;D:\B;"
            // splits to two folders. An empty preference still yields one empty entry, which
            // Directory.Exists rejects, so it goes to nonexists.
            var rt_dirs = s.Trim(';').Split(';').ToList();
            List<string> nonexists = new List<string>();
            List<string> rt_sldmats = new List<string>();
            foreach (string dir in rt_dirs)
            {
                if (Directory.Exists(dir))
                    rt_sldmats.AddRange(Directory.GetFiles(dir).Where(f => Path.GetExtension(f).ToLower().Equals(".sldmat")));
                else
                    nonexists.Add(dir);
            }
            if (nonexists.Count > 0)
            {
                //删除用户配置中不存在的文件夹
                // Each entry is matched with the separators on both sides, so an empty entry only
                // collapses a doubled ";;" and a folder never cuts into a longer entry.
                string newdirs = ";" + s + ";";
                foreach (string p in nonexists)
                {
                    // Example: s = "C:\A;D:\Gone;E:\B" gives ";C:\A;D:\Gone;E:\B;", then
                    // ";C:\A;E:\B;" after the replace, then "C:\A;E:\B" after the trim.
                    newdirs = newdirs.Replace(";" + p + ";", ";");
                }
                newdirs = newdirs.Trim(';');
                // Written back only when at least one folder was dropped.
                _swApp.SetUserPreferenceStringValue((int)swUserPreferenceStringValue_e.swMaterialPropertyDatabase, newdirs);
            }
            return rt_sldmats;
        }

        /// <summary>
        /// The favourites root is added before any library, so it sits at index 0, which
        /// DeleteItemCommand depends on. Each call builds a fresh collection, so nodes from an
        /// earlier load are no longer part of the tree.
        /// </summary>
        void LoadTree()//载入材料库树
        {
            List<string> xmllst = GetMaterialList();
            ObservableCollection<TreeSource> tree = new ObservableCollection<TreeSource>();
            TreeSource root = new TreeSource
            {
                Name = "常用材料",
                Density = null,
                Path = null,
                Root = true,
                Leaf = false,
                Picture =  "../Resources/folder.png",
                Classification = null,
                Children = new ObservableCollection<TreeSource>()
            };
            ReadXmlForTree(ref root);
            tree.Add(root);
            CmbMaterial = ReadXmlForTree(xmllst, tree);
        }
        /// <summary>
        /// Adds one leaf to the favourites root for each &lt;node&gt; in usedmat.xml whose path
        /// attribute names an existing file; each node is read for name, density, path and
        /// classification attributes. Nodes whose file is gone are removed from usedmat.xml, and
        /// the file is saved only when there is at least one.
        /// </summary>
        void ReadXmlForTree(ref TreeSource source)
        {
            XDocument doc = XDocument.Load(_usedmat_path);
            var selnodes = from x in doc.Descendants("node")
                           select new
                           {
                               Name = x.Attribute("name").Value,
                               Density = x.Attribute("density").Value,
                               Path = x.Attribute("path").Value,
                               Classification = x.Attribute("classification").Value
                           };
            List<string> invalid_nodes = new List<string>();
            foreach (var node in selnodes)
            {
                if (File.Exists(node.Path))
                {
                    source.Children.Add(new TreeSource
                    {
                        Name = node.Name,
                        Density = node.Density,
                        Path = node.Path,
                        Root = false,
                        Leaf = true,
                        Picture = "../Resources/leaf.png",
                        Classification = node.Classification,
                        Children = null
                    });
                }
                else
                {
                    invalid_nodes.Add(node.Path);
                }
            }
            if (invalid_nodes.Count > 0)
            {
                // Removes every <node> with a missing path, including duplicates of the same path.
                var delete_nodes = from x in doc.Descendants("node")
                                   where invalid_nodes.Contains(x.Attribute("path").Value)
                                   select x;
                delete_nodes.Remove();
                doc.Save(_usedmat_path);
            }

        }
        /// <summary>
        /// Appends one root per library file, named after the file without its extension, with
        /// classification nodes below it and material leaves below those. Nodes at every level
        /// carry the library file in Path, which DeleteItemCommand uses to choose the file to edit.
        /// Density comes from each material's physicalproperties/DENS value attribute.
        /// </summary>
        ObservableCollection<TreeSource> ReadXmlForTree(List<string> files, ObservableCollection<TreeSource> tree)
        {
            foreach (string f in files)
            {
                TreeSource root = new TreeSource();
                root.Name = Path.GetFileNameWithoutExtension(f);
                root.Density = null;
                root.Path = f;
                root.Root = true;//根结点根节点名:材料库名
                root.Leaf = false;
                root.Picture = "../Resources/folder.png";
                root.Classification = null;
                root.Children = new ObservableCollection<TreeSource>();

                XDocument doc = XDocument.Load(f);
                var lvl1Elements = from x in doc.Descendants("classification")
                                   select new
                                   {
                                       Name = x.Attribute("name").Value,
                                       Children = x.Descendants("material")
                                   };
                foreach (var item in lvl1Elements)
                {
                    TreeSource node = new TreeSource();
                    node.Children = new ObservableCollection<TreeSource>();
                    node.Name = item.Name;
                    node.Density = null;
                    // The classification node keeps the library path so deleting it knows which
                    // file to change.
                    node.Path = f;
                    node.Root = false;
                    node.Leaf = false;
                    node.Picture = "../Resources/folder.png";
                    node.Classification = null;
                    foreach (var element in item.Children)
                    {
                        node.Children.Add(new TreeSource
                        {
                            Name = element.Attribute("name").Value,
                            Density = element.Element("physicalproperties").Element("DENS").Attribute("value").Value,
                            Path = f,
                            Root = false,
                            Leaf = true,
                            Picture = "../Resources/leaf.png",
                            Classification = item.Name,
                            Children = null
                        });
                    }
                    root.Children.Add(node);
                }
                tree.Add(root);
            }
            return tree;
        }
        //删除xml记录
        void DeleteNode(XDocument xdoc, string nodeName, string attrName, string attrValue)
        {
            var delete_nodes = from x in xdoc.Descendants(nodeName)
                               where x.Attribute(attrName).Value.Equals(attrValue)
                               select x;
            delete_nodes.Remove();
        }
        #endregion
        #region -- 控件事件 --
        /// <summary>
        /// Blanks the shared selection and raises GetNameEvent so listeners refresh; Classification
        /// becomes null while the others become empty strings.
        /// </summary>
        void ClearSelection()
        {
            _selNode.Name = string.Empty;
            _selNode.Density = string.Empty;
            _selNode.Path = string.Empty;
            _selNode.Classification=null;
            GetNameMethod();
        }
        /// <summary>
        /// 材料库树节点变更事件
        /// </summary>
        public ICommand SelectedItemChangedCommand
        {
            get
            {
                // Only a leaf updates the selection; clicking a root or classification keeps the
                // previous material selected.
                return new DelegateManager(obj =>
                {
                    if (obj == null)
                        return;
                    TreeSource tree = obj as TreeSource;
                    if (tree.Leaf)
                    {
                        //点击并选定材料
                        _selNode.Name = tree.Name;
                        _selNode.Density = tree.Density;
                        _selNode.Path = tree.Path;
                        _selNode.Classification = tree.Classification;
                        GetNameMethod();
                    }
                });
            }
        }
        #endregion

        #region -- 事件 --
        public void GetNameMethod()
        {
            // With no subscribers, raising does nothing.
            if (GetNameEvent != null)
            {
                GetNameEvent();
            }
        }
        public event MainRefreshEventHandler GetNameEvent;
        #endregion
        #region -- 命令 --
        /// <summary>
        /// 添加材料库
        /// </summary>
        public ICommand AddMaterialCommand
        {
            // Only the folder of the first chosen file is registered, and the file itself is not
            // copied, so every .sldmat in that folder appears after the reload. Example: s =
            // "C:\Mats" and a pick of "D:\Lib\x.sldmat" gives "C:\Mats;D:\Lib". The tree reloads
            // only when the folder is new.
            get
            {
                return new DelegateManager(obj =>
                {
                    OpenFileDialog ds = new OpenFileDialog();
                    ds.Multiselect = true;
                    ds.Title = "请选择一个或多个要转换的文件!";
                    ds.Filter = "材质库|*.sldmat";
                    ds.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    if (ds.ShowDialog() == true)
                    {
                        string[] selfiles = ds.FileNames;
                        var s = _swApp.GetUserPreferenceStringValue((int)swUserPreferenceStringValue_e.swMaterialPropertyDatabase);
                        // Appending ";" to both sides means a folder already last in the list is
                        // still found.
                        if (!(s + ";").Contains(Path.GetDirectoryName(selfiles[0]) + ";"))
                        {
                            string mats = s + ";" + Path.GetDirectoryName(selfiles[0]);
                            _swApp.SetUserPreferenceStringValue((int)swUserPreferenceStringValue_e.swMaterialPropertyDatabase, mats);
                            LoadTree();
                        }
                    }
                });
            }
        }
        /// <summary>
        ///删除材料命令
        /// </summary>
        public ICommand DeleteItemCommand
        {
            get
            {
                // Handles five cases in order: the favourites root is refused, a favourite is
                // dropped from usedmat.xml only, a library root deletes its file, and a material
                // or a classification is removed from its library file.
                return new DelegateManager(async obj =>
                {
                    if (obj == null)
                    {
                        await _coordinator.MsgBoxAsync(this, "请先选择一项");
                        return;
                    }
                    TreeSource tree = obj as TreeSource;
                    if (tree == null)
                    {
                        await _coordinator.MsgBoxAsync(this, "请选择材料库或材料");
                        return;
                    }
                    // A node counts as a favourite when it equals CmbMaterial[0] or one of that
                    // root's direct children.
                    if (CmbMaterial[0].Equals(tree)||CmbMaterial[0].Children.Where(x=>x.Equals(tree)).Count()>0)
                    {
                        if (tree.Root)
                        {
                            await _coordinator.MsgWarnBoxAsync(this, "常用材料节点不可删除");
                            return;
                        }
                        else
                        {
                            XDocument xdoc_usedmat = XDocument.Load(_usedmat_path);
                            // Matches by name only, so every usedmat.xml node with this name is
                            // removed whatever its library; the .sldmat file is left untouched.
                            DeleteNode(xdoc_usedmat, "node", "name", tree.Name);
                            xdoc_usedmat.Save(_usedmat_path);
                            CmbMaterial[0].Children.Remove(tree);
                            ClearSelection();
                            return;
                        }
                    }
                    string filepath = tree.Path;
                    if (tree.Root)//根节点，删除文件，相关xml记录
                    {
                        var s = _swApp.GetUserPreferenceStringValue((int)swUserPreferenceStringValue_e.swMaterialPropertyDatabase);
                        // The first folder in the preference is treated as the system library
                        // folder. Example: with s = "C:\Sys;D:\Lib", a root whose file is in
                        // "C:\Sys" is refused.
                        if (Path.GetDirectoryName(tree.Path).Equals(s.Split(';')[0]))
                        {
                            await _coordinator.MsgWarnBoxAsync(this, "无法删除系统材质文件");
                            return;
                        }
                        var result = await _coordinator.MsgYesNoBoxAsync(this, "是否删除材料库,库中相关的常用材质也将一起删除?");
                        // Only Affirmative goes ahead; No or closing the dialog stops the delete.
                        if (result != MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative) return;
                        //仅剩一个注册路径删除
                        if (Directory.GetFiles(Path.GetDirectoryName(tree.Path)).Where(f => Path.GetExtension(f).ToLower().Equals(".sldmat")).Count()==1)
                        {
                            // Example: s = "C:\Sys;D:\Lib" and folder "D:\Lib" give
                            // "C:\Sys;D:\Lib;", then "C:\Sys;", then "C:\Sys".
                            string newpath = (s + ";").Replace(Path.GetDirectoryName(tree.Path) + ";", "").TrimEnd(';');
                            _swApp.SetUserPreferenceStringValue((int)swUserPreferenceStringValue_e.swMaterialPropertyDatabase, newpath);
                        }
                        // The file goes to the recycle bin; only errors show a system dialog.
                        FileSystem.DeleteFile(tree.Path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                        XDocument xdoc = XDocument.Load(_usedmat_path);
                        DeleteNode(xdoc, "node", "path", tree.Path);
                        xdoc.Save(_usedmat_path);
                        CmbMaterial.Remove(tree);
                        // The matches are counted first and then removed one per pass, because
                        // removing from the collection while enumerating it would throw.
                        int total_count = CmbMaterial[0].Children.Where(x => x.Path.Equals(tree.Path)).Count();
                        for (int i = 0; i < total_count; i++)
                            CmbMaterial[0].Children.Remove(CmbMaterial[0].Children.Where(x => x.Path.Equals(tree.Path)).First());
                        // The selection is cleared only when it pointed into the deleted file.
                        if (!string.IsNullOrEmpty(_selNode.Path))
                        {
                            if (_selNode.Path.Equals(tree.Path))
                                ClearSelection();
                        }
                    }
                    else//叶子节点
                    {
                        // Both documents are loaded up front and saved together at the end, for
                        // both the material and the classification case.
                        XDocument xdoc_material = XDocument.Load(tree.Path);
                        XDocument xdoc_usedmat = XDocument.Load(_usedmat_path);
                        if (tree.Leaf)
                        {
                            DeleteNode(xdoc_material, "material", "name", tree.Name);
                            xdoc_usedmat.Descendants("node").Where(x => x.Attribute("name").Value.Equals(tree.Name) && x.Attribute("path").Value.Equals(tree.Path)).Remove();
                            // Finds the library root by path, then the classification that holds
                            // the leaf, and removes the leaf from it.
                            CmbMaterial.Where(x => !string.IsNullOrEmpty(x.Path) && x.Path.Equals(tree.Path)).
                                SingleOrDefault().Children.Where(x => x.Children.Contains(tree))
                                .SingleOrDefault().Children.Remove(tree);
                            // Favourites are matched by name and library file, so a favourite with
                            // the same name from another library stays.
                            CmbMaterial[0].Children.Remove(CmbMaterial[0].Children.Where(x=>x.Name.Equals(tree.Name) && x.Path.Equals(tree.Path)).FirstOrDefault());
                            ClearSelection();
                        }
                        else
                        {
                            // A classification is removed from the library file, along with every
                            // favourite whose path and classification both match.
                            DeleteNode(xdoc_material, "classification", "name", tree.Name);
                            var delete_nodes = from x in xdoc_usedmat.Descendants("node")
                                               where x.Attribute("path").Value.Equals(tree.Path) && x.Attribute("classification").Value.Equals(tree.Name)
                                               select x;
                            delete_nodes.Remove();
                            CmbMaterial.Where(x => !string.IsNullOrEmpty(x.Path) && x.Path.Equals(tree.Path)).
                                SingleOrDefault().Children.Remove(tree);
                            int total_count = CmbMaterial[0].Children.Where(x => x.Path.Equals(tree.Path) && x.Classification.Equals(tree.Name)).Count();
                            for (int i = 0; i < total_count; i++)
                                CmbMaterial[0].Children.Remove(CmbMaterial[0].Children.Where(x => x.Path.Equals(tree.Path)&&x.Classification.Equals(tree.Name)).First());
                            if (!string.IsNullOrEmpty(_selNode.Name))
                            {
                                // The selection is cleared only when it is in this library and its
                                // name matches one of the removed classification's materials.
                                if (_selNode.Path.Equals(tree.Path)&&tree.Children.Where(x=>x.Name.Equals(_selNode.Name)).Count()>0)
                                    ClearSelection();
                            }
                        }
                        // Library file first, then usedmat.xml; the tree has already been updated
                        // by this point.
                        xdoc_material.Save(tree.Path);
                        xdoc_usedmat.Save(_usedmat_path);
                    }
                });
            }
        }
        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                // A full reload repeats the pruning of missing folders and missing favourite
                // files, and replaces every node.
                return new DelegateManager(obj =>
                {
                    LoadTree();
                });
            }
        }
        #endregion
    }
}
