/*
 * Tests three helpers: BugHelper.Send posting a bug report over HTTP, BugHelper.GetExceptionMsg
 * building report text, and LogHelper.Err appending to err.txt. The Send test runs an HttpListener
 * on a free local port, captures the one request, and parses its form-encoded body back into
 * fields.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using Galnelix.Framework.Tools;
using Xunit;

namespace Galnelix.Trade.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void BugHelperSend_PostsBugInfoFields()
        {
            string url = "http://127.0.0.1:" + CommunicationTests.FreePort() + "/bug/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            try
            {
                // Waiting for a context starts before Send runs, so the listener is already
                // accepting when the report arrives.
                Task<HttpListenerContext> request = listener.GetContextAsync();
                // The content contains '=', '&' and '+', which must be URL-encoded or
                // ParseQueryString would split or alter them.
                BugHelper.Send(url, "TradeClient", "出错了 a=b&c+d", 5000);
                Assert.True(request.Wait(10000));
                HttpListenerContext context = request.Result;
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                // Closing the response lets the sender's request finish instead of waiting on its
                // timeout.
                context.Response.Close();

                Assert.Equal("POST", context.Request.HttpMethod);
                var form = HttpUtility.ParseQueryString(body);
                Assert.Equal("TradeClient", form["SoftType"]);
                Assert.Equal("TradeClient", form["Soft"]);
                Assert.Equal(Environment.OSVersion.ToString(), form["OS"]);
                Assert.Equal("出错了 a=b&c+d", form["Content"]);
                // Every public BugInfo property must appear as a form key, even ones the test does
                // not check by value.
                foreach (var p in typeof(BugInfo).GetProperties())
                {
                    Assert.Contains(p.Name + "=", body);
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void GetExceptionMsg_DescribesExceptionOrFallbackText()
        {
            // When an exception is given, the second argument is not used, and the text includes
            // type, message and time lines.
            string withException = BugHelper.GetExceptionMsg(new InvalidOperationException("坏了"), "unused");
            Assert.Contains("【异常类型】：InvalidOperationException", withException);
            Assert.Contains("【异常信息】：坏了", withException);
            Assert.Contains("【出现时间】", withException);
            Assert.DoesNotContain("unused", withException);

            // With a null exception, the fallback text is reported as an unhandled-exception line,
            // and no time line appears here.
            string without = BugHelper.GetExceptionMsg(null, "线程异常", false);
            Assert.Contains("【未处理异常】：线程异常", without);
            Assert.DoesNotContain("【出现时间】", without);
        }

        [Fact]
        public void LogHelperErr_AppendsOneLine()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "err.txt");
            // err.txt persists across runs, so the existing line count is taken first and the test
            // expects exactly two more.
            int before = File.Exists(file) ? File.ReadAllLines(file).Length : 0;
            LogHelper.Err("第一行");
            LogHelper.Err("第二行");
            string[] lines = File.ReadAllLines(file, System.Text.Encoding.Default);
            Assert.Equal(before + 2, lines.Length);
            // The last line ends with "[class.method]>>message", so Err records the calling test's
            // class and method names.
            Assert.EndsWith("[ToolsTests.LogHelperErr_AppendsOneLine]>>第二行", lines[lines.Length - 1]);
        }
    }
}
