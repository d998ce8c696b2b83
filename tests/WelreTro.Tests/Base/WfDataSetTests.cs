/*
 * Builds reply units from wire JSON and checks what WfDataSet's two readers make of them.
 * GetWfDataSet turns a trade reply's table into keyed rows, and also exposes the return fields,
 * otherInfos and the token carried in senderId. GetWfInfoDataSet keeps a common reply's data as
 * nested dictionaries and lists.
 */
using System.Collections.Generic;
using Com.Tornenor.Net.Protocol.Tornenor;
using Newtonsoft.Json;
using Tornenor.Base.Common;
using Xunit;

namespace WelreTro.Tests.Base
{
    public class WfDataSetTests
    {
        // A unit as the trade/common session delivers it: read from the wire JSON.
        private static WfMessageUnit Receive(string json)
        {
            return JsonConvert.DeserializeObject<WfMessageUnit>(json);
        }

        [Fact]
        public void TradeReplyGivesRowsOtherInfosAndToken()
        {
            var token = new WfToken { CtrlToken = "view-1", UserToken = "1001" };
            // senderId holds the token's own JSON as a string value, so JsonConvert.ToString
            // quotes and escapes it. The first table array is the column keys, and each later
            // array is one row.
            var unit = Receive("{\"funcNo\":\"QUERY_ORDER\",\"senderId\":" + JsonConvert.ToString(token.ToJson())
                               + ",\"returnCode\":0,\"errorNo\":\"0\",\"errorInfo\":\"\",\"data\":{\"sn\":null,\"ln\":null,"
                               + "\"table\":[[\"CLIENT_ID\",\"NAME\"],[\"1001\",\"张三\"],[\"1002\"]],\"otherInfos\":{\"ENTRUST_TOKEN\":\"tk9\"}}}");

            var dataset = WfDataSet.GetWfDataSet(unit);

            Assert.Equal("QUERY_ORDER", dataset.FuncNo);
            Assert.Equal(0, dataset.ReturnCode);
            Assert.Equal("view-1", dataset.Token.CtrlToken);
            Assert.Equal("1001", dataset.Token.UserToken);
            Assert.Equal(2, dataset.Value.Count);
            Assert.Equal("张三", dataset.Value[0]["NAME"]);
            Assert.Equal("1002", dataset.Value[1]["CLIENT_ID"]);
            // The short row 1002 still has every key, with empty text for the missing NAME.
            Assert.Equal(string.Empty, dataset.Value[1]["NAME"]);
            Assert.Equal("tk9", dataset.OtherInfos["ENTRUST_TOKEN"]);
        }

        [Fact]
        public void ErrorReplyWithoutDataHasNoRowsAndNoToken()
        {
            var unit = Receive("{\"funcNo\":\"USER_LOGIN_SINGLE_PRODUCT\",\"returnCode\":-1,\"errorNo\":\"-1\",\"errorInfo\":\"密码错误\"}");

            var dataset = WfDataSet.GetWfDataSet(unit);

            Assert.Equal(-1, dataset.ReturnCode);
            Assert.Equal("-1", dataset.ErrorNo);
            Assert.Equal("密码错误", dataset.ErrorInfo);
            // Without data, Value and Token stay null while OtherInfos is empty rather than null.
            Assert.Null(dataset.Value);
            Assert.Null(dataset.Token);
            Assert.Empty(dataset.OtherInfos);
        }

        [Fact]
        public void TableWithOnlyKeysGivesEmptyRows()
        {
            var unit = Receive("{\"funcNo\":\"QUERY_TRADE\",\"returnCode\":0,\"data\":{\"table\":[[\"STOCK_CODE\"]]}}");

            // A table holding only its key array gives an empty row list, not null.
            Assert.Empty(WfDataSet.GetWfDataSet(unit).Value);
        }

        [Fact]
        public void CommonReplyKeepsObjectsListsAndWholeNumbers()
        {
            var notice = WfDataSet.GetWfInfoDataSet(Receive(
                "{\"funcNo\":\"R_LOAD\",\"returnCode\":0,\"errorNo\":\"0\",\"data\":{\"NoticeId\":42,\"Time\":1714700000000,\"Text\":\"公告\"}}"));
            var share = WfDataSet.GetWfInfoDataSet(Receive(
                "{\"funcNo\":\"R_QUERY_SHARE_INFO\",\"returnCode\":0,\"data\":[{\"Title\":\"简介\",\"Message\":\"m1\"},{\"Title\":\"股本\",\"Message\":\"m2\"}]}"));

            var data = (Dictionary<string, object>)notice.Data;
            // Whole numbers come back as long. 1714700000000 lies beyond the Int32 range, and even
            // 42 must unbox as long rather than int.
            Assert.Equal(42L, (long)data["NoticeId"]);
            Assert.Equal(1714700000000L, (long)data["Time"]);
            Assert.Equal("公告", data["Text"]);
            // With no senderId in the reply, the token is null.
            Assert.Null(notice.Token);
            var list = (List<object>)share.Data;
            Assert.Equal(2, list.Count);
            Assert.Equal("m2", ((Dictionary<string, object>)list[1])["Message"]);
        }
    }
}
