/*
 * Two input controls, a text box and a combo box, show a hint in place of an empty value,
 * following the same rules. Both keep the hint string and a flag telling whether the base text now
 * holds that hint. Setting Text or PlaceHolderText goes through SetShownText, which decides
 * between the hint and the real text. OnEnter removes the hint, OnLeave puts it back if the box
 * was left empty, and OnTextChanged drops the hint state when the base text changes to something
 * else.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CYREDEX
{
    /// <summary>
    /// A text box that shows PlaceHolderText in grey italics while it is empty and not focused.
    /// Text reads "" while the placeholder shows, also through a TextBox reference.
    /// </summary>
    public class PlaceHolderTextBox : TextBox
    {
        /// <summary>
        /// Never null, because the setter maps null to "", so the "" checks in SetShownText stay
        /// valid.
        /// </summary>
        string placeHolderText = "";
        /// <summary>
        /// Set only while base.Text holds the hint rather than user text, so the Text getter can
        /// report "".
        /// </summary>
        bool showingPlaceHolder = false;

        public string PlaceHolderText
        {
            get { return placeHolderText; }
            set
            {
                // The current value is read before the hint changes so it can be applied again
                // under the new hint; an empty, unfocused box switches from the old hint to the
                // new one.
                string text = Text;
                placeHolderText = value ?? "";
                SetShownText(text);
            }
        }

        public override string Text
        {
            get { return showingPlaceHolder ? "" : base.Text; }
            set { SetShownText(value); }
        }

        /// <summary>
        /// When focused is given, it replaces the Focused property in the decision; OnEnter passes
        /// true and OnLeave passes false.
        /// </summary>
        void SetShownText(string text, bool? focused = null)
        {
            // Example: with text "" and PlaceHolderText "City" on an unfocused box, base.Text
            // becomes "City" in grey italics while Text still returns "".
            if (string.IsNullOrEmpty(text) && placeHolderText != "" && !(focused ?? Focused))
            {
                showingPlaceHolder = true;
                // The flag is set before base.Text changes, so OnTextChanged, which fires here,
                // sees the hint text and keeps the placeholder state.
                base.Text = placeHolderText;
                ForeColor = Color.Gray;
                Font = new Font(Font, FontStyle.Italic);
            }
            else
            {
                showingPlaceHolder = false;
                base.Text = text ?? "";
                ForeColor = SystemColors.WindowText;
                Font = new Font(Font, FontStyle.Regular);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // A text put in another way (typing, choosing an item) ends the placeholder.
            if (showingPlaceHolder && base.Text != placeHolderText)
            {
                showingPlaceHolder = false;
                ForeColor = SystemColors.WindowText;
                Font = new Font(Font, FontStyle.Regular);
            }
            base.OnTextChanged(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            // Passing true keeps SetShownText from putting the hint straight back while the box is
            // being entered.
            if (showingPlaceHolder) SetShownText("", true);
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            // This runs after base.OnLeave, and only a box left empty gets its hint back.
            if (base.Text == "") SetShownText("", false);
        }
    }

    /// <summary>
    /// The combo box counterpart of PlaceHolderTextBox.
    /// </summary>
    public class PlaceHolderComboBox : ComboBox
    {
        string placeHolderText = "";
        bool showingPlaceHolder = false;

        public string PlaceHolderText
        {
            get { return placeHolderText; }
            set
            {
                string text = Text;
                placeHolderText = value ?? "";
                SetShownText(text);
            }
        }

        public override string Text
        {
            get { return showingPlaceHolder ? "" : base.Text; }
            set { SetShownText(value); }
        }

        void SetShownText(string text, bool? focused = null)
        {
            // This follows the same rule as the text box: show the hint only for empty text, a
            // non-empty hint and no focus.
            if (string.IsNullOrEmpty(text) && placeHolderText != "" && !(focused ?? Focused))
            {
                showingPlaceHolder = true;
                base.Text = placeHolderText;
                ForeColor = Color.Gray;
                Font = new Font(Font, FontStyle.Italic);
            }
            else
            {
                showingPlaceHolder = false;
                base.Text = text ?? "";
                ForeColor = SystemColors.WindowText;
                Font = new Font(Font, FontStyle.Regular);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // A text put in another way (typing, choosing an item) ends the placeholder.
            if (showingPlaceHolder && base.Text != placeHolderText)
            {
                showingPlaceHolder = false;
                ForeColor = SystemColors.WindowText;
                Font = new Font(Font, FontStyle.Regular);
            }
            base.OnTextChanged(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            if (showingPlaceHolder) SetShownText("", true);
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            // This checks base.Text, so an item the user picked or typed in keeps the real text.
            if (base.Text == "") SetShownText("", false);
        }
    }
}
