/*
 * Runs MaterialTreeViewModel against a real copy of a material library and a favourites XML file,
 * with a stub SldWorks holding the list of library folders. The constructor snapshots any
 * favourites files already present, writes three favourites that point at the copied library, and
 * resets the static selection. Dispose puts the snapshots back and deletes everything created
 * here. Each test builds a view model, runs one command and compares the resulting tree with what
 * that command leaves in the library and favourites files.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Xunit;

namespace PropertyCardV2.Tests
{
    /// <summary>
    /// 材料库树：常用材料文件放在视图模型算出的位置（测试后恢复原状），材料库复制到临时文件夹并登记到 SolidWorks 选项中。
    /// Mono 的 XDocument.Load 把路径中的反斜杠当作分隔符，写文件时却把它当作文件名的一部分，所以视图模型读的是
    /// _favouritesRead、写的是 _favouritesWritten；在 Windows 上二者是同一个文件。
    /// </summary>
    public class MaterialTreeViewModelTests : IDisposable
    {
        /// <summary>
        /// Option number under which the stub keeps the material folder list; the view model reads
        /// the folders from it and, as the loading test shows, writes back a trimmed list.
        /// </summary>
        private static readonly int MaterialDatabase = (int)swUserPreferenceStringValue_e.swMaterialPropertyDatabase;
        private readonly string _favouritesRead = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "迈迪材质", "usedmat.xml");
        private readonly string _favouritesWritten = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\迈迪材质\" + "usedmat.xml";
        private readonly bool _folderBefore;
        /// <summary>
        /// Bytes of the user's own favourites files taken before the test; null means the file did
        /// not exist, so Restore deletes it afterwards.
        /// </summary>
        private readonly byte[] _readBefore;
        private readonly byte[] _writtenBefore;
        /// <summary>
        /// A fresh GUID-named folder for each test instance, so every test gets its own library
        /// copy and Dispose can delete it whole.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string _library;
        /// <summary>
        /// Each test uses its own stub application and passes it to the view model constructor, so
        /// preferences set here never reach other tests.
        /// </summary>
        private readonly SldWorks _swApp = new SldWorks();

        public MaterialTreeViewModelTests()
        {
            // Recorded before the CreateDirectory call below, so Dispose knows whether the folder
            // belonged to the user or was made here.
            _folderBefore = Directory.Exists(Path.GetDirectoryName(_favouritesRead));
            _readBefore = File.Exists(_favouritesRead) ? File.ReadAllBytes(_favouritesRead) : null;
            _writtenBefore = File.Exists(_favouritesWritten) ? File.ReadAllBytes(_favouritesWritten) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(_favouritesRead));
            Directory.CreateDirectory(_folder);
            _library = Path.Combine(_folder, "迈迪材质V6.sldmat");
            // The shipped library next to the test assembly is copied, so deletions made by the
            // tests never touch it.
            File.Copy(Path.Combine(TestData.OutputFolder, "迈迪材质", "迈迪材质V6.sldmat"), _library);
            _swApp.SetUserPreferenceStringValue(MaterialDatabase, _folder);
            // Default favourites: one material from each of the three classifications in the
            // copied library.
            WriteFavourites(Favourite("钢", "常用材质", _library), Favourite("3.6级", "性能等级", _library), Favourite("RQTSi4", "耐热铸铁", _library));
            // _selNode is static, so it is reset here; otherwise a selection made in one test
            // would carry into the next.
            MaterialTreeViewModel._selNode = new TreeSource();
        }

        public void Dispose()
        {
            Restore(_favouritesWritten, _writtenBefore);
            Restore(_favouritesRead, _readBefore);
            // Only a folder that the constructor created is removed, together with its contents.
            if (!_folderBefore) Directory.Delete(Path.GetDirectoryName(_favouritesRead), true);
            Directory.Delete(_folder, true);
        }

        private static void Restore(string path, byte[] before)
        {
            if (before == null) File.Delete(path); else File.WriteAllBytes(path, before);
        }

        private static XElement Favourite(string name, string classification, string path)
        {
            // Builds one favourites entry with a fixed density of 7900. As the deletion tests
            // show, a favourite with the same name but another library path counts as a different
            // entry.
            return new XElement("node", new XAttribute("classification", classification), new XAttribute("path", path), new XAttribute("density", "7900"), new XAttribute("name", name));
        }

        private void WriteFavourites(params XElement[] nodes)
        {
            new XDocument(new XElement("root", nodes)).Save(_favouritesRead);
        }

        private string[] FavouriteNames()
        {
            // Parses the text instead of calling XDocument.Load, so the backslash path is used as
            // given and the file the view model wrote is the one read.
            return XDocument.Parse(File.ReadAllText(_favouritesWritten)).Descendants("node").Select(x => x.Attribute("name").Value).ToArray();
        }

        private string[] LibraryNames(string element)
        {
            return XDocument.Load(_library).Descendants(element).Select(x => x.Attribute("name").Value).ToArray();
        }

        [Fact]
        public void Loading_ShowsFavouritesFirstAndEachLibraryWithItsClassificationsAndMaterials()
        {
            // The second favourite points at a library file that does not exist; the view model
            // drops it from the tree and from the favourites file, as the assertions below show.
            WriteFavourites(Favourite("钢", "常用材质", _library), Favourite("旧材料", "常用材质", Path.Combine(_folder, "gone.sldmat")));
            string missing = Path.Combine(_folder, "missing");
            string empty = Directory.CreateDirectory(Path.Combine(_folder, "empty")).FullName;
            // The folder list holds a missing folder, the real one, an empty entry from ";;" and
            // an existing folder with no library. Only the existing folders survive in the stored
            // option, and only the real folder gives a root node.
            _swApp.SetUserPreferenceStringValue(MaterialDatabase, missing + ";" + _folder + ";;" + empty);

            MaterialTreeViewModel vm = new MaterialTreeViewModel(_swApp);

            // The favourites root, named 常用材料, comes first, then one root per library file named
            // after the file without its extension.
            Assert.Equal(new[] { "常用材料", "迈迪材质V6" }, vm.CmbMaterial.Select(n => n.Name));
            Assert.True(vm.CmbMaterial.All(n => n.Root));
            Assert.Equal(new[] { "钢" }, vm.CmbMaterial[0].Children.Select(n => n.Name));
            Assert.Equal(new[] { "钢" }, FavouriteNames());
            TreeSource library = vm.CmbMaterial[1];
            Assert.Equal(new[] { "常用材质", "性能等级", "耐热铸铁" }, library.Children.Select(n => n.Name));
            Assert.True(library.Children.All(n => !n.Leaf && n.Path == _library));
            // Second material of the third classification; its density is taken from the library
            // text, not from the favourite's 7900.
            TreeSource leaf = library.Children[2].Children[1];
            Assert.Equal(new object[] { "RQTSi4Mo", "7550.000000", _library, "耐热铸铁", true }, new object[] { leaf.Name, leaf.Density, leaf.Path, leaf.Classification, leaf.Leaf });
            // Nine materials spread over the three classifications of the shipped library.
            Assert.Equal(9, library.Children.SelectMany(n => n.Children).Count());
            Assert.Equal(_folder + ";" + empty, _swApp.GetUserPreferenceStringValue(MaterialDatabase));
        }

        [Fact]
        public void Choosing_ALeafSetsTheSelectionAndAFolderChangesNothing()
        {
            MaterialTreeViewModel vm = new MaterialTreeViewModel(_swApp);
            int raised = 0;
            vm.GetNameEvent += () => raised++;

            // The first call passes a leaf under 性能等级, which becomes the selection and raises
            // GetNameEvent once. The second passes a classification node, which changes neither
            // the selection nor the count.
            vm.SelectedItemChangedCommand.Execute(vm.CmbMaterial[1].Children[1].Children[0]);
            vm.SelectedItemChangedCommand.Execute(vm.CmbMaterial[1].Children[0]);

            TreeSource sel = MaterialTreeViewModel._selNode;
            Assert.Equal(new object[] { "3.6级", "7900", _library, "性能等级" }, new object[] { sel.Name, sel.Density, sel.Path, sel.Classification });
            Assert.Equal(1, raised);
        }

        [Fact]
        public void Deleting_AFavouriteLeavesTheLibraryFile()
        {
            byte[] library = File.ReadAllBytes(_library);
            MaterialTreeViewModel vm = new MaterialTreeViewModel(_swApp);

            // Index 1 under the favourites root is 3.6级, the second seeded favourite.
            vm.DeleteItemCommand.Execute(vm.CmbMaterial[0].Children[1]);

            Assert.Equal(new[] { "钢", "RQTSi4" }, FavouriteNames());
            Assert.Equal(new[] { "钢", "RQTSi4" }, vm.CmbMaterial[0].Children.Select(n => n.Name));
            // Removing a favourite rewrites only the favourites file; the library bytes stay
            // identical.
            Assert.Equal(library, File.ReadAllBytes(_library));
        }

        [Fact]
        public void Deleting_AMaterialRemovesItFromTheLibraryTheTreeAndTheFavourites()
        {
            MaterialTreeViewModel vm = new MaterialTreeViewModel(_swApp);

            // The first material of 常用材质 is 钢. Deleting it from the library also drops the
            // favourite 钢 that has the same library path.
            vm.DeleteItemCommand.Execute(vm.CmbMaterial[1].Children[0].Children[0]);

            Assert.DoesNotContain("钢", LibraryNames("material"));
            // Eight of the original nine materials remain.
            Assert.Equal(8, LibraryNames("material").Length);
            Assert.Equal(new[] { "不锈钢", "碳钢" }, vm.CmbMaterial[1].Children[0].Children.Select(n => n.Name));
            Assert.Equal(new[] { "3.6级", "RQTSi4" }, FavouriteNames());
            Assert.Equal(new[] { "3.6级", "RQTSi4" }, vm.CmbMaterial[0].Children.Select(n => n.Name));
        }

        [Fact]
        public void Deleting_AMaterialKeepsTheSameNamedFavouriteOfAnotherLibrary()
        {
            string other = Path.Combine(Directory.CreateDirectory(Path.Combine(_folder, "other")).FullName, "其他.sldmat");
            File.Copy(_library, other);
            // The favourite 钢 now points at the copy in "other", so it refers to a different
            // library than the node being deleted and must survive.
            WriteFavourites(Favourite("钢", "常用材质", other), Favourite("3.6级", "性能等级", _library));
            MaterialTreeViewModel vm = new MaterialTreeViewModel(_swApp);

            vm.DeleteItemCommand.Execute(vm.CmbMaterial[1].Children[0].Children[0]);

            Assert.Equal(new[] { "钢", "3.6级" }, FavouriteNames());
            Assert.Equal(new[] { "钢", "3.6级" }, vm.CmbMaterial[0].Children.Select(n => n.Name));
        }

        [Fact]
        public void Deleting_AClassificationRemovesItFromTheLibraryWithItsFavourites()
        {
            MaterialTreeViewModel vm = new MaterialTreeViewModel(_swApp);

            // Children[1] is 性能等级. Its materials leave the library, and so does the favourite 3.6级
            // that belonged to it.
            vm.DeleteItemCommand.Execute(vm.CmbMaterial[1].Children[1]);

            Assert.Equal(new[] { "常用材质", "耐热铸铁" }, LibraryNames("classification"));
            Assert.Equal(new[] { "常用材质", "耐热铸铁" }, vm.CmbMaterial[1].Children.Select(n => n.Name));
            Assert.Equal(new[] { "钢", "RQTSi4" }, FavouriteNames());
            Assert.Equal(new[] { "钢", "RQTSi4" }, vm.CmbMaterial[0].Children.Select(n => n.Name));
        }

        [Fact]
        public void RefreshCommand_RebuildsTheTreeFromTheFiles()
        {
            MaterialTreeViewModel vm = new MaterialTreeViewModel(_swApp);
            // Both files change after the view model is built, so its tree shows the old state
            // until RefreshCommand rereads them.
            WriteFavourites(Favourite("碳钢", "常用材质", _library));
            XDocument doc = XDocument.Load(_library);
            // Removes 常用材质, the first classification.
            doc.Descendants("classification").First().Remove();
            doc.Save(_library);

            vm.RefreshCommand.Execute(null);

            Assert.Equal(new[] { "碳钢" }, vm.CmbMaterial[0].Children.Select(n => n.Name));
            Assert.Equal(new[] { "性能等级", "耐热铸铁" }, vm.CmbMaterial[1].Children.Select(n => n.Name));
        }
    }
}
