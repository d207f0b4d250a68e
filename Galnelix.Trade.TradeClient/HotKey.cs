/*
 * Holds process-wide boss key settings, chosen from F1 to F12, together with Windows message and
 * modifier constants.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Galnelix.Trade.TradeClient
{
    /// <summary>
    /// 热键处理库。老板键（需配置F1-F12）
    /// </summary>
    public static class HotKey
    {
        public const int WM_HOTKEY = 0x312; //窗口消息：热键
        public const int WM_CREATE = 0x1; //窗口消息：创建
        public const int WM_DESTROY = 0x2; //窗口消息：销毁          
        public const int MOD_ALT = 0x1; //ALT
        public const int MOD_CONTROL = 0x2; //CTRL
        public const int MOD_SHIFT = 0x4; //SHIFT
        public const int VK_SPACE = 0x20; //SPACE

        /// <summary>
        /// These fields are public static and mutable, so all code reads and changes the same boss
        /// key state.
        /// </summary>
        public static int _hotKey;//老板键的值
        public static string _hotKeyName;//老板键的名字
        public static bool isHidden = false;//默认为显示
        public static bool useBossKey = true;//默认使用老板键
        //老板键的备选值（F1-F12）
        public static List<String> keys = new List<string> { "F1", "F2", "F3", "F4", "F5", "F6", "F7", "F8", "F9", "F10", "F11", "F12" };
    }

}
