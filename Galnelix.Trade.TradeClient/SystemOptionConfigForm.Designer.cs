namespace Galnelix.Trade.TradeClient
{
    partial class SystemOptionConfigForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemOptionConfigForm));
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.listBoxColorItems = new System.Windows.Forms.ListBox();
            this.comboBoxColorSolutions = new System.Windows.Forms.ComboBox();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.colorPanel = new System.Windows.Forms.Panel();
            this.colorSelector1 = new Galnelix.Trade.TradeControl.ColorSelector();
            this.ok = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.buttonAddColorSulotion = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(29, 72);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 9;
            this.label2.Text = "颜色项目";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(239, 74);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 10;
            this.label3.Text = "配色方案";
            // 
            // listBoxColorItems
            // 
            this.listBoxColorItems.FormattingEnabled = true;
            this.listBoxColorItems.ItemHeight = 12;
            this.listBoxColorItems.Location = new System.Drawing.Point(13, 90);
            this.listBoxColorItems.Name = "listBoxColorItems";
            this.listBoxColorItems.Size = new System.Drawing.Size(179, 304);
            this.listBoxColorItems.TabIndex = 11;
            this.listBoxColorItems.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listBoxColorItems_MouseClick);
            this.listBoxColorItems.SelectedValueChanged += new System.EventHandler(this.listBoxColorItems_SelectedValueChanged);
            // 
            // comboBoxColorSolutions
            // 
            this.comboBoxColorSolutions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxColorSolutions.FormattingEnabled = true;
            this.comboBoxColorSolutions.Location = new System.Drawing.Point(241, 101);
            this.comboBoxColorSolutions.Name = "comboBoxColorSolutions";
            this.comboBoxColorSolutions.Size = new System.Drawing.Size(160, 20);
            this.comboBoxColorSolutions.TabIndex = 12;
            this.comboBoxColorSolutions.SelectedValueChanged += new System.EventHandler(this.comboBoxColorSolutions_SelectedValueChanged);
            this.comboBoxColorSolutions.MouseClick += new System.Windows.Forms.MouseEventHandler(this.comboBoxColorSolutions_MouseClick);
            // 
            // colorPanel
            // 
            this.colorPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.colorPanel.Location = new System.Drawing.Point(241, 131);
            this.colorPanel.Name = "colorPanel";
            this.colorPanel.Size = new System.Drawing.Size(160, 27);
            this.colorPanel.TabIndex = 13;
            this.colorPanel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.colorPanel_MouseClick);
            // 
            // colorSelector1
            // 
            this.colorSelector1.BackColor = System.Drawing.SystemColors.Control;
            this.colorSelector1.DefaultColor = System.Drawing.Color.Empty;
            this.colorSelector1.Location = new System.Drawing.Point(241, 164);
            this.colorSelector1.Name = "colorSelector1";
            this.colorSelector1.SelectedColor = System.Drawing.SystemColors.ActiveBorder;
            this.colorSelector1.Size = new System.Drawing.Size(162, 220);
            this.colorSelector1.TabIndex = 14;
            this.colorSelector1.Visible = false;
            this.colorSelector1.ColorSelected += new Galnelix.Trade.TradeControl.ColorSelectedHandler(this.colorSelector1_ColorSelected);
            // 
            // ok
            // 
            this.ok.Location = new System.Drawing.Point(244, 403);
            this.ok.Name = "ok";
            this.ok.Size = new System.Drawing.Size(75, 23);
            this.ok.TabIndex = 15;
            this.ok.Text = "确定";
            this.ok.UseVisualStyleBackColor = true;
            this.ok.Click += new System.EventHandler(this.ok_Click);
            // 
            // cancel
            // 
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.Location = new System.Drawing.Point(350, 404);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(75, 23);
            this.cancel.TabIndex = 16;
            this.cancel.Text = "取消";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new System.EventHandler(this.cancel_Click);
            // 
            // buttonAddColorSulotion
            // 
            this.buttonAddColorSulotion.Location = new System.Drawing.Point(417, 100);
            this.buttonAddColorSulotion.Name = "buttonAddColorSulotion";
            this.buttonAddColorSulotion.Size = new System.Drawing.Size(65, 23);
            this.buttonAddColorSulotion.TabIndex = 17;
            this.buttonAddColorSulotion.Text = "添加";
            this.buttonAddColorSulotion.UseVisualStyleBackColor = true;
            this.buttonAddColorSulotion.Click += new System.EventHandler(this.buttonAddColorSulotion_Click);
            // 
            // SystemOptionConfigForm
            // 
            this.AcceptButton = this.ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(492, 474);
            this.Controls.Add(this.buttonAddColorSulotion);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.ok);
            this.Controls.Add(this.colorSelector1);
            this.Controls.Add(this.colorPanel);
            this.Controls.Add(this.comboBoxColorSolutions);
            this.Controls.Add(this.listBoxColorItems);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SystemOptionConfigForm";
            this.Text = "系统颜色";
            this.Click += new System.EventHandler(this.SystemOptionConfigForm_Click);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListBox listBoxColorItems;
        private System.Windows.Forms.ComboBox comboBoxColorSolutions;
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.Panel colorPanel;
        private Galnelix.Trade.TradeControl.ColorSelector colorSelector1;
        private System.Windows.Forms.Button ok;
        private System.Windows.Forms.Button cancel;
        private System.Windows.Forms.Button buttonAddColorSulotion;
    }
}
