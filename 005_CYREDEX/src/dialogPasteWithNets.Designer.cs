using System;
using System.Windows.Forms;

namespace CYREDEX
{
    public partial class dialogPasteWithNets : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label labelPrompt;
        private RadioButton radioKeepNets;
        private RadioButton radioWithoutNets;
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
            this.radioKeepNets = new System.Windows.Forms.RadioButton();
            this.radioWithoutNets = new System.Windows.Forms.RadioButton();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelPrompt
            // 
            this.labelPrompt.Location = new System.Drawing.Point(12, 12);
            this.labelPrompt.Name = "labelPrompt";
            this.labelPrompt.Size = new System.Drawing.Size(360, 20);
            this.labelPrompt.TabIndex = 0;
            this.labelPrompt.Text = "The copied objects are connected to nets. Paste them:";
            // 
            // radioKeepNets
            // 
            this.radioKeepNets.AutoSize = true;
            this.radioKeepNets.Checked = true;
            this.radioKeepNets.Location = new System.Drawing.Point(20, 40);
            this.radioKeepNets.Name = "radioKeepNets";
            this.radioKeepNets.Size = new System.Drawing.Size(300, 21);
            this.radioKeepNets.TabIndex = 1;
            this.radioKeepNets.TabStop = true;
            this.radioKeepNets.Text = "With their nets (connected to the same nets)";
            this.radioKeepNets.UseVisualStyleBackColor = true;
            // 
            // radioWithoutNets
            // 
            this.radioWithoutNets.AutoSize = true;
            this.radioWithoutNets.Location = new System.Drawing.Point(20, 66);
            this.radioWithoutNets.Name = "radioWithoutNets";
            this.radioWithoutNets.Size = new System.Drawing.Size(300, 21);
            this.radioWithoutNets.TabIndex = 2;
            this.radioWithoutNets.Text = "Without nets (unconnected)";
            this.radioWithoutNets.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(196, 100);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(85, 27);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "Paste";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(287, 100);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(85, 27);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // dialogPasteWithNets
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(384, 139);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.radioWithoutNets);
            this.Controls.Add(this.radioKeepNets);
            this.Controls.Add(this.labelPrompt);
            this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dialogPasteWithNets";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Paste with Nets";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
