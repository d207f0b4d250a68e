/*
 * Starts the trade client: unhandled exceptions from the UI thread and from any other thread both
 * go to ReportError before MainForm opens with the server host and port read from the app
 * settings.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using Galnelix.Framework.Tools;

namespace Galnelix.Trade.TradeClient
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.ThreadException += (sender, e) => ReportError(e.Exception, null);
            // ExceptionObject need not be an Exception; the as-cast then yields null, so its text
            // is passed as well, while UI-thread exceptions pass null there.
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => ReportError(e.ExceptionObject as Exception, Convert.ToString(e.ExceptionObject));
            Application.EnableVisualStyles();
            Application.Run(new MainForm(ConfigurationManager.AppSettings["ServerHost"], int.Parse(ConfigurationManager.AppSettings["ServerPort"])));
        }

        /// <summary>
        /// 未处理的异常写入 err.txt，设置了 BugServerUrl 时同时发送错误报告
        /// </summary>
        private static void ReportError(Exception ex, string backStr)
        {
            string msg = BugHelper.GetExceptionMsg(ex, backStr);
            LogHelper.Err(msg);
            string bugServerUrl = ConfigurationManager.AppSettings["BugServerUrl"];
            if (!string.IsNullOrEmpty(bugServerUrl))
            {
                BugHelper.Send(bugServerUrl, "TradeClient", msg);
            }
        }
    }
}
