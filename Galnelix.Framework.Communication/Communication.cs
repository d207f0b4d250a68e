/*
 * Implements length-prefixed TCP messaging with a client and a server that share one frame format:
 * a 12-byte header of three Int32 values (body length, protocol version, business type), followed
 * by a UTF-8 text body. Each connection arms an asynchronous receive for the header. It then reads
 * any missing header bytes and the whole body with a blocking chunked Receive, and checks the
 * header through BagHead.SplitBagHead against the constructor's version. The decoded ReceiveData
 * goes to subscribers on another thread, after which the next header read is armed. Sending writes
 * the header from BagHead.AssembleBag, then the body in 1 KB pieces under a lock on the socket,
 * and reports an estimated speed. Most failures close the socket through ShutDown and are reported
 * through events instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;

#region 引用
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
#endregion

namespace Galnelix.Framework.Communication
{
    /// <summary>
    /// 从socket中接受的数据
    /// </summary>
    public class ReceiveData
    {
        /// <summary>
        /// 业务类型
        /// </summary>
        private int _Type;  //业务类型
        /// <summary>
        /// Business type copied from the third Int32 of the frame header (bytes 8-11), which
        /// receivers use to tell messages apart.
        /// </summary>
        public int Type
        {
            get { return this._Type; }
            set { this._Type = value; }
        }

        /// <summary>
        /// 数据内容
        /// </summary>
        private string _Data;  //数据内容
        /// <summary>
        /// Body text decoded as UTF-8 from exactly the header's Length bytes; an empty body gives
        /// an empty string.
        /// </summary>
        public string Data
        {
            get { return this._Data; }
            set { this._Data = value; }
        }
    }


    /// <summary>
    /// 包头结构
    /// </summary>
    internal class BagHead
    {
        /// <summary>
        /// 数据包的最大长度 64M
        /// </summary>
        public const int MaxLength = 64 * 1024 * 1024;

        /// <summary>
        /// 数据包的长度
        /// </summary>
        private int _Length;

        /// <summary>
        /// Body length in bytes, not counting the 12-byte header; SplitBagHead only produces values
        /// from 0 up to MaxLength (67,108,864).
        /// </summary>
        public int Length
        {
            get { return this._Length; }
            set { this._Length = value; }
        }

        /// <summary>
        /// 版本
        /// </summary>
        private int _Version;


        /// <summary>
        /// Filled from the expected version passed to SplitBagHead, which has already been checked
        /// equal to the one on the wire.
        /// </summary>
        public int Version
        {
            get { return this._Version; }
            set { this._Version = value; }
        }

        /// <summary>
        /// 业务类型
        /// </summary>
        private int _Type;

        public int Type
        {
            get { return this._Type; }
            set { this._Type = value; }
        }


        /// <summary>
        /// 拆解包头
        /// </summary>
        /// <param name="buf">包头数据</param>
        /// <param name="version">版本</param>
        /// <returns></returns>
        public static BagHead SplitBagHead(byte[] buf, int version)
        {
            // Reads the three Int32 values through BitConverter in the machine's byte order, so
            // both peers must share that order; the result stays null unless every check passes,
            // and callers treat null as a bad frame and close the connection.
            BagHead bodyHead = null;
            //数据包的长度
            int length = BitConverter.ToInt32(buf, 0);
            //版本
            int ver = BitConverter.ToInt32(buf, 4);
            //业务类型
            int type = BitConverter.ToInt32(buf, 8);

            //判断版本和长度
            if (ver == version && length >= 0 && length <= MaxLength)
            {
                // Example: a declared length of 70,000,000 exceeds MaxLength and -1 fails the
                // lower bound, so both return null; any version other than the expected one also
                // returns null, which drops a peer speaking another version.
                try
                {
                    //获得包头数据
                    bodyHead = new BagHead();
                    bodyHead.Length = length;
                    bodyHead.Version = version;
                    bodyHead.Type = type;
                }
                catch
                {
                }
            }
            // Null here is the only signal of an invalid header; no exception reaches the caller.
            return bodyHead;
        }

        /// <summary>
        /// 组装数据包
        /// </summary>
        /// <param name="postBytes">数据</param>
        /// <param name="type">业务类型</param>
        /// <param name="version">版本</param>
        /// <returns>包头结构</returns>
        public static byte[] AssembleBag(byte[] postBytes, int type, int version)
        {
            // The result is only the 12-byte header (StateObject.BufferSize); postBytes
            // contributes just its length, and callers send the body separately.
            byte[] buf = new byte[StateObject.BufferSize];

            //长度
            byte[] length = BitConverter.GetBytes(postBytes.Length);
            //类型
            byte[] e_type = BitConverter.GetBytes(type);
            //版本
            byte[] e_version = BitConverter.GetBytes(version);

            // Offsets must mirror SplitBagHead: length at 0, version at 4, type at 8, which is not
            // the order of this method's parameters.
            length.CopyTo(buf, 0);
            e_version.CopyTo(buf, 4);
            e_type.CopyTo(buf, 8);

            return buf;
        }
    }


    /// <summary>
    /// 收到的数据详情
    /// </summary>
    internal class ReceiveDataObject
    {
        /// <summary>
        /// Snapshot of the ReceiveData event taken when the message is handed off, so handlers
        /// added or removed later don't affect this delivery.
        /// </summary>
        public ReceiveDataHandler ReceiveDataEvent;

        /// <summary>
        /// 连接
        /// </summary>
        private Socket _Skt;  //连接

        /// <summary>
        /// Socket the message arrived on, passed to the handler so it can reply through Send on the
        /// same connection.
        /// </summary>
        public Socket Skt
        {
            get { return this._Skt; }
            set { this._Skt = value; }
        }

        /// <summary>
        /// 速度
        /// </summary>
        private decimal _Speed;  //速度

        /// <summary>
        /// Estimated body receive speed in bytes per millisecond, as computed in ReadCallback.
        /// </summary>
        public decimal Speed
        {
            get { return this._Speed; }
            set { this._Speed = value; }
        }

        /// <summary>
        /// 数据
        /// </summary>
        private ReceiveData _Data;  //数据

        /// <summary>
        /// Decoded message carried from the receiving thread to the handler thread.
        /// </summary>
        public ReceiveData Data
        {
            get { return this._Data; }
            set { this._Data = value; }
        }
    }


    /// <summary>
    /// 状态对象
    /// </summary>
    internal class StateObject
    {
        /// <summary>
        /// 包头长度 固定12字节
        /// </summary>
        public const int BufferSize = 12;

        /// <summary>
        /// Client socket.
        /// </summary>
        public Socket workSocket = null;

        /// <summary>
        /// Receive buffer.
        /// </summary>
        public byte[] buffer = new byte[BufferSize];
        /// <summary>
        /// Received data string.
        /// </summary>
        public StringBuilder sb = new StringBuilder();
    }

    /// <summary>
    /// 收到数据代理
    /// </summary>
    /// <param name="data">数据</param>
    /// <param name="skt">套接字</param>
    /// <param name="speed">速度</param>
    public delegate void ReceiveDataHandler(Socket skt, ReceiveData data, decimal speed);

    /// <summary>
    /// 关闭事件代理
    /// </summary>
    /// <param name="skt"></param>
    public delegate void CloseSocketHandler(Socket skt);

    /// <summary>
    /// 发送失败代理
    /// </summary>
    /// <param name="skt">Socket</param>
    /// <param name="data">数据</param>
    public delegate void SendFailHandler(Socket skt, string data);

    /// <summary>
    /// 发送完成代理
    /// </summary>
    /// <param name="skt">Socket</param>
    /// <param name="speed">速度</param>
    public delegate void SendFinishHandler(Socket skt, decimal speed);

    /// <summary>
    /// 连接成功
    /// </summary>
    /// <param name="skt"></param>
    public delegate void ConnectHandler(Socket skt);


    /// <summary>
    /// TCP客户端
    /// </summary>
    public class TCPClient
    {
        /// <summary>
        /// 接受数据
        /// </summary>
        public event ReceiveDataHandler ReceiveData;

        /// <summary>
        /// 连接失败
        /// </summary>
        public event CloseSocketHandler ConnectFail;

        /// <summary>
        /// 发送数据失败，导致socket关闭
        /// </summary>
        public event SendFailHandler SendFail;

        /// <summary>
        /// 发送完成
        /// </summary>
        public event SendFinishHandler SendFinish;

        /// <summary>
        /// 连接成功
        /// </summary>
        public event ConnectHandler ConnectSucc;

        /// <summary>
        /// Used by Connect to pick one IPv4 address at random when the host resolves to several.
        /// </summary>
        private Random r = new Random();

        private string host;
        private int port;
        /// <summary>
        /// Written into every outgoing header and required on every incoming one; a mismatch makes
        /// the receiving side close the connection.
        /// </summary>
        private int version;

        /// <summary>
        /// Only stores settings; no lookup or connection happens until Connect.
        /// </summary>
        public TCPClient(string host, int port, int version)
        {
            this.host = host;
            this.port = port;
            this.version = version;
        }

        /// <summary>
        /// 连接服务器
        /// </summary>
        public void Connect()
        {
            // Connect blocks until it connects or fails; only IPv4 addresses are kept because the
            // socket is created for InterNetwork, and if none remain nothing else happens and no
            // event fires.
            Socket skt = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPAddress[] hs = Dns.GetHostAddresses(this.host).Where(a => a.AddressFamily == AddressFamily.InterNetwork).ToArray();
            if (hs.Length > 0)
            {
                // r.Next(0, n) returns 0 to n-1, so with three addresses one of indices 0, 1 or 2
                // is chosen.
                IPEndPoint ipe = new IPEndPoint(hs[r.Next(0, hs.Length)], this.port);
                try
                {
                    skt.Connect(ipe);
                    // ConnectSucc runs on the caller's thread before the first receive is armed;
                    // an exception from a handler lands in the catch below, closing the socket and
                    // raising ConnectFail.
                    if (ConnectSucc != null)
                    {
                        ConnectSucc(skt);
                    }
                    StateObject state = new StateObject();
                    state.workSocket = skt;
                    // Only the 12-byte header is read asynchronously; ReadCallback reads the body
                    // synchronously and then re-arms this call, so each connection has a single
                    // chain of receives.
                    skt.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback(ReadCallback), state);
                }
                catch
                {
                    //关闭连接
                    skt.Close();
                    if (ConnectFail != null)
                    {
                        ConnectFail(skt);
                    }
                    // Clears only the local variable; ConnectFail handlers have already received
                    // the closed socket.
                    skt = null;
                }
            }
        }

        /// <summary>
        /// 接收Buffer数据内容
        /// </summary>
        /// <param name="ar">异步请求的状态</param>
        private void ReadCallback(IAsyncResult ar)
        {
            //用于计算速度
            Stopwatch sp = new Stopwatch();
            //取出传递的连接和数据
            StateObject state = (StateObject)ar.AsyncState;
            // Runs on an I/O completion thread; the state object and its 12-byte buffer are reused
            // for every header on this connection.
            Socket skt = state.workSocket;

            try
            {
                // Stays 0 when EndReceive throws, as it does when the peer closes gracefully, so
                // both cases reach the final branch that closes the socket and raises ConnectFail.
                int bytesRead = 0;

                try
                {
                    //读取Socket数据
                    bytesRead = skt.EndReceive(ar);
                }
                catch
                {
                    ShutDown(skt);
                }

                //判断socket是否可读
                if (bytesRead > 0)
                {
                    //组合包头数据
                    byte[] headBuffer = new byte[StateObject.BufferSize];
                    // BeginReceive may deliver fewer than 12 bytes, so the rest is read
                    // synchronously and appended. Example: 5 bytes arrived, so Receive reads 7
                    // more and they land at offsets 5-11. With all 12 arrived, Receive(0) returns
                    // an empty array and nothing is copied.
                    state.buffer.CopyTo(headBuffer, 0);
                    Receive(skt, StateObject.BufferSize - bytesRead).CopyTo(headBuffer, bytesRead);

                    //判断是否为合法数据
                    BagHead bodyHead = BagHead.SplitBagHead(headBuffer, this.version);
                    // This branch doesn't return, so execution continues to the re-arm below,
                    // whose failure on the now-closed socket is caught there.
                    if (bodyHead == null)
                    {
                        //连接close
                        try
                        {
                            ShutDown(skt);
                            if (ConnectFail != null)
                            {
                                ConnectFail(skt);
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        //开始计时
                        sp.Start();
                        //接收数据包
                        byte[] receiveBuffer = Receive(skt, bodyHead.Length);
                        // Receive has already closed the socket and raised SendFail, so returning
                        // without re-arming ends this connection's receive chain.
                        if (receiveBuffer == null)
                        {
                            //连接已关闭，数据不完整
                            return;
                        }
                        ReceiveData data = new ReceiveData();
                        data.Type = bodyHead.Type;
                        data.Data = System.Text.Encoding.UTF8.GetString(receiveBuffer);
                        //数据接收结束
                        sp.Stop();

                        //处理数据
                        if (ReceiveData != null)
                        {
                            // Bytes per elapsed millisecond, with 1 added so a sub-millisecond
                            // read doesn't divide by zero, then scaled by 0.8. Example: 2048 bytes
                            // in 9 ms give 2048 / 10 * 0.8 = 163.84. Timing covers only the body
                            // read and decoding, not the header.
                            decimal speed = (decimal)receiveBuffer.Length / (sp.ElapsedMilliseconds + 1) * 0.8m;

                            ReceiveDataObject rd = new ReceiveDataObject();
                            rd.Data = data;
                            rd.Skt = skt;
                            rd.Speed = speed;
                            rd.ReceiveDataEvent = ReceiveData;
                            // Handlers run on a thread-pool thread so ReadCallback can re-arm the
                            // next header read without waiting; messages from one connection can
                            // therefore be handled concurrently and out of order.
                            ThreadPool.QueueUserWorkItem(PostReceiveData, rd);
                        }
                    }

                    // The next header is requested only after this body has been fully consumed,
                    // which keeps frames on the stream read strictly in sequence.
                    try
                    {
                        //重新开启异步接受方法
                        skt.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback(ReadCallback), state);
                    }
                    catch
                    {
                        //skt已经被释放，不能再读
                    }
                }
                else
                {
                    //连接已关闭
                    ShutDown(skt);
                    // Reached when the peer closed its side or EndReceive failed.
                    if (ConnectFail != null)
                    {
                        ConnectFail(skt);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 读取指定长度的数据
        /// </summary>
        /// <param name="skt">Socket</param>
        /// <param name="length">需要读取的长度</param>
        /// <returns>数据信息，连接关闭时为 null</returns>
        private byte[] Receive(Socket skt, int length)
        {
            // Blocking read used for both the header remainder and the body; it returns only once
            // exactly length bytes are gathered, or null after closing the socket.
            MemoryStream receiveBuffer = new MemoryStream();

            try
            {
                //读取指定长度的数据
                for (int i = 0; i < length;)
                {
                    //每次最多1k
                    int size = (length - i < 1024 ? length - i : 1024);
                    // Each pass asks for at most 1024 bytes. Example: length 2500 requests 1024,
                    // 1024, then 452 when each read is full; a short read of 300 advances i by 300
                    // and the next request is recomputed from what remains. Zero or negative
                    // length skips the loop and yields an empty array.
                    byte[] readBuffer = new byte[size];

                    //接收数据
                    int ps = skt.Receive(readBuffer, size, SocketFlags.None);
                    // A zero return means the peer shut down its side; bytes already gathered are
                    // discarded.
                    if (ps <= 0)
                    {
                        //关闭socket
                        ShutDown(skt);
                        if (SendFail != null)
                        {
                            // Read failures on the client are reported through SendFail with null
                            // data, the same event used when sending fails.
                            SendFail(skt, null);
                        }
                        return null;
                    }
                    else
                    {
                        //拷贝数据
                        receiveBuffer.Write(readBuffer, 0, ps);
                        i += ps;
                    }
                }

            }
            catch
            {
                ShutDown(skt);
                if (SendFail != null)
                {
                    SendFail(skt, null);
                }
                return null;
            }

            return receiveBuffer.ToArray();
        }

        /// <summary>
        /// 连接关闭
        /// </summary>
        /// <param name="skt"></param>
        public void ShutDown(Socket skt)
        {
            try
            {
                // If Shutdown throws, for example on a socket already closed, Close is skipped and
                // the exception swallowed, so the failure paths can call ShutDown on the same
                // socket more than once without error.
                skt.Shutdown(SocketShutdown.Both);
                skt.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="skt">Socket</param>
        /// <param name="type">类型</param>
        /// <param name="data">数据</param>
        public void Send(Socket skt, int type, string data)
        {
            // Set when anything inside the locked block throws; cleanup and SendFail run after the
            // lock is released.
            bool shutDown = false;
            //用于计算速度
            Stopwatch sp = new Stopwatch();
            int length = 0;
            //发送方socket加锁
            lock (skt)
            {
                // Locking on the socket keeps one message's header and body contiguous on the wire
                // when several threads send on the same socket; the receive methods don't take
                // this lock.
                try
                {
                    int sended = 0;
                    //发送数据
                    byte[] contentBuffer = Encoding.UTF8.GetBytes(data);
                    length = contentBuffer.Length;
                    // A null data makes GetBytes throw, which the catch treats as a send failure,
                    // so the socket is closed.
                    byte[] headBuffer = BagHead.AssembleBag(contentBuffer, type, this.version);
                    // The header goes out in one call before timing starts, so the stopwatch
                    // measures only the body loop, although the formula below also counts the 12
                    // header bytes.
                    skt.Send(headBuffer, StateObject.BufferSize, SocketFlags.None);
                    sp.Start();
                    while (sended < length)
                    {
                        //每次最多1k
                        int needsend = (length - sended < 1024 ? length - sended : 1024);
                        // The offset advances by what Send reports, at most 1024 bytes per call; a
                        // 2500-byte body goes out as 1024, 1024 and 452 bytes, and an empty body
                        // sends only the header.
                        int ps = skt.Send(contentBuffer, sended, needsend, SocketFlags.None);

                        if (ps <= 0)
                        {
                            //发送失败
                            ShutDown(skt);
                            if (SendFail != null)
                            {
                                SendFail(skt, null);
                            }
                        }
                        else
                        {
                            sended += ps;
                        }
                    }

                    sp.Stop();
                }
                catch
                {
                    shutDown = true;
                }
            }

            if (shutDown)
            {
                //关闭socket
                ShutDown(skt);
                if (SendFail != null)
                {
                    // This path passes the original text to handlers, whereas the in-loop failure
                    // above passes null.
                    SendFail(skt, data);
                }
            }
            else
            {
                if (SendFinish != null)
                {
                    // Example: a 1012-byte body timed at 4 ms gives (1012 + 12) / 5 * 0.8 = 163.84
                    // bytes per ms; SendFinish runs on the sending thread.
                    decimal speed = ((decimal)length + StateObject.BufferSize) / (sp.ElapsedMilliseconds + 1) * 0.8m;

                    SendFinish(skt, speed);
                }
            }
        }

        /// <summary>
        /// 在线程池中处理数据
        /// </summary>
        /// <param name="obj"></param>
        private void PostReceiveData(object obj)
        {
            //接收用户定义的回调对象
            ReceiveDataObject rd = (ReceiveDataObject)obj;
            // Invokes the snapshot stored in rd rather than the live event, on the thread-pool
            // thread that QueueUserWorkItem chose.
            if (rd.ReceiveDataEvent != null)
            {
                rd.ReceiveDataEvent(rd.Skt, rd.Data, rd.Speed);
            }
        }


        private static object lockObj = new object();
    }


    /// <summary>
    /// TCP服务器
    /// </summary>
    public class TCPServer
    {
        /// <summary>
        /// 接受数据
        /// </summary>
        public event ReceiveDataHandler ReceiveData;

        /// <summary>
        /// 关闭连接
        /// </summary>
        public event CloseSocketHandler CloseSocket;

        /// <summary>
        /// 发送数据完成
        /// </summary>
        public event SendFinishHandler SendFinish;

        /// <summary>
        /// 客户端连接接入
        /// </summary>
        public event AcceptHandler Accept;

        private int port;
        private int backlog;
        private int version;

        /// <summary>
        /// Checked by Listen before each accept; the constructor sets it true, and setting it false
        /// takes effect only after the pending accept completes.
        /// </summary>
        private bool _IsRunning;

        public bool IsRunning
        {
            get { return this._IsRunning; }
            set { this._IsRunning = value; }
        }

        /// <summary>
        /// TCP服务器
        /// </summary>
        /// <param name="port">端口号</param>
        /// <param name="backlog">挂起连接的最大数量</param>
        /// <param name="version">通讯版本</param>
        public TCPServer(int port, int backlog, int version)
        {
            this.port = port;
            this.backlog = backlog;
            // Must be true before Listen is called, or its accept loop never runs.
            this.IsRunning = true;
            this.version = version;
        }

        /// <summary>
        /// 初始化服务
        /// </summary>
        public void Listen()
        {
            //启动TCP监听
            IPEndPoint ipe = new IPEndPoint(IPAddress.Any, this.port);
            // Listen blocks the calling thread for as long as IsRunning stays true; bind or listen
            // errors are rethrown to the caller.
            Socket skt = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            try
            {
                skt.Bind(ipe);
                skt.Listen(this.backlog);

                while (this.IsRunning)
                {
                    //创建AcceptCallback委托，用于异步返回调用
                    //首次异步调用skt的accept方法，指定AcceptCallback为回调函数
                    IAsyncResult ar = skt.BeginAccept(AcceptCallBack, skt);
                    // Waiting on the handle allows only one outstanding accept: the next
                    // BeginAccept is issued only after this one completes, while AcceptCallBack
                    // sets up the client on another thread.
                    ar.AsyncWaitHandle.WaitOne();
                }

            }
            catch (Exception)
            {
                //绑定或监听失败，由调用者处理
                throw;
            }
        }

        /// <summary>
        /// 异步回调函数
        /// </summary>
        /// <param name="ar"></param>
        private void AcceptCallBack(IAsyncResult ar)
        {
            //取出传递的连接
            Socket acceptSkt = (Socket)ar.AsyncState;
            //获得客户端连接，客户端在接入时断开则放弃
            Socket client;
            try
            {
                // If EndAccept throws, the pending client is dropped without raising CloseSocket
                // or Accept.
                client = acceptSkt.EndAccept(ar);
            }
            catch
            {
                return;
            }

            // Each client gets its own state object, so header buffers are never shared between
            // connections.
            StateObject so = new StateObject();
            so.workSocket = client;

            try
            {
                //首次异步调用客户端Socket的BeginReceive方法，指定ReadCallback为回调函数
                client.BeginReceive(so.buffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback(ReadCallback), so);

                // Receiving is armed before Accept fires, so ReceiveData can fire while an Accept
                // handler is still running; an exception from an Accept handler closes this client
                // in the catch below.
                if (this.Accept != null)
                {
                    this.Accept(client);
                }
            }
            catch
            {
                try
                {
                    ShutDown(client);
                    if (CloseSocket != null)
                    {
                        CloseSocket(client);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 接收Buffer数据内容
        /// </summary>
        /// <param name="ar">异步请求的状态</param>
        private void ReadCallback(IAsyncResult ar)
        {
            //用于计算速度
            Stopwatch sp = new Stopwatch();
            //取出传递的连接和数据
            StateObject state = (StateObject)ar.AsyncState;
            // Same header-then-body procedure as the client's ReadCallback; the differences are
            // that CloseSocket replaces ConnectFail, a bad header returns at once, and a failed
            // re-arm is reported.
            Socket skt = state.workSocket;

            try
            {
                // Stays 0 both when the peer closes gracefully and when EndReceive throws; both
                // reach the final branch that raises CloseSocket.
                int bytesRead = 0;

                try
                {
                    //读取Socket数据
                    bytesRead = skt.EndReceive(ar);
                }
                catch
                {
                    ShutDown(skt);
                }

                //判断socket是否可读
                if (bytesRead > 0)
                {
                    //组合包头数据
                    byte[] headBuffer = new byte[StateObject.BufferSize];
                    state.buffer.CopyTo(headBuffer, 0);
                    // Completes a short header read synchronously, e.g. 5 bytes received means 7
                    // more are read and copied starting at offset 5.
                    Receive(skt, StateObject.BufferSize - bytesRead).CopyTo(headBuffer, bytesRead);

                    //判断是否为合法数据
                    BagHead bodyHead = BagHead.SplitBagHead(headBuffer, this.version);
                    // Returning here after closing stops this connection's receive chain, so no
                    // further BeginReceive is issued.
                    if (bodyHead == null)
                    {
                        //连接close
                        try
                        {
                            ShutDown(skt);
                            if (CloseSocket != null)
                            {
                                CloseSocket(skt);
                            }
                        }
                        catch
                        {
                        }
                        //连接已关闭，不再接收
                        return;
                    }
                    else
                    {
                        //开始计时
                        sp.Start();
                        //接收数据包
                        byte[] receiveBuffer = Receive(skt, bodyHead.Length);
                        if (receiveBuffer == null)
                        {
                            //连接已关闭，数据不完整
                            return;
                        }
                        ReceiveData data = new ReceiveData();
                        data.Type = bodyHead.Type;
                        data.Data = System.Text.Encoding.UTF8.GetString(receiveBuffer);
                        //数据接收结束
                        sp.Stop();

                        //处理数据
                        if (ReceiveData != null)
                        {
                            // Same estimate as the client: bytes / (elapsed ms + 1) * 0.8.
                            decimal speed = (decimal)receiveBuffer.Length / (sp.ElapsedMilliseconds + 1) * 0.8m;

                            ReceiveDataObject rd = new ReceiveDataObject();
                            rd.Data = data;
                            rd.Skt = skt;
                            rd.Speed = speed;
                            rd.ReceiveDataEvent = ReceiveData;
                            // Each message gets a new dedicated thread, so handlers for one
                            // connection can overlap and finish out of order.
                            Thread thr = new Thread(PostReceiveData);
                            thr.Start(rd);
                        }
                    }

                    try
                    {
                        //重新开启异步接受方法
                        skt.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback(ReadCallback), state);
                    }
                    catch
                    {
                        // A failed re-arm closes the connection and raises CloseSocket, so
                        // subscribers learn the receive chain has ended.
                        ShutDown(skt);
                        if (CloseSocket != null)
                        {
                            CloseSocket(skt);
                        }
                    }
                }
                else
                {
                    //连接已关闭
                    ShutDown(skt);
                    if (CloseSocket != null)
                    {
                        CloseSocket(skt);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 读取指定长度的数据
        /// </summary>
        /// <param name="skt">Socket</param>
        /// <param name="length">需要读取的长度</param>
        /// <returns>数据信息，连接关闭时为 null</returns>
        private byte[] Receive(Socket skt, int length)
        {
            // Same chunked blocking read as the client's, but failures raise CloseSocket before
            // null is returned.
            MemoryStream receiveBuffer = new MemoryStream();

            try
            {
                //读取指定长度的数据
                for (int i = 0; i < length;)
                {
                    //每次最多1k
                    int size = (length - i < 1024 ? length - i : 1024);
                    byte[] readBuffer = new byte[size];

                    //接收数据
                    int ps = skt.Receive(readBuffer, size, SocketFlags.None);
                    if (ps <= 0)
                    {
                        //关闭socket
                        ShutDown(skt);
                        if (CloseSocket != null)
                        {
                            CloseSocket(skt);
                        }
                        return null;
                    }
                    else
                    {
                        //拷贝数据
                        receiveBuffer.Write(readBuffer, 0, ps);
                        i += ps;
                    }
                }

            }
            catch
            {
                ShutDown(skt);
                if (CloseSocket != null)
                {
                    CloseSocket(skt);
                }
                return null;
            }

            return receiveBuffer.ToArray();
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="skt">Socket</param>
        /// <param name="type">类型</param>
        /// <param name="data">数据</param>
        public void Send(Socket skt, int type, string data)
        {
            // Same framing, locking and chunking as the client's Send; failures raise CloseSocket
            // instead of SendFail and carry no copy of the data.
            bool shutDown = false;
            //用于计算速度
            Stopwatch sp = new Stopwatch();
            int length = 0;
            //发送方socket加锁
            lock (skt)
            {
                try
                {
                    int sended = 0;
                    //发送数据
                    byte[] contentBuffer = Encoding.UTF8.GetBytes(data);
                    length = contentBuffer.Length;
                    byte[] headBuffer = BagHead.AssembleBag(contentBuffer, type, this.version);

                    //发送数据包
                    skt.Send(headBuffer, StateObject.BufferSize, SocketFlags.None);
                    sp.Start();
                    while (sended < length)
                    {
                        //每次最多1k
                        int needsend = (length - sended < 1024 ? length - sended : 1024);
                        int ps = skt.Send(contentBuffer, sended, needsend, SocketFlags.None);

                        if (ps <= 0)
                        {
                            //发送失败
                            ShutDown(skt);
                            if (CloseSocket != null)
                            {
                                CloseSocket(skt);
                            }
                        }
                        else
                        {
                            sended += ps;
                        }
                    }

                    sp.Stop();
                }
                catch
                {
                    shutDown = true;
                }
            }

            if (shutDown)
            {
                //关闭socket
                ShutDown(skt);
                if (CloseSocket != null)
                {
                    CloseSocket(skt);
                }
            }
            else
            {
                if (SendFinish != null)
                {
                    // Counts the 12 header bytes as well, e.g. a 1012-byte body in 4 ms gives
                    // (1012 + 12) / 5 * 0.8 = 163.84.
                    decimal speed = ((decimal)length + StateObject.BufferSize) / (sp.ElapsedMilliseconds + 1) * 0.8m;

                    SendFinish(skt, speed);
                }
            }
        }

        /// <summary>
        /// 连接关闭
        /// </summary>
        /// <param name="skt"></param>
        public void ShutDown(Socket skt)
        {
            try
            {
                // Exceptions from an already-closed socket are swallowed, so repeated calls from
                // different failure paths are harmless.
                skt.Shutdown(SocketShutdown.Both);
                skt.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 在新线程中处理数据
        /// </summary>
        /// <param name="obj"></param>
        private void PostReceiveData(object obj)
        {
            try
            {

                //接收用户定义的回调对象
                ReceiveDataObject rd = (ReceiveDataObject)obj;
                // Handler exceptions are swallowed by the catch below, so a failing handler ends
                // only its own thread.
                if (rd.ReceiveDataEvent != null)
                {
                    rd.ReceiveDataEvent(rd.Skt, rd.Data, rd.Speed);
                }
            }
            catch
            {
            }
        }

        private static object obj = new object();
        private static object lockObj = new object();


    }

    /// <summary>
    /// 客户端连接事件
    /// </summary>
    /// <param name="skt"></param>
    public delegate void AcceptHandler(Socket skt);
}
