using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CYREDEX
{
    /// <summary>
    /// Message and combo box helpers shared by the dialogs.
    /// </summary>
    public static class DlgUtils
    {
        /// <summary>
        /// Caption of the next error message; callers set it before their checks.
        /// </summary>
        public static string MsgTitle { get; set; } = "";

        public static string AppTitle { get; set; } = "";

        /// <summary>
        /// An item of a data combo: the shown Name, the host's Index, the Value the dialog returns
        /// and the Flags tags ("#default", "#thickset(...)", ...).
        /// </summary>
        public class ComboBoxItem<T>
        {
            public string Name { get; set; }
            public int Index { get; set; }
            public T Value { get; set; }
            public string Flags { get; set; }

            public ComboBoxItem(string Name, int Index, T Value, string Flags)
            {
                this.Name = Name;
                this.Index = Index;
                this.Value = Value;
                this.Flags = Flags ?? "";
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Shows the message with MsgTitle as caption and puts the focus on the control, if any.
        /// </summary>
        public static void ErrorOut(string Message, Control control)
        {
            MessageBox.Show(Message, MsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            if (control != null) control.Focus();
        }

        /// <summary>
        /// Returns Condition; when it is false the message is shown for the control.
        /// </summary>
        public static bool Check(Control control, bool Condition, string Message)
        {
            if (!Condition) ErrorOut(Message, control);
            return Condition;
        }

        /// <summary>
        /// True when the entered text is one of the combo's items (letter case ignored).
        /// </summary>
        public static bool CheckIfEnteredTextMatchItemFromList(ComboBox combo)
        {
            string text = combo.Text.Trim();
            foreach (object item in combo.Items)
                if (string.Compare(item.ToString().Trim(), text, StringComparison.OrdinalIgnoreCase) == 0) return true;
            return false;
        }

        /// <summary>
        /// A label's text without its trailing colon, e.g. "Material Thickness:" gives "Material Thickness".
        /// </summary>
        public static string GetHead(Label label)
        {
            return label.Text.Trim().TrimEnd(':').Trim();
        }

        /// <summary>
        /// Where a designer's font is missing (Mono on Linux), its substitute can be taller than the
        /// designer's labels, and a label lower than one line of its font shows no text: such labels
        /// grow to one line, centred where they were. Call it from the form's Load.
        /// </summary>
        public static void FitLabelsToFont(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is Label && !c.AutoSize && c.Height <= c.Font.Height)
                {
                    int grow = c.Font.Height + 1 - c.Height;
                    c.Top -= grow / 2;
                    c.Height += grow;
                }
                FitLabelsToFont(c);
            }
        }

        /// <summary>
        /// Fills the combo with the strings of a JSON list.
        /// </summary>
        public static void InitComboBox(ComboBox combo, dynamic Items)
        {
            combo.Items.Clear();
            foreach (dynamic item in Items)
                combo.Items.Add((string)item);
        }

        /// <summary>
        /// Fills the combo from a JSON list of {Name, Index, Value, Flags} objects as ComboBoxItem&lt;uint&gt;.
        /// </summary>
        public static void InitComboBoxData(ComboBox combo, dynamic Items, string ExtraItem = null)
        {
            InitComboBoxData<uint>(combo, Items, ExtraItem);
        }

        /// <summary>
        /// Fills the combo from a JSON list of {Name, Index, Value, Flags} objects. ExtraItem, when
        /// given, is added last with no flags and an undefined value (all bits set for uint, -1 otherwise).
        /// </summary>
        public static void InitComboBoxData<T>(ComboBox combo, dynamic Items, string ExtraItem = null)
        {
            combo.Items.Clear();
            foreach (dynamic i in Items)
            {
                T value = (T)Convert.ChangeType(i["Value"], typeof(T));
                combo.Items.Add(new ComboBoxItem<T>((string)i["Name"], (int)i["Index"], value, (string)i["Flags"]));
            }
            if (ExtraItem != null)
            {
                T undefined = typeof(T) == typeof(uint) ? (T)(object)uint.MaxValue : (T)Convert.ChangeType(-1, typeof(T));
                combo.Items.Add(new ComboBoxItem<T>(ExtraItem, -1, undefined, ""));
            }
        }

        /// <summary>
        /// Selects the first item whose Value equals Value; false (selection unchanged) when none does.
        /// </summary>
        public static bool SelectItemByData<T>(ComboBox combo, T Value)
        {
            for (int i = 0; i < combo.Items.Count; i++)
            {
                ComboBoxItem<T> item = combo.Items[i] as ComboBoxItem<T>;
                if (item != null && EqualityComparer<T>.Default.Equals(item.Value, Value))
                {
                    combo.SelectedIndex = i;
                    return true;
                }
            }
            return false;
        }
    }
}
