using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Com.Tornenor.Net.Message;
using Com.Tornenor.Net.Protocol.Tornenor;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WelreTro.Tests.Net
{
    public class WfMessagePackTests
    {
        [Fact]
        public void PackedMessageIsZippedAndUnpacksToTheSameUnit()
        {
            var message = new WfMessage { SystemNo = 100, EventType = 3, PacketId = 7 };
            message.MessageUnits.Add(new WfMessageUnit { FuncNo = "f1", SenderId = "s1", Data = new Dictionary<string, object> { { "k", "v" } } });

            var frame = new WfMessagePack().Pack(message);

            Assert.Equal(new byte[] { 0x87, 0x91 }, frame[..2]);
            int length = frame.Length - 6;
            Assert.Equal(new[] { (byte)(length >> 24), (byte)(length >> 16), (byte)(length >> 8), (byte)length }, frame[2..6]);
            Assert.Equal(new byte[] { 100, 0, 0, 3, 0, 1, 0, 1, 7, 0 }, frame[6..16]);
            var json = Encoding.UTF8.GetString(Inflate(frame[24..]));
            Assert.Contains("\"funcNo\":\"f1\"", json);
            Assert.Contains("\"senderId\":\"s1\"", json);
            Assert.Contains("\"data\":{\"k\":\"v\"}", json);

            int offset = 0;
            Assert.Null(new WfMessagePack().Unpack(frame[..^1], ref offset));
            var back = (WfMessage)new WfMessagePack().Unpack(frame, ref offset);
            Assert.Equal(frame.Length, offset);
            Assert.Equal(100, back.SystemNo);
            Assert.Equal(3, back.EventType);
            Assert.Equal(7, back.PacketId);
            var unit = Assert.Single(back.MessageUnits);
            Assert.Equal("f1", unit.FuncNo);
            Assert.Equal("v", (string)((JObject)unit.Data)["k"]);
        }

        [Fact]
        public void PlainBodyIsReadWithItsReplyFields()
        {
            var body = Encoding.UTF8.GetBytes("[{\"funcNo\":\"login\",\"returnCode\":-1,\"errorNo\":\"E1\",\"errorInfo\":\"bad\",\"data\":[1,2]}]");
            var frame = new byte[24 + body.Length];
            frame[0] = 0x87;
            frame[1] = 0x91;
            frame[5] = (byte)(18 + body.Length);
            frame[6] = 1;
            body.CopyTo(frame, 24);

            int offset = 0;
            var message = (WfMessage)new WfMessagePack().Unpack(frame, ref offset);

            Assert.Equal(1, message.SystemNo);
            var unit = Assert.Single(message.MessageUnits);
            Assert.Equal(-1, unit.ReturnCode);
            Assert.Equal("E1", unit.ErrorNo);
            Assert.Equal("bad", unit.ErrorInfo);
            Assert.Equal(2, ((JArray)unit.Data).Count);
        }

        private static byte[] Inflate(byte[] data)
        {
            using (var input = new ZLibStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
