using System;
using System.Windows.Forms;

namespace CYREDEX
{
    public partial class ConfirmTaxExempt : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label labelPrompt;
        private LinkLabel CertificateLink;
        private Button buttonOK;
        private Button buttonCancel;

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
            this.labelPrompt = new System.Windows.Forms.Label();
            this.CertificateLink = new System.Windows.Forms.LinkLabel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelPrompt
            // 
            this.labelPrompt.Location = new System.Drawing.Point(12, 12);
            this.labelPrompt.Name = "labelPrompt";
            this.labelPrompt.Size = new System.Drawing.Size(400, 54);
            this.labelPrompt.TabIndex = 0;
            this.labelPrompt.Text = "Please confirm that this order is exempt from sales tax. A tax exemption certificate must be on file before a tax exempt order can be completed.";
            // 
            // CertificateLink
            // 
            this.CertificateLink.AutoSize = true;
            this.CertificateLink.Location = new System.Drawing.Point(12, 72);
            this.CertificateLink.Name = "CertificateLink";
            this.CertificateLink.Size = new System.Drawing.Size(250, 17);
            this.CertificateLink.TabIndex = 1;
            this.CertificateLink.TabStop = true;
            this.CertificateLink.Text = "Open the tax exemption certificate page";
            this.CertificateLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.CertificateLink_LinkClicked);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(236, 104);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(85, 27);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "Confirm";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(327, 104);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(85, 27);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // ConfirmTaxExempt
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(424, 143);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.CertificateLink);
            this.Controls.Add(this.labelPrompt);
            this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmTaxExempt";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Tax Exempt Order";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
