/*
 * Keeps the shared TCP connection alive by sending heartbeats at a fixed interval, and records
 * when the server last answered. The constructor sets the global LastHeartBeat to now and
 * subscribes to the TCP singleton's events. Received heartbeats refresh LastHeartBeat, and
 * heart-stop is forwarded to HeartStop subscribers. Beat blocks its calling thread until IsBeating
 * is cleared.
 */
using System;

using Galnelix.Trade.TradeClient.Configure;
using Galnelix.Framework.Communication;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;

namespace Galnelix.Trade.TradeClient
{
    public class HeartBeat
    {
        private HeartStopHandler heartStop;
        public event HeartStopHandler HeartStop
        {
            add { heartStop += value; }
            remove { heartStop -= value; }
        }

        private int sleepSecond;
        private GlobalSingleton globalSingleTon;
        private bool isBeating;

        public bool IsBeating
        {
            get { return isBeating; }
            set { isBeating = value; }
        }


        public HeartBeat(int sleepSecond)
        {
            this.IsBeating = true;
            this.sleepSecond = sleepSecond;
            this.globalSingleTon = GlobalSingleton.CreateInstance();
            this.globalSingleTon.LastHeartBeat = DateTime.Now;
            // These handlers are added to the shared singleton and never removed, so every
            // instance stays subscribed.
            this.globalSingleTon.TCPSingleton.HeartBeatRecv += new HeartBeartRecvHandler(TCPSingleton_HeartBeatRecv);
            this.globalSingleTon.TCPSingleton.HeartStop += new HeartStopHandler(TCPSingleton_HeartStop);
        }

        private void TCPSingleton_HeartStop()
        {
            if (heartStop != null)
            {
                heartStop();
            }
        }

        private void TCPSingleton_HeartBeatRecv()
        {
            this.globalSingleTon.LastHeartBeat = DateTime.Now;
        }

        public  void Beat()
        {
            while (this.IsBeating)
            {
                this.globalSingleTon.TCPSingleton.HeartBeat();
                // IsBeating is checked only after the sleep, so a stop can take up to sleepSecond
                // seconds to take effect.
                System.Threading.Thread.Sleep(this.sleepSecond * 1000);
            }
        }
    }
}
