/*
 * Tests ModuleMgrViewModel, which lists the PROPCFG templates in OrderID order and moves or
 * renames them directly in the SQLite database. Each test starts from a fresh copy of the shipped
 * database, whose four templates have CID 1 to 4 with OrderID equal to CID.
 */
using System.Linq;
using Xunit;

namespace PropertyCardV2.Tests
{
    public class ModuleMgrViewModelTests
    {
        public ModuleMgrViewModelTests()
        {
            TestData.ResetDatabase();
        }

        /// <summary>
        /// 从数据库读回各模板的顺序，按 CID 排列
        /// </summary>
        private static string[] OrderIds()
        {
            return SqLiteHelper.GetDataTable("select OrderID from PROPCFG order by CID").Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()).ToArray();
        }

        [Fact]
        public void List_LoadsInOrderIdOrder()
        {
            // Reverses the order: CID 1 gets OrderID 4 and CID 4 gets 1, so a list sorted by
            // OrderID yields CIDs 4, 3, 2, 1.
            SqLiteHelper.GetExecuteResult("update PROPCFG set OrderID=5-CID");

            ModuleMgrViewModel vm = new ModuleMgrViewModel();

            Assert.Equal(new[] { 4, 3, 2, 1 }, vm.PropcfgList.Select(c => c.CID));
        }

        [Fact]
        public void UpAndDown_SwapWithTheNeighbour()
        {
            ModuleMgrViewModel vm = new ModuleMgrViewModel();

            // Up on the third row (CID 3, OrderID 3) swaps OrderIDs with CID 2, giving CID 2 the
            // value 3 and CID 3 the value 2; the list is reordered to match.
            vm.UpCommand.Execute(vm.PropcfgList[2]);
            Assert.Equal(new[] { "1", "3", "2", "4" }, OrderIds());
            Assert.Equal(new[] { 1, 3, 2, 4 }, vm.PropcfgList.Select(c => c.CID));

            // Down on the first row (CID 1, OrderID 1) swaps with CID 3, now second with OrderID
            // 2, so CID 1 gets 2 and CID 3 gets 1.
            vm.DownCommand.Execute(vm.PropcfgList[0]);
            Assert.Equal(new[] { "2", "3", "1", "4" }, OrderIds());
            Assert.Equal(new[] { 3, 1, 2, 4 }, vm.PropcfgList.Select(c => c.CID));
        }

        [Fact]
        public void UpAtTheFirstAndDownAtTheLast_DoNothing()
        {
            ModuleMgrViewModel vm = new ModuleMgrViewModel();

            vm.UpCommand.Execute(vm.PropcfgList[0]);
            // Neither edge row has a neighbour in the direction asked, so every OrderID stays as
            // shipped.
            vm.DownCommand.Execute(vm.PropcfgList[3]);

            Assert.Equal(new[] { "1", "2", "3", "4" }, OrderIds());
        }

        [Fact]
        public void CellEditEnding_RenamesTheTemplate()
        {
            ModuleMgrViewModel vm = new ModuleMgrViewModel();
            Propcfg cfg = vm.PropcfgList[1];
            // The new name contains a single quote, and the test checks that it reaches the
            // database unchanged.
            cfg.CName = "零件'A";

            vm.CellEditEndingCommand.Execute(cfg);

            Assert.Equal("零件'A", SqLiteHelper.GetSingleResult("select CName from PROPCFG where CID=2"));
        }

        [Fact]
        public void Close_RaisesMainRefreshEvent()
        {
            ModuleMgrViewModel vm = new ModuleMgrViewModel();
            int raised = 0;
            vm.MainRefreshEvent += () => raised++;

            vm.CloseCommand.Execute(null);

            Assert.Equal(1, raised);
        }
    }
}
