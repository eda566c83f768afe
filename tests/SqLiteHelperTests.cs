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

            Assert.Equal(new[] { "通用配置", "零件", "装配体", "工程图" }, dt.Rows.Cast<DataRow>().Select(r => r["CName"].ToString()));
            Assert.Equal(new[] { "1", "2", "3", "4" }, dt.Rows.Cast<DataRow>().Select(r => r["CID"].ToString()));
        }
    }
}
