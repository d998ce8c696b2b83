using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    /// <summary>
    /// Stand-in for the broker's trade server ("artwork_trade") and common server
    /// ("artwork_common"). Frame: 87 91, i32 big-endian length of the rest, then little-endian
    /// i16 SystemNo, u8 branch, u8 event type, u8 version, u8 zipped, u8 encrypt, u8 unit count,
    /// i16 packet id, 8 reserved bytes, and the body from byte 24: a UTF-8 JSON array of units,
    /// zlib-compressed when zipped is 1. SystemNo 1 (system login) is answered with an empty array,
    /// 100 (trade) and 101 (common) units by TradeBook; every HeartbeatInterval the server sends a
    /// SystemNo 2 heartbeat, and the client's SystemNo 2 answer is taken silently.
    /// </summary>
    public class TradeServer : TcpStandIn
    {
        private readonly TradeBook _book;

        public TradeServer(TradeBook book)
        {
            _book = book;
            HeartbeatInterval = TimeSpan.FromSeconds(30);
        }

        public TimeSpan HeartbeatInterval { get; set; }

        protected override async Task Serve(NetworkStream stream)
        {
            var loggedIn = new HashSet<string>();
            using (new Timer(async _ =>
            {
                try
                {
                    await Send(stream, Frame(2, 0, 0, new JArray()));
                }
                catch (Exception)
                {
                }
            }, null, HeartbeatInterval, HeartbeatInterval))
            {
                while (true)
                {
                    var start = await ReadExactly(stream, 6);
                    if (start == null || start[0] != 0x87 || start[1] != 0x91)
                    {
                        return;
                    }
                    var rest = await ReadExactly(stream, start[2] << 24 | start[3] << 16 | start[4] << 8 | start[5]);
                    if (rest == null)
                    {
                        return;
                    }
                    short systemNo = BitConverter.ToInt16(rest, 0);
                    short packetId = BitConverter.ToInt16(rest, 8);
                    var body = new MemoryStream(rest, 18, rest.Length - 18);
                    var text = new StreamReader(rest[5] == 1 ? new ZLibStream(body, CompressionMode.Decompress) : (Stream)body, Encoding.UTF8).ReadToEnd();
                    var units = string.IsNullOrWhiteSpace(text) ? new JArray() : JArray.Parse(text);
                    switch (systemNo)
                    {
                        case 1:
                            await Send(stream, Frame(1, 0, packetId, new JArray()));
                            break;
                        case 100:
                        case 101:
                            var answers = new JArray();
                            foreach (JObject unit in units)
                            {
                                answers.Add(_book.Answer(systemNo, unit, loggedIn));
                            }
                            await Send(stream, Frame(systemNo, 0, packetId, answers));
                            break;
                    }
                }
            }
        }

        private static byte[] Frame(short systemNo, byte eventType, short packetId, JArray units)
        {
            var zipped = new MemoryStream();
            using (var zlib = new ZLibStream(zipped, CompressionLevel.Fastest, true))
            {
                var json = Encoding.UTF8.GetBytes(units.ToString(Formatting.None));
                zlib.Write(json, 0, json.Length);
            }
            var body = zipped.ToArray();
            var frame = new byte[24 + body.Length];
            frame[0] = 0x87;
            frame[1] = 0x91;
            int length = frame.Length - 6;
            frame[2] = (byte)(length >> 24);
            frame[3] = (byte)(length >> 16);
            frame[4] = (byte)(length >> 8);
            frame[5] = (byte)length;
            BitConverter.GetBytes(systemNo).CopyTo(frame, 6);
            frame[9] = eventType;
            frame[11] = 1;
            frame[13] = (byte)units.Count;
            BitConverter.GetBytes(packetId).CopyTo(frame, 14);
            body.CopyTo(frame, 24);
            return frame;
        }
    }
}
