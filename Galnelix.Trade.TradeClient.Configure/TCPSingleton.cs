/*
 * Wraps a TCPClient connection to the trading server: heartbeat replies refresh the last-reply
 * time, and function replies are routed to the callback registered under the Timestamp they carry.
 * Connect must run before any send, and the owner must call HeartBeat periodically for the timeout
 * to be checked. Connect failure, send failure, a missing socket or a stale heartbeat all raise
 * HeartStop.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Galnelix.Framework.Communication;
using Galnelix.Framework.WinFormMVC;
using Newtonsoft.Json;

namespace Galnelix.Trade.TradeClient.Configure
{
    /// <summary>
    /// 与交易服务器的连接：功能请求与心跳
    /// </summary>
    public class TCPSingleton
    {
        /// <summary>
        /// 通讯版本
        /// </summary>
        public const int Version = 1;
        /// <summary>
        /// 心跳消息类型
        /// </summary>
        public const int HeartBeatType = 1;
        /// <summary>
        /// 功能消息类型
        /// </summary>
        public const int FuncType = 2;

        public event HeartBeartRecvHandler HeartBeatRecv;
        public event HeartStopHandler HeartStop;

        /// <summary>
        /// 最后一次心跳应答距今超过此时长即认为心跳停止
        /// </summary>
        public TimeSpan HeartTimeout { get; set; } = TimeSpan.FromSeconds(30);

        private TCPClient client;
        private Socket socket;
        private DateTime lastHeartBeatRecv;
        /// <summary>
        /// Pending callbacks are keyed by request timestamp and touched only under lock;
        /// registering a timestamp that is still pending replaces the earlier callback, which then
        /// never runs.
        /// </summary>
        private Dictionary<string, DataReceive> waitingCalls = new Dictionary<string, DataReceive>();

        public TCPSingleton(string host, int port)
        {
            client = new TCPClient(host, port, Version);
            // Connect reports success by whether this handler has set socket by the time
            // client.Connect returns.
            client.ConnectSucc += skt => socket = skt;
            client.ConnectFail += skt => RaiseHeartStop();
            client.SendFail += (skt, data) => RaiseHeartStop();
            client.ReceiveData += Client_ReceiveData;
        }

        /// <summary>
        /// 连接服务器，返回是否成功
        /// </summary>
        public bool Connect()
        {
            // Reset before connecting so the timeout counts from now; left at its default value,
            // the first HeartBeat would find the gap far beyond HeartTimeout.
            lastHeartBeatRecv = DateTime.Now;
            client.Connect();
            return socket != null;
        }

        /// <summary>
        /// 发送功能请求；应答的 Timestamp 与 timestamp 相同时交给 dataReceive
        /// </summary>
        public void FuncSend(string query, string timestamp, DataReceive dataReceive)
        {
            lock (waitingCalls)
            {
                waitingCalls[timestamp] = dataReceive;
            }
            Send(FuncType, query);
        }

        /// <summary>
        /// 发送心跳；上次应答太久以前时引发 HeartStop
        /// </summary>
        public void HeartBeat()
        {
            // With the default 30 s timeout and a last reply 31 s ago, HeartStop is raised and the
            // heartbeat is still sent.
            if (DateTime.Now - lastHeartBeatRecv > HeartTimeout)
            {
                RaiseHeartStop();
            }
            Send(HeartBeatType, "");
        }

        private void Send(int type, string data)
        {
            if (socket == null)
            {
                RaiseHeartStop();
                return;
            }
            client.Send(socket, type, data);
        }

        private void Client_ReceiveData(Socket skt, ReceiveData data, decimal speed)
        {
            if (data.Type == HeartBeatType)
            {
                lastHeartBeatRecv = DateTime.Now;
                HeartBeatRecv?.Invoke();
            }
            else if (data.Type == FuncType)
            {
                // A missing Timestamp becomes "" because a null dictionary key would throw; a
                // reply whose timestamp has no entry is dropped, and removing the entry lets each
                // callback run at most once, outside the lock.
                string timestamp = JsonConvert.DeserializeObject<ModelOutBase>(data.Data).Timestamp ?? "";
                DataReceive dataReceive;
                lock (waitingCalls)
                {
                    if (waitingCalls.TryGetValue(timestamp, out dataReceive))
                    {
                        waitingCalls.Remove(timestamp);
                    }
                }
                dataReceive?.Invoke(data);
            }
        }

        private void RaiseHeartStop()
        {
            HeartStop?.Invoke();
        }
    }
}
