using System;
using System.Windows.Forms;

namespace CYREDEX
{
    public partial class OrderPlacedPopup : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label labelThank;
        private TextBox textMessage;
        private Button buttonOK;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelThank = new System.Windows.Forms.Label();
            this.textMessage = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelThank
            // 
            this.labelThank.BackColor = System.Drawing.Color.FromArgb(30, 194, 121);
            this.labelThank.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelThank.ForeColor = System.Drawing.Color.White;
            this.labelThank.Location = new System.Drawing.Point(12, 12);
            this.labelThank.Name = "labelThank";
            this.labelThank.Size = new System.Drawing.Size(420, 32);
            this.labelThank.TabIndex = 0;
            this.labelThank.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // textMessage
            // 
            this.textMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textMessage.Location = new System.Drawing.Point(12, 54);
            this.textMessage.Multiline = true;
            this.textMessage.Name = "textMessage";
            this.textMessage.ReadOnly = true;
            this.textMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textMessage.Size = new System.Drawing.Size(420, 110);
            this.textMessage.TabIndex = 1;
            this.textMessage.TabStop = false;
            // 
            // buttonOK
            // 
            this.buttonOK.BackColor = System.Drawing.Color.FromArgb(30, 194, 121);
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonOK.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonOK.ForeColor = System.Drawing.Color.White;
            this.buttonOK.Location = new System.Drawing.Point(172, 174);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(100, 30);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            // 
            // OrderPlacedPopup
            // 
            this.AcceptButton = this.buttonOK;
            this.ClientSize = new System.Drawing.Size(444, 216);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textMessage);
            this.Controls.Add(this.labelThank);
            this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OrderPlacedPopup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Order Placed";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
