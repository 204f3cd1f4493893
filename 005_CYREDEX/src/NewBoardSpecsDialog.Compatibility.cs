using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CYREDEX
{
    public partial class NewBoardSpecsDialog : Form
    {
        /// <summary>
        /// Whether an item's Flags allow it with the current material and layer count. "#materials(fr4 flex)"
        /// allows the item only with a material tagged "#fr4" or "#flex" (a material without tags,
        /// e.g. "(specify below)", allows all); "#layers(1 2)" allows it only with 1 or 2 layers.
        /// Items without these tags are always compatible.
        /// </summary>
        bool IsCompatible(string Flags)
        {
            if (Flags == null) return true;

            DlgUtils.ComboBoxItem<uint> material = MaterialType.SelectedItem as DlgUtils.ComboBoxItem<uint>;
            Match materials = Regex.Match(Flags, @"#materials\(([^)]*)\)");
            if (materials.Success && material != null && material.Flags.Trim() != "")
            {
                bool found = false;
                foreach (string tag in materials.Groups[1].Value.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                    if (HasTag(material.Flags, "#" + tag)) found = true;
                if (!found) return false;
            }

            DlgUtils.ComboBoxItem<int> layers = NumberOfLayers.SelectedItem as DlgUtils.ComboBoxItem<int>;
            Match layerList = Regex.Match(Flags, @"#layers\(([^)]*)\)");
            if (layerList.Success && layers != null)
            {
                bool found = false;
                foreach (string n in layerList.Groups[1].Value.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                    if (n == layers.Value.ToString()) found = true;
                if (!found) return false;
            }

            return true;
        }

        /// <summary>
        /// The item tagged "#default" is chosen when the selection has to be replaced.
        /// </summary>
        bool IsDefault(string Flags)
        {
            return Flags != null && HasTag(Flags, "#default");
        }

        /// <summary>
        /// Draws a data combo's item, greyed out when it is incompatible with the current choices.
        /// </summary>
        void DrawItemAccordingToCompatibility<T>(ComboBox combo, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < combo.Items.Count)
            {
                DlgUtils.ComboBoxItem<T> item = (DlgUtils.ComboBoxItem<T>)combo.Items[e.Index];
                Color color;
                if (!IsCompatible(item.Flags) || !combo.Enabled)
                    color = SystemColors.GrayText;
                else if ((e.State & DrawItemState.Selected) != 0)
                    color = SystemColors.HighlightText;
                else
                    color = combo.ForeColor;
                using (Brush brush = new SolidBrush(color))
                    e.Graphics.DrawString(item.Name, e.Font, brush, e.Bounds);
            }
            e.DrawFocusRectangle();
        }

        private void comboCopperWeight_DrawItem(object sender, DrawItemEventArgs e)
        {
            DrawItemAccordingToCompatibility<double>(comboCopperWeight, e);
        }

        private void comboCopperWeight_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ProcessEventsProhibited)
                DisallowSelectingIncompatibleItem<double>(comboCopperWeight);
        }

        private void comboCopperWeightInner_DrawItem(object sender, DrawItemEventArgs e)
        {
            DrawItemAccordingToCompatibility<double>(comboCopperWeightInner, e);
        }

        private void comboCopperWeightInner_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ProcessEventsProhibited)
                DisallowSelectingIncompatibleItem<double>(comboCopperWeightInner);
        }

        private void MaterialThickness_DrawItem(object sender, DrawItemEventArgs e)
        {
            DrawItemAccordingToCompatibility<double>(MaterialThickness, e);
        }

        private void MaterialThickness_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ProcessEventsProhibited)
                DisallowSelectingIncompatibleItem<double>(MaterialThickness);
        }

        private void GoldFingersCombo_DrawItem(object sender, DrawItemEventArgs e)
        {
            DrawItemAccordingToCompatibility<uint>(GoldFingersCombo, e);
        }

        private void SilkScreenColor_DrawItem(object sender, DrawItemEventArgs e)
        {
            DrawItemAccordingToCompatibility<uint>(SilkScreenColor, e);
        }

        private void SolderMaskColor_DrawItem(object sender, DrawItemEventArgs e)
        {
            DrawItemAccordingToCompatibility<uint>(SolderMaskColor, e);
        }

        private void Routing_DrawItem(object sender, DrawItemEventArgs e)
        {
            DrawItemAccordingToCompatibility<uint>(Routing, e);
        }

        /// <summary>
        /// Labels are fitted to the font actually used before the dialog is filled.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            DlgUtils.FitLabelsToFont(this);
            base.OnLoad(e);
        }

        /// <summary>
        /// In the host's test run (RunTest) the loaded values are taken as if OK were pressed.
        /// </summary>
        private void NewBoardSpecsDialog_Shown(object sender, EventArgs e)
        {
            if (RunTest)
            {
                if (!SetDataFromControlsToResult()) Result.TestFailReason = "Loaded data is not valid";
                Close();
            }
        }
    }
}
