using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Servers
{
    /// <summary>
    /// Accept loop shared by the stand-in servers: listens on 127.0.0.1 at one port and serves each
    /// connection on its own task until the peer closes it or Stop is called.
    /// </summary>
    public abstract class TcpStandIn
    {
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private TcpListener _listener;

        public int Port { get; private set; }

        public void Start(int port)
        {
            Port = port;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            _stop.Cancel();
            _listener.Stop();
            lock (_clients)
            {
                _clients.ForEach(c => c.Close());
                _clients.Clear();
            }
        }

        /// <summary>
        /// Serves one connection; returns when the peer closes it.
        /// </summary>
        protected abstract Task Serve(NetworkStream stream);

        private async Task AcceptLoop()
        {
            while (!_stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync(_stop.Token);
                }
                catch (Exception)
                {
                    return;
                }
                lock (_clients)
                {
                    _clients.Add(client);
                }
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await Serve(client.GetStream());
                    }
                    catch (Exception ex)
                    {
                        if (!_stop.IsCancellationRequested && !(ex is System.IO.IOException) && !(ex is ObjectDisposedException))
                        {
                            Console.WriteLine(GetType().Name + ": " + ex);
                        }
                    }
                    finally
                    {
                        lock (_clients)
                        {
                            _clients.Remove(client);
                        }
                        client.Close();
                    }
                });
            }
        }

        /// <summary>
        /// Reads exactly count bytes; null when the peer closed the connection first.
        /// </summary>
        protected async Task<byte[]> ReadExactly(NetworkStream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = await stream.ReadAsync(buffer, read, count - read, _stop.Token);
                if (n == 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// Writes a whole frame; frames of one connection never interleave.
        /// </summary>
        protected static async Task Send(NetworkStream stream, byte[] frame)
        {
            var gate = Gates.GetValue(stream, s => new SemaphoreSlim(1, 1));
            await gate.WaitAsync();
            try
            {
                await stream.WriteAsync(frame, 0, frame.Length);
            }
            finally
            {
                gate.Release();
            }
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<NetworkStream, SemaphoreSlim> Gates =
            new System.Runtime.CompilerServices.ConditionalWeakTable<NetworkStream, SemaphoreSlim>();
    }
}
