using System;
using System.Net;
using System.Reflection;

namespace Galnelix.Framework.Tools
{
    /// <summary>
    /// 错误信息
    /// </summary>
    public class BugInfo
    {
        /// <summary>
        /// 软件类型
        /// </summary>
        public string SoftType { get; set; }
        /// <summary>
        /// 操作系统
        /// </summary>
        public string OS { get; set; }
        /// <summary>
        /// 软件名称
        /// </summary>
        public string Soft { get; set; }
        /// <summary>
        /// 软件版本号
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// Net,Native
        /// </summary>
        public string DotNet { get; set; }
        /// <summary>
        /// 用户
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 异常信息
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 硬件信息
        /// </summary>
        public string HardwareInfo { get; set; }
        /// <summary>
        /// 分辨率
        /// </summary>
        public string Resolution { get; set; }
        /// <summary>
        /// Mac
        /// </summary>
        public string Mac { get; set; }

        /// <summary>
        /// Emits every public property as Name=Value&amp;, in reflection order, including a
        /// trailing "&amp;". Null values become empty text, for example "Mac=&amp;". Values are
        /// URL-encoded, so a value containing "&amp;", "=", "+" or a space arrives as it was.
        /// </summary>
        public string ToParamStr()
        {
            string backStr = "";
            // Any public property added to this class is sent automatically.
            PropertyInfo[] propertyInfos = this.GetType().GetProperties();
            foreach(PropertyInfo p in propertyInfos)
            {
                backStr += p.Name + "=" + WebUtility.UrlEncode((string)p.GetValue(this, null));
                backStr += "&";
            }
            return backStr;
        }
    }
}
