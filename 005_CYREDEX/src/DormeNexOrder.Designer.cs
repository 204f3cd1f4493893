using System;
using System.Windows.Forms;

namespace CYREDEX
{
    public partial class DormeNexOrder : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label labelPONumber;
        private Label labelPrice;
        private Label labelComments;
        private TextBox Comments;
        private Label labelPanelNotes;
        private TextBox PanelNotes;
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
            this.labelPONumber = new System.Windows.Forms.Label();
            this.labelPrice = new System.Windows.Forms.Label();
            this.labelComments = new System.Windows.Forms.Label();
            this.Comments = new System.Windows.Forms.TextBox();
            this.labelPanelNotes = new System.Windows.Forms.Label();
            this.PanelNotes = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelPONumber
            // 
            this.labelPONumber.Location = new System.Drawing.Point(12, 12);
            this.labelPONumber.Name = "labelPONumber";
            this.labelPONumber.Size = new System.Drawing.Size(250, 20);
            this.labelPONumber.TabIndex = 0;
            // 
            // labelPrice
            // 
            this.labelPrice.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelPrice.Location = new System.Drawing.Point(272, 12);
            this.labelPrice.Name = "labelPrice";
            this.labelPrice.Size = new System.Drawing.Size(200, 20);
            this.labelPrice.TabIndex = 1;
            this.labelPrice.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelComments
            // 
            this.labelComments.AutoSize = true;
            this.labelComments.Location = new System.Drawing.Point(12, 40);
            this.labelComments.Name = "labelComments";
            this.labelComments.Size = new System.Drawing.Size(70, 17);
            this.labelComments.TabIndex = 2;
            this.labelComments.Text = "Comments:";
            // 
            // Comments
            // 
            this.Comments.Location = new System.Drawing.Point(12, 60);
            this.Comments.Multiline = true;
            this.Comments.Name = "Comments";
            this.Comments.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.Comments.Size = new System.Drawing.Size(460, 70);
            this.Comments.TabIndex = 3;
            // 
            // labelPanelNotes
            // 
            this.labelPanelNotes.AutoSize = true;
            this.labelPanelNotes.Location = new System.Drawing.Point(12, 138);
            this.labelPanelNotes.Name = "labelPanelNotes";
            this.labelPanelNotes.Size = new System.Drawing.Size(80, 17);
            this.labelPanelNotes.TabIndex = 4;
            this.labelPanelNotes.Text = "Panel notes:";
            // 
            // PanelNotes
            // 
            this.PanelNotes.Location = new System.Drawing.Point(12, 158);
            this.PanelNotes.Multiline = true;
            this.PanelNotes.Name = "PanelNotes";
            this.PanelNotes.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.PanelNotes.Size = new System.Drawing.Size(460, 70);
            this.PanelNotes.TabIndex = 5;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(276, 240);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(100, 27);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "Place Order";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(382, 240);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(90, 27);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // DormeNexOrder
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(484, 279);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.PanelNotes);
            this.Controls.Add(this.labelPanelNotes);
            this.Controls.Add(this.Comments);
            this.Controls.Add(this.labelComments);
            this.Controls.Add(this.labelPrice);
            this.Controls.Add(this.labelPONumber);
            this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DormeNexOrder";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DormeNex Order";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
