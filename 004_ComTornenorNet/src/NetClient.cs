/*
 * Runs a client session over TCP that connects on a BackgroundWorker with a timeout, optionally
 * upgrades the stream to TLS with a client certificate, and then exchanges packed messages.
 * Control passes from Connect through AsyncConnect and ConnectCallback to AsyncConnectCompleted,
 * then to DoHandshake or OnConnected, which starts a read loop in ReadCallback. Outgoing messages
 * go through DoWrite and WriteCallback in chunks of at most BufferSize bytes; with SSL they are
 * serialized through a queue guarded by _sendingData. _ioStream, _waitHandle and _connectWorker
 * are shared between these callbacks and are torn down by Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using Com.Tornenor.Net.Config;
using Com.Tornenor.Net.Message;
using System.Threading;

namespace Com.Tornenor.Net {
    public abstract class NetClient : Session {
        /// <summary>
        /// Size of each read buffer and the largest chunk handed to a single BeginWrite.
        /// </summary>
        private const int BufferSize = 4096;
        /// <summary>
        /// Serializes Connect and Close so that the connecting and connected flags and the teardown
        /// in Dispose are not interleaved.
        /// </summary>
        private readonly object _locked = new object();

        // Used To Try Async Connect
        private readonly AsyncCallback _connectCallback;

        // Used To Read Message
        private readonly MemoryStream _readBuffer;
        /// <summary>
        /// Holds bytes received but not yet consumed by MessagePack.Unpack; a partial message stays
        /// here until later reads complete it.
        /// </summary>
        private readonly AsyncCallback _readCallback;

        // Used To Send Message
        private readonly AsyncCallback _writeCallback;
        /// <summary>
        /// Messages waiting to be sent when SSL is enabled; SslWrite drains them one at a time.
        /// </summary>
        private readonly ConcurrentQueue<IMessage> _writePendingData = new ConcurrentQueue<IMessage>();
        /// <summary>
        /// Worker that runs the blocking wait for a connect attempt; it is replaced on each Connect
        /// and disposed in Dispose.
        /// </summary>
        private BackgroundWorker _connectWorker;
        private Stream _ioStream;

        // TcpClient Proxy
        private TcpClient _tcpClient;

        // BackgroundWorker WaitHandle
        private AutoResetEvent _waitHandle;

        // Used For Ssl write
        private bool _sendingData;

        /// <summary>
        /// The callbacks are stored once as delegates and reused for every Begin call.
        /// </summary>
        public NetClient(ServerConfig config, string serverName, string siteName)
            : base(config, serverName, siteName) {
            _readBuffer = new MemoryStream();
            _writeCallback = WriteCallback;
            _readCallback = ReadCallback;
            _connectCallback = ConnectCallback;
            IsConnecting = false;
        }

        public abstract IMessagePack MessagePack { get; }
        public X509Certificate2Collection ClientCertificates { get; private set; }

        /// <summary>
        /// Ignored while an attempt is running or a session is open; otherwise Dispose clears the
        /// previous worker, wait handle and socket before a fresh TcpClient is handed to a new
        /// worker.
        /// </summary>
        public override void Connect() {
            lock (_locked) {
                if (IsConnecting || IsConnected) {
                    return;
                }

                IsConnecting = true;
                Dispose();

                var tcpClient = new TcpClient { NoDelay = true };
                _connectWorker = CreateBackgroundWorker();
                _waitHandle = new AutoResetEvent(false);
                _connectWorker.RunWorkerAsync(tcpClient);
            }
        }

        private BackgroundWorker CreateBackgroundWorker() {
            var bgWorker = new BackgroundWorker {
                WorkerSupportsCancellation = true
            };
            bgWorker.DoWork += AsyncConnect;
            bgWorker.RunWorkerCompleted += AsyncConnectCompleted;
            return bgWorker;
        }

        /// <summary>
        /// Starts the connect and then blocks the worker thread for up to OpenTimeout until
        /// ConnectCallback or Dispose sets the handle; if neither does, DoWork ends with no Result,
        /// which AsyncConnectCompleted treats as a timeout.
        /// </summary>
        private void AsyncConnect(object sender, DoWorkEventArgs args) {
            var tcpClient = args.Argument as TcpClient;
            tcpClient.BeginConnect(RemoteEndPoint.Address, RemoteEndPoint.Port, _connectCallback, args);
            if (_waitHandle != null) {
                _waitHandle.WaitOne(OpenTimeout);
            }
        }

        /// <summary>
        /// Runs on the socket's completion thread; it stores either the connected TcpClient or the
        /// exception in args.Result for AsyncConnectCompleted.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar) {
            var args = ar.AsyncState as DoWorkEventArgs;
            var tcpClient = args.Argument as TcpClient;

            // Check If Connection Has Been Cancelled.
            if (args.Cancel) {
                // Returning here leaves the wait handle unset, so the worker stays blocked until
                // the timeout or Dispose.
                FilterChain.OnExceptionCaught(new Exception("BackgroundWorker Has Been Cancelled"));
                tcpClient.Close();
                return;
            }

            try {
                tcpClient.EndConnect(ar);
                args.Result = tcpClient;
            } catch (Exception e) {
                FilterChain.OnExceptionCaught(e);
                tcpClient.Close();
                args.Result = e;
                return;
            } finally {
                // Setting the handle wakes AsyncConnect so the worker finishes at once; a null
                // handle means Dispose already ran, so the socket is closed instead of being
                // adopted.
                if (_waitHandle != null) {
                    _waitHandle.Set();
                } else {
                    tcpClient.Close();
                    FilterChain.OnExceptionCaught(new Exception("WaitHandle Has Been Disposed"));
                }
            }
        }

        /// <summary>
        /// Sorts the worker outcome: cancelled only clears the flag, an exception in Result raises
        /// a connection error, a TcpClient becomes the session socket, and anything else, such as
        /// null after OpenTimeout expired, is reported through OnConnectTimeout.
        /// </summary>
        private void AsyncConnectCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Cancelled) {
                IsConnecting = false;
                return;
            }

            object result;
            try {
                // BackgroundWorker throws from Result when DoWork itself threw, so that case is
                // handled here.
                result = e.Result;
            } catch (Exception exception) {
                RaiseConnException(exception);
                return;
            }

            var error = result as Exception;
            if (error != null) {
                var exception = result as Exception;
                RaiseConnException(exception);
                return;
            }

            if (result is TcpClient) {
                // Closes any earlier stream and client before the new one is adopted.
                CloseSocket();
                _tcpClient = result as TcpClient;

                Stream stream;
                try {
                    LocalEndPoint = _tcpClient.Client.LocalEndPoint;
                    stream = _tcpClient.GetStream();
                } catch (Exception exception) {
                    RaiseConnException(exception);
                    return;
                }

                if (IsSslEnabled) {
                    DoHandshake(stream);
                } else {
                    OnConnected(stream);
                }
            } else {
                IsConnecting = false;
                FilterChain.OnConnectTimeout();
            }
        }

        /// <summary>
        /// IsConnecting is cleared before the null check, so a null stream still ends the attempt
        /// before the exception is thrown.
        /// </summary>
        private void OnConnected(Stream stream) {
            IsConnecting = false;
            if (stream == null) {
                throw new ArgumentNullException("stream");
            }

            IsConnected = true;
            // Byte counters and I/O timestamps start from zero and now for each new session.
            WrittenBytes = ReadBytes = 0;
            LastIoTime = LastWriteTime = LastReadTime = DateTime.Now.InMilliseconds();

            _ioStream = stream;

            try {
                _readBuffer.SetLength(0);
                _ioStream.WriteTimeout = IoTimeout;
                _ioStream.ReadTimeout = IoTimeout;
            } catch (Exception e) {
                RaiseConnException(e);
                return;
            }

            // The session is announced before the first read is issued.
            FilterChain.OnSessionOpened();

            try {
                BeginReceive();
            } catch (Exception exception) {
                RaiseConnException(exception);
            }
        }

        /// <summary>
        /// The buffer is passed as the async state so ReadCallback can reuse the same array for
        /// every later read.
        /// </summary>
        private void BeginReceive() {
            var buffer = new byte[BufferSize];
            _ioStream.BeginRead(buffer, 0, BufferSize, _readCallback, buffer);
        }

        private void ReadCallback(IAsyncResult ar) {
            // A null stream means Close ran while this read was pending, so no further reads are
            // started.
            if (_ioStream == null) {
                return;
            }

            var n = 0;
            try {
                n = _ioStream.EndRead(ar);
            } catch (Exception exception) {
                RaiseConnException(exception);
                return;
            }

            // 正常关闭
            if (n == 0) {
                Close();
                return;
            }

            var buffer = ar.AsyncState as byte[];
            ReadBytes += (uint)n;
            LastIoTime = LastReadTime = DateTime.Now.InMilliseconds();

            // Appends the new bytes, then unpacks as many whole messages as the buffer holds.
            // Unpack advances pos past each consumed message and returns null when the remaining
            // bytes are incomplete.
            lock (_readBuffer) {
                _readBuffer.Write(buffer, 0, n);
                for (; ; ) {
                    var data = _readBuffer.ToArray();
                    var pos = 0;
                    IMessage message;
                    try {
                        // When Unpack throws, the loop stops and the bytes stay buffered, so they
                        // are tried again together with the next read.
                        message = MessagePack.Unpack(data, ref pos);
                    } catch (Exception exception) {
                        FilterChain.OnExceptionCaught(exception);
                        break;
                    }

                    if (message == null) {
                        break;
                    }

                    // Moves the unconsumed tail to the front. For example, 100 buffered bytes with
                    // pos 60 rewrite 40 bytes at offset 0 and truncate to 40, leaving Position at
                    // the end so the next Write appends.
                    _readBuffer.Position = 0;
                    if (pos < data.Length) {
                        _readBuffer.Write(data, pos, data.Length - pos);
                        _readBuffer.SetLength(data.Length - pos);
                    } else {
                        _readBuffer.SetLength(0);
                    }

                    // Each message is dispatched on the thread pool, so handlers may run in
                    // parallel and in no fixed order.
                    ThreadPool.QueueUserWorkItem(MessageReceivedCallback, message);
                }
            }

            Thread.Sleep(1);

            try {
                _ioStream.BeginRead(buffer, 0, buffer.Length, _readCallback, buffer);
            } catch (Exception exception) {
                RaiseConnException(exception);
            }
        }

        private void MessageReceivedCallback(object message) {
            if (message is IMessage) {
                FilterChain.OnMessageReceived(message as IMessage);
            }
        }

        /// <summary>
        /// With SSL, writes go through the queue so only one write is in flight on the SslStream;
        /// otherwise DoWrite starts at once.
        /// </summary>
        public override void Write(IMessage message) {
            if (IsSslEnabled) {
                EnqueueSslData(message);
            } else {
                DoWrite(message);
            }
        }

        /// <summary>
        /// Packs the message and sends only its first chunk; NetState carries the buffer, total
        /// length and offset so WriteCallback can continue with the rest.
        /// </summary>
        private void DoWrite(IMessage message) {
            if (message == null) {
                return;
            }

            var buf = MessagePack.Pack(message);

            var state = new NetState {
                Buffer = buf,
                Length = buf.Length,
                Message = message
            };

            var len = buf.Length;
            if (len > BufferSize) {
                len = BufferSize;
            }

            try {
                _ioStream.BeginWrite(buf, 0, len, _writeCallback, state);
            } catch (Exception exception) {
                // Clears the SSL sending flag so a failed write does not block later queued sends.
                lock (_writePendingData) {
                    _sendingData = false;
                }
                RaiseConnException(exception);
            }
        }

        /// <summary>
        /// Continues a chunked write until the whole packed buffer is sent. For 10000 bytes: the
        /// first callback sees 10000 remaining, advances Offset to 4096 and writes 4096; the next
        /// sees 5904, advances to 8192 and writes 1808; the last sees 1808, adds it and raises
        /// OnMessageSent, for 10000 bytes in total.
        /// </summary>
        private void WriteCallback(IAsyncResult ar) {
            try {
                _ioStream.EndWrite(ar);
            } catch (Exception e) {
                lock (_writePendingData) {
                    _sendingData = false;
                }
                RaiseConnException(e);
                return;
            }

            LastIoTime = LastWriteTime = DateTime.Now.InMilliseconds();

            var state = ar.AsyncState as NetState;
            var len = state.Length - state.Offset;
            if (len > BufferSize) {
                WrittenBytes += BufferSize;
                state.Offset += BufferSize;
                len = state.Length - state.Offset;
                if (len > 0 && len > BufferSize) {
                    len = BufferSize;
                }
                try {
                    _ioStream.BeginWrite(state.Buffer, state.Offset, len, _writeCallback, state);
                } catch (Exception exception) {
                    lock (_writePendingData) {
                        _sendingData = false;
                    }
                    RaiseConnException(exception);
                }
            } else {
                WrittenBytes += (uint)len;
                FilterChain.OnMessageSent(state.Message);
                // With SSL the next queued message starts only after this one completes, which
                // keeps SslStream writes sequential.
                if (IsSslEnabled) {
                    SslWrite();
                }
            }
        }

        /// <summary>
        /// Closes first, so the handler sees a closed session when the wrapped error arrives.
        /// </summary>
        private void RaiseConnException(Exception e) {
            Close();
            FilterChain.OnExceptionCaught(new ConnException(e.Message, e));
        }

        /// <summary>
        /// OnSessionClosed fires only on the change from connected to closed, so repeated Close
        /// calls report it once.
        /// </summary>
        public override void Close() {
            lock (_locked) {
                Dispose();
                IsConnecting = false;
                if (IsConnected) {
                    IsConnected = false;
                    FilterChain.OnSessionClosed();
                }
            }
        }

        /// <summary>
        /// The handle is set before it is closed, which wakes a worker blocked in AsyncConnect;
        /// nulling it tells a late ConnectCallback to discard its socket.
        /// </summary>
        private void Dispose() {
            if (_connectWorker != null && _connectWorker.IsBusy && !_connectWorker.CancellationPending) {
                _connectWorker.CancelAsync();
            }

            if (_waitHandle != null) {
                _waitHandle.Set();
                _waitHandle.Close();
                _waitHandle = null;
            }

            if (_connectWorker != null) {
                _connectWorker.Dispose();
                _connectWorker = null;
            }

            CloseSocket();
        }

        private void CloseSocket() {
            // Resets the local endpoint to any address, port 0, while no socket is open.
            LocalEndPoint = new IPEndPoint(IPAddress.Any, 0);
            if (_ioStream != null) {
                try {
                    _ioStream.Close();
                    _ioStream.Dispose();
                    _ioStream = null;
                } catch { }
            }

            if (_tcpClient != null) {
                try {
                    _tcpClient.Close();
                    _tcpClient = null;
                } catch { }
            }
        }

        /// <summary>
        /// The client certificate collection is loaded once and reused. The remote IP string is the
        /// target host, TLS 1.0 to 1.2 are offered and revocation checking is requested.
        /// </summary>
        private void DoHandshake(Stream stream) {
            try {
                if (ClientCertificates == null) {
                    ClientCertificates = new X509Certificate2Collection(new X509Certificate2(FileResource.client, "<certificate-password>"));
                }

                var ssl = new SslStream(stream, false, CertificateValidationCallback);
                ssl.BeginAuthenticateAsClient(RemoteEndPoint.Address.ToString(), ClientCertificates,
                    SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, true, OnAuthenticateAsClient, ssl);
            } catch (Exception e) {
                RaiseConnException(e);
            }
        }

        /// <summary>
        /// On success the SslStream replaces the raw stream as the session stream; on failure it is
        /// disposed and a connection error is raised.
        /// </summary>
        private void OnAuthenticateAsClient(IAsyncResult result) {
            SslStream sslStream = null;
            try {
                sslStream = result.AsyncState as SslStream;
                sslStream.EndAuthenticateAsClient(result);
                OnConnected(sslStream);
            } catch (Exception exception) {
                if (sslStream != null) {
                    sslStream.Dispose();
                }
                RaiseConnException(exception);
            }
        }

        /// <summary>
        /// Accepts a certificate with no policy errors and rejects one that is absent. Otherwise it
        /// rebuilds the chain with the bundled trust certificate as an extra store, unknown roots
        /// allowed and no revocation check, and accepts only if that trust certificate appears in
        /// the built chain, matched by thumbprint.
        /// </summary>
        private bool CertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
            if (sslPolicyErrors == SslPolicyErrors.None) {
                return true;
            }
            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) == SslPolicyErrors.RemoteCertificateNotAvailable) {
                return false;
            }
            var trustCertificate = new X509Certificate2(FileResource.clientTrust, "<certificate-password>");
            var tmpChain = new X509Chain {
                ChainPolicy = {
                    RevocationMode = X509RevocationMode.NoCheck,
                    ExtraStore = {
                        trustCertificate
                    },
                    VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority
                }
            };
            var status = tmpChain.Build(new X509Certificate2(certificate));
            if (!status) {
                return false;
            }
            foreach (var element in tmpChain.ChainElements) {
                if (element.Certificate.Thumbprint == trustCertificate.Thumbprint) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The message is queued first and the flag is then claimed under the lock; if a send is
        /// already running, that chain will reach the message through WriteCallback and SslWrite.
        /// </summary>
        private void EnqueueSslData(IMessage msg) {
            if (msg == null) {
                return;
            }
            _writePendingData.Enqueue(msg);
            lock (_writePendingData) {
                if (_sendingData) {
                    return;
                }
                _sendingData = true;
            }
            SslWrite();
        }

        /// <summary>
        /// The dequeue and the flag reset happen under the same lock as the check in
        /// EnqueueSslData, so an empty queue ends the chain with the flag cleared.
        /// </summary>
        private void SslWrite() {
            try {
                IMessage data;
                lock (_writePendingData) {
                    if (!_writePendingData.TryDequeue(out data)) {
                        _sendingData = false;
                        return;
                    }
                }
                DoWrite(data);
            } catch (Exception e) {
                lock (_writePendingData) {
                    _sendingData = false;
                }
                FilterChain.OnExceptionCaught(e);
            }
        }
    }
}
