using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FGLOBAL;

namespace CYREDEX
{
    public class WaitWindow : Form
    {
        #region private fields

        private System.ComponentModel.IContainer components = null;
        private System.Threading.CancellationTokenSource _cts;
        private bool _allowClose = false;
        private TextBox textboxMemo;
        private Button buttonClose;

        #endregion private fields

        #region Public methods

        public WaitWindow()
        {
            InitializeComponent();
            _cts = null;

            FormBorderStyle = FormBorderStyle.FixedSingle;

            SetText("");
            SetTitle("");
        }

        /// <summary>
        /// Fejléc beállítása.
        /// </summary>
        /// <param name="Title">Fejléc szövege.</param>
        public void SetTitle(string Title)
        {
            Text = Title;
            Refresh();
        }

        /// <summary>
        /// Cancellation token beállítása a Close button működéséhez.
        /// </summary>
        /// <param name="cts">CancellationTokenSource objektum.</param>
        public void SetCancelToken(System.Threading.CancellationTokenSource cts)
        {
            _cts = cts;
        }

        /// <summary>
        /// Az utolsó sor modosítása
        /// </summary>
        /// <param name="Text">Utolsó sor új szövege.</param>
        public void SetLastLine(string Text)
        {
            int last = textboxMemo.Lines.Length - 1;

            // Empty text has no lines, so there is nothing to replace.
            if (last < 0)
                return;

            int lastLineIndex = textboxMemo.GetFirstCharIndexFromLine(last);
            // Selects from the start of the last line to the end, so assigning SelectedText
            // replaces only that line.
            textboxMemo.Select(lastLineIndex, textboxMemo.TextLength - lastLineIndex);
            textboxMemo.SelectedText = Text;
        }

        /// <summary>
        /// Soronként ráírja a programra milyen hálóillesztési műveletek vannak folyamatban.
        /// </summary>
        /// <param name="Text">Mit kell kiírni soronként.</param>
        public void Add(string Text)
        {
            // Avoids a leading blank line when the box is empty.
            if (textboxMemo.Text != "")
                textboxMemo.Text = textboxMemo.Text + "\r\n" + Text;
            else
                textboxMemo.Text = Text;

            Refresh();
            ScrollToEnd();
        }

        /// <summary>
        /// Az ablak textbox-jában a kurzor a szöveg legaljára ugrik.
        /// </summary>
        public void ScrollToEnd()
        {
            // Focusing the read-only box makes its caret visible, so it is hidden again after
            // scrolling.
            textboxMemo.Focus();
            textboxMemo.SelectionStart = textboxMemo.Text.Length;
            textboxMemo.ScrollToCaret();
            HideCaret(textboxMemo.Handle);
        }

        /// <summary>
        /// Ráírja a programra milyen hálóillesztési műveletek vannak folyamatban.
        /// </summary>
        /// <param name="Text">Mit kell kiírni.</param>
        public void SetText(string Text)
        {
            textboxMemo.Text = Text;
            Refresh();
            ScrollToEnd();
        }

        [DllImport("user32.dll")]
        static extern bool HideCaret(IntPtr hWnd);

        public void SetButton(string Text)
        {
            int right;

            // The right edge is saved before resizing so the button grows leftward and stays
            // anchored bottom-right.
            right = buttonClose.Right;
            buttonClose.Text = Text;
            // Rough width from character count, e.g. "Close" gives 5 * 6 + 50 = 80 pixels.
            buttonClose.Width = Text.Length * 6 + 50;
            buttonClose.Left = right - buttonClose.Width;
        }

        #endregion Public methods

        #region Private methods

        private void textboxMemo_Enter(object sender, EventArgs e)
        {
            HideCaret(textboxMemo.Handle);
        }

        /// <summary>
        /// With a cancellation source set, the button only requests cancellation and disables
        /// itself so it cannot fire twice; the form stays open because _allowClose is not set on
        /// that path.
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            if (_cts != null)
            {
                _cts.Cancel();
                buttonClose.Enabled = false;
            }
            else
            {
                // Normál bezárás (pl. Add/Check NC vége után)
                _allowClose = true;
                Close();
            }
        }

        /// <summary>
        /// Re-enables the button each time the form is shown, undoing the disable from an earlier
        /// cancellation.
        /// </summary>
        private void WaitWindow_Shown(object sender, EventArgs e)
        {
            buttonClose.Enabled = true;
        }

        /// <summary>
        /// Every close by the user or by Close() except the button's normal path is cancelled here,
        /// so _allowClose must be set before any Close() call meant to succeed. Logoff, shutdown and
        /// application exit are let through.
        /// </summary>
        private void WaitWindow_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Ha nem a Close gomb hívta (pl. Altium Ctrl+X), megakadályozzuk a bezárást
            if (!_allowClose && e.CloseReason == CloseReason.UserClosing)
                e.Cancel = true;
        }

        #endregion Private methods

        #region Designer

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
            textboxMemo = new TextBox();
            buttonClose = new Button();
            SuspendLayout();
            //
            // textboxMemo
            //
            textboxMemo.BorderStyle = BorderStyle.None;
            textboxMemo.Location = new System.Drawing.Point(9, 10);
            textboxMemo.Multiline = true;
            textboxMemo.Name = "textboxMemo";
            textboxMemo.ReadOnly = true;
            textboxMemo.Size = new System.Drawing.Size(341, 45);
            textboxMemo.TabIndex = 0;
            textboxMemo.Enter += new EventHandler(textboxMemo_Enter);
            //
            // buttonClose
            //
            buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonClose.FlatStyle = FlatStyle.Flat;
            buttonClose.Location = new System.Drawing.Point(238, 61);
            buttonClose.Name = "buttonClose";
            buttonClose.Size = new System.Drawing.Size(111, 22);
            buttonClose.TabIndex = 1;
            buttonClose.Text = "Close";
            buttonClose.UseVisualStyleBackColor = true;
            buttonClose.Click += new EventHandler(buttonClose_Click);
            //
            // WaitWindow
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(360, 93);
            ControlBox = false;
            Controls.Add(buttonClose);
            Controls.Add(textboxMemo);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "WaitWindow";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "WaitWindow";
            FormClosing += new FormClosingEventHandler(WaitWindow_FormClosing);
            Shown += new EventHandler(WaitWindow_Shown);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion Designer
    }
}
