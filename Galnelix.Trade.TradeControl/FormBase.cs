/*
 * Each derived dialog inherits these constructor settings unless it changes them later; besides
 * centering and a fixed border, it gets no minimize, maximize or taskbar button.
 */
using System.Windows.Forms;

namespace Galnelix.Trade.TradeControl
{
    /// <summary>
    /// 客户端对话框的基类：居中于父窗口的固定大小对话框
    /// </summary>
    public class FormBase : Form
    {
        public FormBase()
        {
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
        }
    }
}
