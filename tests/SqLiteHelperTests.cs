/*
 * Checks SqLiteHelper against a fresh copy of the shipped database: reading rows, applying a batch
 * update that commits all or nothing, and the value each call returns when its SQL fails.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace PropertyCardV2.Tests
{
    public class SqLiteHelperTests
    {
        public SqLiteHelperTests()
        {
            TestData.ResetDatabase();
        }

        [Fact]
        public void GetDataTable_ReadsTheFourBuiltInTemplatesInOrder()
        {
            DataTable dt = SqLiteHelper.GetDataTable("select CID,CName,OrderID from PROPCFG order by OrderID");

            // The shipped templates, in OrderID order, are the general template, part, assembly
            // and drawing, with CID 1 to 4.
            Assert.Equal(new[] { "通用配置", "零件", "装配体", "工程图" }, dt.Rows.Cast<DataRow>().Select(r => r["CName"].ToString()));
            Assert.Equal(new[] { "1", "2", "3", "4" }, dt.Rows.Cast<DataRow>().Select(r => r["CID"].ToString()));
        }

        [Fact]
        public void Batch_WithAFailingStatement_CommitsNoneAndReturnsFalse()
        {
            // The first update would succeed on its own, but the second fails, so the whole batch
            // is rolled back and CName keeps its shipped value.
            bool result = SqLiteHelper.GetExecuteResult(new List<string> { "update PROPCFG set CName='改名' where CID=1", "insert into NOSUCHTABLE values(1)" });

            Assert.False(result);
            Assert.Equal("通用配置", SqLiteHelper.GetSingleResult("select CName from PROPCFG where CID=1"));
        }

        [Fact]
        public void FailingQuery_GivesNullOrMinusOne()
        {
            Assert.Null(SqLiteHelper.GetDataTable("select * from NOSUCHTABLE"));
            Assert.Null(SqLiteHelper.GetSingleResult("select * from NOSUCHTABLE"));
            // A failure comes back as a return value rather than an exception: null for a table or
            // a single value, and -1 for a statement.
            Assert.Equal(-1, SqLiteHelper.GetExecuteResult("delete from NOSUCHTABLE"));
        }
    }
}
