/*
 * Reads the new-board dialog's controls into Result, validating them before the dialog closes.
 * StartButton_Click calls SetDataFromControlsToResult, which validates size, panel layout and
 * inner clearance, converts lengths through the native callback, copies combo selections and
 * checks the design count. It then calls SetSilkMaskAndCheckboxesToResult to derive the mask and
 * silk fields. Helpers test the selected material against a list or against space-separated tags
 * in its Flags. InitSilkScreenCombo rebuilds the silk choices a mask side allows, and
 * ShowHideTextInDependentCombo swaps a disabled combo's text for a placeholder and restores it
 * when the combo is enabled again.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;

namespace CYREDEX
{
    public partial class NewBoardSpecsDialog : Form
    {
        /// <summary>
        /// True when the selected material's Value equals any MaterialList entry cast to int; false
        /// when nothing is selected or no entry matches.
        /// </summary>
        bool IsMaterialFromListSelected(dynamic MaterialList)
        {
            DlgUtils.ComboBoxItem<uint> material = (DlgUtils.ComboBoxItem<uint>)MaterialType.SelectedItem;
            if (material != null)
            {
                foreach (dynamic m in MaterialList)
                    if (material.Value == (int)m) return true;
            }
            return false;
        }

        bool HasTag(string Flags, string tag)
        {
            // The trailing space lets the last tag match as well: Flags "#fr4 #rigid" becomes
            // "#fr4 #rigid ", so searching for "#rigid " finds it.
            Flags = Flags + " ";
            return Flags.IndexOf(tag + " ") >= 0;
        }

        /// <summary>
        /// Returns false when no material is selected, so the FR4 and flex checks are false then.
        /// </summary>
        bool IsSelectedMaterialHasTag(string tag)
        {
            DlgUtils.ComboBoxItem<uint> material = (DlgUtils.ComboBoxItem<uint>)MaterialType.SelectedItem;
            if (material != null) return HasTag(material.Flags, tag);
            return false;
        }

        bool IsFR4MaterialSelected()
        {
            return IsSelectedMaterialHasTag("#fr4");
        }

        bool IsFlexMaterialSelected()
        {
            return IsSelectedMaterialHasTag("#flex");
        }

        /// <summary>
        /// Returns false without touching Result when solder mask, finish or gold fingers has no
        /// selection; a missing silk selection leaves the silk color at None.
        /// </summary>
        bool SetSilkMaskAndCheckboxesToResult(bool ClosingDialog = false)
        {
            DlgUtils.ComboBoxItem<uint> solder = (DlgUtils.ComboBoxItem<uint>)SolderMaskColor.SelectedItem;
            DlgUtils.ComboBoxItem<uint> silk = (DlgUtils.ComboBoxItem<uint>)SilkScreenColor.SelectedItem;
            DlgUtils.ComboBoxItem<uint> finish = (DlgUtils.ComboBoxItem<uint>)FinishingCombo.SelectedItem;
            DlgUtils.ComboBoxItem<uint> fingers = (DlgUtils.ComboBoxItem<uint>)GoldFingersCombo.SelectedItem;

            if (solder == null || finish == null || fingers == null) return false;
            Result.SolderMaskColor = SolderMaskColorNone;
            Result.SilkScreenColor = SilkScreenColorNone;

            if (solder != null) Result.SolderMaskColor = solder.Value;
            if (silk != null) Result.SilkScreenColor = silk.Value;

            // The mask side is derived only from the color: any color other than None means both
            // sides.
            if (Result.SolderMaskColor != SolderMaskColorNone)
                Result.SolderMask = (uint)SolderMaskBoth;
            else
                Result.SolderMask = (uint)SolderMaskNone;

            // When closing, a board without solder mask also loses its silk color, so the
            // silk-screen check below sets SilkScreen to None.
            if (ClosingDialog && (int)Result.SolderMask == SolderMaskNone)
                Result.SilkScreenColor = SilkScreenColorNone;

            if (Result.SilkScreenColor != SilkScreenColorNone)
                Result.SilkScreen = (uint)SilkScreenBoth;
            else
                Result.SilkScreen = (uint)SilkScreenNone;

            Result.Finish = finish.Value;
            Result.Fingers = fingers.Value;

            Result.InvertSilkScreen = 0;

            return true;
        }

        bool SetDataFromControlsToResult()
        {
            double width, height, clearance;
            // Width and height are validated only when both boxes are editable. Each step returns
            // false on its first failure, so Result may already hold earlier fields.
            if (!GetWidthAndHeightWithValidate(out width, out height, !BoardWidth.ReadOnly && !BoardHeight.ReadOnly)) return false;
            int PH, PV;
            if (!GetPanelLayoutWithValidate(out PH, out PV)) return false;
            Result.PanelHorizontally = PH;
            Result.PanelVertically = PV;

            // Clearance is read only when the four-layer panel is both shown and enabled;
            // otherwise the default is stored.
            if (panelFourLayer.Visible && panelFourLayer.Enabled)
            {
                if (!GetInnerLayerClearanceWithValidate(out clearance, true)) return false;
                // The value is sent in CurrentUnits, and the converted figure is read back from
                // the "Value_native" key, as for width and height below.
                dynamic nativeClearance = CallBackToNativeCode(new CallBackParams("", CurrentUnits, "", clearance));
                Result.InnerLayerClearance = (double)nativeClearance["Value_native"];
            }
            else 
                Result.InnerLayerClearance = DefaultInnerLayerClearance;

            dynamic nativeWidth = CallBackToNativeCode(new CallBackParams("", CurrentUnits, "", width));
            Result.BoardWidth = (double)nativeWidth["Value_native"];
            dynamic nativeHeight = CallBackToNativeCode(new CallBackParams("", CurrentUnits, "", height));
            Result.BoardHeight = (double)nativeHeight["Value_native"];

            DlgUtils.ComboBoxItem<int> layers = (DlgUtils.ComboBoxItem<int>)NumberOfLayers.SelectedItem;
            Result.NumberOfLayers = layers.Value;
            DlgUtils.ComboBoxItem<double> weight = (DlgUtils.ComboBoxItem<double>)comboCopperWeight.SelectedItem;
            Result.CopperWeight = weight.Value;
            DlgUtils.ComboBoxItem<double> weightInner = (DlgUtils.ComboBoxItem<double>)comboCopperWeightInner.SelectedItem;
            Result.CopperWeightInner = weightInner.Value;
            // A disabled thickness combo records MaterialThicknessNA instead of its selection.
            if (MaterialThickness.Enabled == false)
            {
                Result.MaterialThickness = MaterialThicknessNA;
            }
            else
            {
                DlgUtils.ComboBoxItem<double> thickness = (DlgUtils.ComboBoxItem<double>)MaterialThickness.SelectedItem;
                if (thickness == null)
                {
                    DlgUtils.ErrorOut("Please select " + DlgUtils.GetHead(labelMaterialThickness), MaterialThickness);
                    return false;
                }
                Result.MaterialThickness = thickness.Value;
            }
            DlgUtils.ComboBoxItem<uint> material = (DlgUtils.ComboBoxItem<uint>)MaterialType.SelectedItem;
            Result.MaterialType = material.Value;
            DlgUtils.ComboBoxItem<uint> routing = (DlgUtils.ComboBoxItem<uint>)Routing.SelectedItem;
            Result.Routing = routing.Value;
            Result.Comments = textboxSpecialComments.Text.Trim();

            // Accepts 1 to 50: "abc" or an empty box fails in Convert.ToInt32, while "0" or "51"
            // fails the range check; both show the same message.
            int MaxDifferentDesigns = 50;
            try
            {
                Result.DifferentDesign = Convert.ToInt32(textboxDifferentDesigns.Text);
            }
            catch
            {
                DlgUtils.ErrorOut(string.Format("Different Design must be a number between 1 and {0}.",MaxDifferentDesigns), textboxDifferentDesigns);
                return false;
            }
            if (Result.DifferentDesign <= 0 || Result.DifferentDesign > MaxDifferentDesigns)
            {
                DlgUtils.ErrorOut(string.Format("Different Design must be a number between 1 and {0}.", MaxDifferentDesigns), textboxDifferentDesigns);
                return false;
            }

            // The return value is ignored here. Passing true clears the silk color when there is
            // no mask.
            SetSilkMaskAndCheckboxesToResult(true);

            Result.Unit = CurrentUnits;
            // Success is set only after every check above has passed.
            Result.Success = 1;
            return true;
        }

        private void StartButton_Click(object sender, EventArgs e)
        {
            // On failure the dialog stays open, with the error already shown by ErrorOut.
            if (SetDataFromControlsToResult()) Close();
        }

        /// <summary>
        /// A Top mask excludes Bottom and Both silk, a Bottom mask excludes Top and Both, no mask
        /// allows only None, and any other mask value allows every entry.
        /// </summary>
        void InitSilkScreenCombo(int SelectedSilk, int SelectedMask)
        {
            SilkScreen.Items.Clear();
            int first = -1;
            int next = -1;

            foreach (dynamic i in Data["SilkScreens"])
            {
                string name = i["Name"];
                int val = i["Value"];

                bool enabled = true;
                if (SelectedMask == SolderMaskTop)
                    enabled = (val != SilkScreenBottom && val != SilkScreenBoth);
                else if (SelectedMask == SolderMaskBottom)
                    enabled = (val != SilkScreenTop && val != SilkScreenBoth);
                else if (SelectedMask == SolderMaskNone)
                    enabled = (val == SilkScreenNone);

                if (enabled)
                {
                    SilkScreen.Items.Add(new DlgUtils.ComboBoxItem<uint>(name, (int)i["Index"], (uint)val, i["Flags"]));
                    if (val != SilkScreenNone && next == -1) next = val;
                    if (SelectedSilk == val) first = SelectedSilk;
                }
            }
            // Fallback order: keep SelectedSilk if it is still listed, else the first listed
            // non-None value, else None. For example, SelectedSilk Both with a Top mask drops
            // Both, so the first remaining non-None entry is selected.
            if (first == -1) first = next;
            if (first == -1) first = SilkScreenNone;
            DlgUtils.SelectItemByData(SilkScreen, (uint)first);
        }

        /// <summary>
        /// SaveName keeps the real item text while the combo is disabled and shows PlaceHolder.
        /// </summary>
        void ShowHideTextInDependentCombo<T>(ComboBox combo, ref string SaveName, string PlaceHolder = "")
        {
            DlgUtils.ComboBoxItem<T> item = (DlgUtils.ComboBoxItem<T>)combo.SelectedItem;
            int index = combo.SelectedIndex;
            if (item == null) return;

            if (combo.Enabled == true)
            {
                // Restores only when the placeholder is showing and a different name was saved.
                if (item.Name == PlaceHolder && SaveName != PlaceHolder)
                    combo.Items[index] = new DlgUtils.ComboBoxItem<T>(SaveName, item.Index, item.Value, item.Flags);
            }
            else
            {
                // The item is replaced rather than renamed, copying Index, Value and Flags so the
                // selected data stays the same.
                if (item.Name != PlaceHolder)
                {
                    SaveName = item.Name;
                    combo.Items[index] = new DlgUtils.ComboBoxItem<T>(PlaceHolder, item.Index, item.Value, item.Flags);
                }
            }
        }
    }
}
