/*
 * Reports an error to a remote bug server without blocking the caller. Each Send overload starts a
 * background thread that builds a BugInfo from the message plus details gathered by the private
 * helpers. It then flattens the BugInfo with ToParamStr and posts it through Http.Post with the
 * given timeout. The two overloads differ only in whether the destination is passed in or fixed in
 * code. GetExceptionMsg is separate and only formats an exception into a bordered text block,
 * which a caller could pass to Send as the message.
 */
using Galnelix.Framework.NetWork;
using System;
using System.Text;
using System.Threading;

namespace Galnelix.Framework.Tools
{
    public class BugHelper
    {
        /// <summary>
        /// 发送错误信息
        /// </summary>
        /// <param name="bugServerUrl">BugServerUrl</param>
        /// <param name="softType">软件类型</param>
        /// <param name="errMsg">错误消息</param>
        /// <param name="timeout">发送超时时间 ms</param>
        public static void Send(string bugServerUrl,string softType,string errMsg, int timeout = 3000)
        {
            // The work runs on a background thread, so Send returns at once and the thread does
            // not keep the process alive; a report still being sent when the process exits is
            // lost.
            new Thread(delegate() {
                // Every exception from gathering details or posting is swallowed here, so a failed
                // report never reaches the caller and never ends the process.
                try
                {
                    // Soft and SoftType both carry the same softType value.
                    BugInfo bugInfo = new BugInfo
                    {
                        Content = errMsg,
                        DotNet = GetDotNetVersion(),
                        HardwareInfo = "",
                        Mac = GetMac(),
                        OS = GetOSName(),
                        Resolution = GetResolution(),
                        Soft = softType,
                        SoftType = softType,
                        UserName = "",
                        Version = GetVersion()
                    };
                    Http http = new Http();
                    // The timeout is in milliseconds and goes straight to Http.Post; it defaults
                    // to 3000.
                    http.Post(bugServerUrl, bugInfo.ToParamStr(), timeout, null, null);

                }
                catch
                { 
                }
                
                
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 发送错误信息
        /// </summary>
        /// <param name="softType">软件类型</param>
        /// <param name="errMsg">错误消息</param>
        /// <param name="timeout">发送超时时间 ms</param>
        public static void Send(string softType, string errMsg, int timeout = 3000)
        {
            // Same flow as the other overload; only the destination differs.
            new Thread(delegate ()
            {
                try
                {
                    BugInfo bugInfo = new BugInfo
                    {
                        Content = errMsg,
                        DotNet = GetDotNetVersion(),
                        HardwareInfo = "",
                        Mac = GetMac(),
                        OS = GetOSName(),
                        Resolution = GetResolution(),
                        Soft = softType,
                        SoftType = softType,
                        UserName = "",
                        Version = GetVersion()
                    };
                    Http http = new Http();
                    http.Post("http://bugreport.example/Home/Receive", bugInfo.ToParamStr(), timeout, null, null);

                }
                catch
                {
                }


            })
            { IsBackground = true }.Start();
        }

        #region 信息获取
        /// <summary>
        /// Walks the interfaces in the order the system returns them and keeps the first non-empty
        /// physical address, written as bare hex digits such as "001122334455". If there are no
        /// interfaces, or every address is empty, it returns an empty string.
        /// </summary>
        private static string GetMac()
        {
            string MAC = string.Empty;
            var Nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();//获取计算机所有的网卡信息
            foreach (System.Net.NetworkInformation.NetworkInterface adapter in Nics)
            {
                MAC = adapter.GetPhysicalAddress().ToString();
                if (!string.IsNullOrEmpty(MAC))
                {
                    break;
                }
            }
            return MAC;
        }
        private static string GetResolution()
        {
            return "";
        }
        private static string GetDotNetVersion()
        {
            // This is the runtime's version, not the version of the framework product that is
            // installed.
            return System.Environment.Version.ToString();
        }
        private static string GetVersion()
        {
            return string.Empty;
        }
        private static string GetOSName()
        {
            return Environment.OSVersion.ToString();
        }
        #endregion

        #region 异常信息获取
        /// <summary>
        /// When ex is null, only backStr is written, under the unhandled label. When ex is set,
        /// backStr is ignored and the type name, message and stack trace are written instead. Every
        /// piece is its own AppendLine, so the block ends with a newline after the closing border.
        /// </summary>
        public static string GetExceptionMsg(Exception ex, string backStr,bool writeTime=true)
        {
            StringBuilder sbException = new StringBuilder();
            sbException.AppendLine("****************************异常文本****************************");
            if(writeTime)
                sbException.AppendLine("【出现时间】：" + System.DateTime.Now.ToString());
            if (ex != null)
            {
                sbException.AppendLine("【异常类型】：" + ex.GetType().Name);
                sbException.AppendLine("【异常信息】：" + ex.Message);
                // An exception that was never thrown has a null stack trace, and the concatenation
                // then leaves the label with nothing after it.
                sbException.AppendLine("【堆栈调用】：" + ex.StackTrace);
            }
            else
            {
                sbException.AppendLine("【未处理异常】：" + backStr);
            }
            sbException.AppendLine("***************************************************************");

            return sbException.ToString();
        }
        #endregion
    }
}
