/*
 * Appends timestamped, caller-tagged lines to text files in the application's base directory. Log
 * writes to log.txt only when the IsDebug app setting is on, while Err writes to err.txt every
 * time. Both share one lock and one line layout, and each call opens, writes and closes its file,
 * so no handle stays open between calls.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace Galnelix.Framework.Tools
{
    public class LogHelper
    {
        /// <summary>
        /// The lock serializes writes from threads of this process only; other processes writing
        /// the same files are not held back.
        /// </summary>
        static object lockObj = new object();
        /// <summary>
        /// Read once when the type initializes, so a change to IsDebug takes effect only after a
        /// restart.
        /// </summary>
        static string isDebugStr = ConfigurationManager.AppSettings["IsDebug"];
        /// <summary>
        /// Any casing of "true" enables logging, such as "True" or "TRUE"; a missing, empty or
        /// other value such as "1" disables it.
        /// </summary>
        static bool isDebug = !string.IsNullOrEmpty(isDebugStr) && isDebugStr.ToLower().Equals("true");
        public static void Log(string msg)
        {
            if (!isDebug)
                return;
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt");
            // Failures such as a locked or unwritable file are swallowed, so logging never throws
            // to the caller.
            try
            {
                lock(lockObj)
                {
                    FileStream fs = new FileStream(filePath, FileMode.Append);
                    StreamWriter sw = new StreamWriter(fs, Encoding.Default);

                    // Skipping one frame gives the method that called Log, so a call from
                    // Worker.Run produces "yyyy-MM-dd HH:mm:ss[Worker.Run]>>msg".
                    StackFrame frame = new StackFrame(1);
                    MethodBase method = frame.GetMethod();
                    Type cType = method.DeclaringType;
                    string writeInfo = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "[" + cType.Name + "." + method.Name + "]>>" + msg + Environment.NewLine;
                    sw.Write(writeInfo);

                    sw.Close();
                    fs.Close();
                }
                
            }
            catch
            {

            }
        }
        /// <summary>
        /// Writes to err.txt whatever the IsDebug setting is, in the same line format and under
        /// the same lock as Log.
        /// </summary>
        public static void Err(string msg)
        {
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "err.txt");
            try
            {
                lock (lockObj)
                {
                    FileStream fs = new FileStream(filePath, FileMode.Append);
                    StreamWriter sw = new StreamWriter(fs, Encoding.Default);

                    // As in Log, frame 1 is the method that called Err.
                    StackFrame frame = new StackFrame(1);
                    MethodBase method = frame.GetMethod();
                    Type cType = method.DeclaringType;
                    string writeInfo = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "[" + cType.Name + "." + method.Name + "]>>" + msg + Environment.NewLine;
                    sw.Write(writeInfo);

                    sw.Close();
                    fs.Close();
                }
            }
            catch
            {

            }
        }
    }
}
