/*
 * Tests PropertyMgrViewModel, which edits the PROPINFO rows of one template at a time. Template 1
 * holds eleven properties. For some of them the view model shows fixed placeholder text instead of
 * the stored default and value list, and it keeps the stored values when such a row is saved. Each
 * test starts from a fresh database copy.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace PropertyCardV2.Tests
{
    public class PropertyMgrViewModelTests
    {
        public PropertyMgrViewModelTests()
        {
            TestData.ResetDatabase();
        }

        /// <summary>
        /// 从数据库读回一条属性
        /// </summary>
        private static DataRow Row(int pid)
        {
            // The assertions read columns by position 0 to 4, so the order of the selected columns
            // matters.
            return SqLiteHelper.GetDataTable("select PName,IsCustom,IsCfg,DefaultValue,ValueEnum,OrderID from PROPINFO where PID=" + pid).Rows[0];
        }

        [Fact]
        public void OpenedWithTemplate0_ChecksTemplate1AndListsItsPropertiesWithPlaceholders()
        {
            // OrderID n becomes 12 - n, so template 1's rows load in reverse, from 日期 back to 名称.
            SqLiteHelper.GetExecuteResult("update PROPINFO set OrderID=12-OrderID where CID=1");
            SqLiteHelper.GetExecuteResult("update PROPINFO set IsCfg=1,DefaultValue='甲',ValueEnum='a,b' where CID=1 and PName='名称'");

            // Template 0 is treated as template 1: it becomes the checked template and its rows
            // are the ones loaded.
            PropertyMgrViewModel vm = new PropertyMgrViewModel(0);

            Assert.Equal(new[] { 1 }, vm.CfgInfoList.Where(c => c.IsChecked).Select(c => c.CID));
            Assert.Equal(new[] { "日期", "设计", "包络尺寸", "表面积", "体积", "密度", "质量", "材料", "零件号", "图号", "名称" }, vm.PropertyInfo.Select(p => p.PName));
            // Rows such as 质量 or 日期 show placeholders starting with @ or $ instead of stored text,
            // while 名称 shows its stored default 甲.
            Assert.Equal(new[] { "$当天日期", "", "不可编辑", "@表面积", "@体积", "@密度", "@质量", "$材料", "", "", "甲" }, vm.PropertyInfo.Select(p => p.DefaultValue));
            Assert.Equal(new[] { "$不支持预定义值", "", "$不支持预定义值", "$不支持预定义值", "$不支持预定义值", "$不支持预定义值", "$不支持预定义值", "", "", "", "a,b" }, vm.PropertyInfo.Select(p => p.ValueEnum));
            Assert.All(vm.PropertyInfo, p => Assert.True(p.IsCustom));
            Assert.Equal(new[] { "名称" }, vm.PropertyInfo.Where(p => p.IsCfg).Select(p => p.PName));
        }

        [Fact]
        public void LoadCfgCommand_SwitchesToAnotherTemplatesRows()
        {
            PropertyMgrViewModel vm = new PropertyMgrViewModel(1);

            // Choosing template 4 replaces the list with that template's four rows.
            vm.LoadCfgCommand.Execute(vm.CfgInfoList.Single(c => c.CID == 4));

            Assert.Equal(new[] { "名称", "图号", "设计", "日期" }, vm.PropertyInfo.Select(p => p.PName));
            Assert.All(vm.PropertyInfo, p => Assert.Equal(4, p.CID));
        }

        [Fact]
        public void CellEditEnding_OnATextRow_StoresNameFlagsDefaultAndValues()
        {
            PropertyMgrViewModel vm = new PropertyMgrViewModel(1);
            Propinfo info = vm.PropertyInfo.Single(p => p.PName == "名称");
            info.PName = "名称'甲";
            info.IsCustom = false;
            info.IsCfg = true;
            info.DefaultValue = "默认'值";
            // The full-width comma and the trailing comma are stored as the plain "a,b".
            info.ValueEnum = "a，b,";

            vm.CellEditEndingCommand.Execute(info);

            DataRow row = Row(info.PID);
            // Quotes in the name and the default survive, and IsCustom and IsCfg come back as
            // booleans.
            Assert.Equal(new object[] { "名称'甲", false, true, "默认'值", "a,b" }, new[] { row[0], row[1], row[2], row[3], row[4] });
        }

        [Fact]
        public void CellEditEnding_OnAPlaceholderRow_LeavesDefaultAndValues()
        {
            // The stored default and values of 质量 are set to x and y first; saving a placeholder
            // row must leave them in place.
            SqLiteHelper.GetExecuteResult("update PROPINFO set DefaultValue='x',ValueEnum='y' where CID=1 and PName='质量'");
            PropertyMgrViewModel vm = new PropertyMgrViewModel(1);
            Propinfo info = vm.PropertyInfo.Single(p => p.PName == "质量");
            info.PName = "重量";
            info.IsCfg = true;

            vm.CellEditEndingCommand.Execute(info);

            DataRow row = Row(info.PID);
            // The name and IsCfg are saved, IsCustom stays true, and x and y are untouched.
            Assert.Equal(new object[] { "重量", true, true, "x", "y" }, new[] { row[0], row[1], row[2], row[3], row[4] });
        }

        [Fact]
        public void UpAndDown_MoveAPropertyWithinItsTemplateOnly()
        {
            PropertyMgrViewModel vm = new PropertyMgrViewModel(1);

            // Up on 图号, the second row, swaps it with 名称; Down on 名称, now second, then swaps it
            // with 零件号.
            vm.UpCommand.Execute(vm.PropertyInfo[1]);
            Assert.Equal(new[] { "图号", "名称", "零件号" }, vm.PropertyInfo.Take(3).Select(p => p.PName));

            vm.DownCommand.Execute(vm.PropertyInfo[1]);
            Assert.Equal(new[] { "图号", "零件号", "名称" }, vm.PropertyInfo.Take(3).Select(p => p.PName));

            // Template 2's first three rows still have OrderIDs 1 to 3, showing that the swaps
            // stayed inside template 1.
            DataTable other = SqLiteHelper.GetDataTable("select OrderID from PROPINFO where CID=2 order by PID limit 3");
            Assert.Equal(new[] { "1", "2", "3" }, other.Rows.Cast<DataRow>().Select(r => r[0].ToString()));
        }
    }
}
