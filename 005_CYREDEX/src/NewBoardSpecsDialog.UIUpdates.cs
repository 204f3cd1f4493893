/*
 * Handles the board-spec dialog's reactions to user edits. Combo and checkbox handlers run only
 * while ProcessEventsProhibited is false. They correct incompatible selections, show or hide the
 * four-layer and panelization controls, and ask native code for a new preview bitmap when the
 * colors, finish or fingers change. Showing or hiding a panel recomputes the dialog height from
 * fixed normal heights minus the heights of hidden panels. A combo whose selection was replaced
 * automatically is highlighted for a while, and a timer then restores its color.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Net.Http;
using CYREDEX;
using System.Reflection.Emit;

namespace CYREDEX
{
    public partial class NewBoardSpecsDialog : Form
    {
        #region Class fields
        /// <summary>
        /// Enables the solder mask combo and gives it the material's default if it has no
        /// selection. SilkScreen stays enabled only while a mask other than SolderMaskColorNone is
        /// chosen; otherwise it is forced to SilkScreenNone.
        /// </summary>
        private void UpdateSilkScreenUI()
        {
            SolderMaskColor.Enabled = true;
            object selected_item_mask = SolderMaskColor.SelectedItem;
            if (selected_item_mask == null && SolderMaskColor.Enabled)
                DlgUtils.SelectItemByData(SolderMaskColor, GetDefaultSolderMaskColorForMaterial());

            // If the default could not be selected, the item is still null and the silkscreen is
            // disabled.
            DlgUtils.ComboBoxItem<uint> selected_item = (DlgUtils.ComboBoxItem<uint>)SolderMaskColor.SelectedItem;
            if (selected_item != null)
                SilkScreen.Enabled = selected_item.Value != SolderMaskColorNone;
            else
                SilkScreen.Enabled = false;

            if (!SilkScreen.Enabled)
                DlgUtils.SelectItemByData<uint>(SilkScreen, (uint)SilkScreenNone);
        }
        /// <summary>
        /// Does the same mask check as UpdateSilkScreenUI, but for the silkscreen color combo, then
        /// fills in the default silk color if it is enabled and empty.
        /// </summary>
        private void UpdateSilkScreenColorUI()
        {
            object color_selected_item = SolderMaskColor.SelectedItem;
            if (color_selected_item == null && SolderMaskColor.Enabled)
                DlgUtils.SelectItemByData(SolderMaskColor, GetDefaultSolderMaskColorForMaterial());

            DlgUtils.ComboBoxItem<uint> selected_item = (DlgUtils.ComboBoxItem<uint>)SolderMaskColor.SelectedItem;
            if (selected_item != null)
                SilkScreenColor.Enabled = selected_item.Value != SolderMaskColorNone;
            else
                SilkScreenColor.Enabled = false;

            // This runs after the enabled state is set and before the default is selected, so the
            // saved silk color is shown or hidden according to the new state.
            ShowHideTextInDependentCombo<uint>(SilkScreenColor, ref SavedSilkColor, "");

            object silk_selected_item = SilkScreenColor.SelectedItem;
            if (silk_selected_item == null && SilkScreenColor.Enabled)
                DlgUtils.SelectItemByData(SilkScreenColor, GetDefaultSilkColorForMaterial());
        }
        /// <summary>
        /// Returns true when the Routing selection's value matches any entry of
        /// Data["PanelRoutingTypes"]. Routing must have a selected item when this is called.
        /// </summary>
        bool IsPanelizationByDrasaVoSelected()
        {
            DlgUtils.ComboBoxItem<uint> selected_item = (DlgUtils.ComboBoxItem<uint>)Routing.SelectedItem;

            foreach (dynamic p in Data["PanelRoutingTypes"])
            {
                int data = (int)p;
                if (selected_item.Value == data)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Shows panelFourLayer only for exactly four layers. The dialog height is recomputed only
        /// when the panel's visibility actually flips, so repeated calls do not resize anything.
        /// </summary>
        private void UpdateLayers()
        {
            DlgUtils.ComboBoxItem<int> selected_item = (DlgUtils.ComboBoxItem<int>)NumberOfLayers.SelectedItem;
            if (selected_item == null)
                return;

            if (selected_item.Value == 4)
            {
                if (!panelFourLayer.Visible)
                {
                    panelFourLayer.Visible = true;
                    Height = FigureOutDialogHeight();
                }
            }
            else
            {
                if (panelFourLayer.Visible)
                {
                    panelFourLayer.Visible = false;
                    Height = FigureOutDialogHeight();
                }
            }
        }

        /// <summary>
        /// Copies the current choices into Result and stops if they are not valid. It skips the
        /// native call when silk color, mask color, fingers and finish all match the last preview
        /// and a preview has been made at least once.
        /// </summary>
        private void UpdatePreview()
        {
            bool valid = SetSilkMaskAndCheckboxesToResult(false);
            if (!valid)
                return;

            if (Result.SilkScreenColor == PreviewParams.SilkScreenColor &&
                Result.SolderMaskColor == PreviewParams.SolderMaskColor &&
                Result.Fingers == PreviewParams.Fingers &&
                Result.Finish == PreviewParams.Finish &&
                PreviewParams.EverIntitalized > 0)
                return;

            // EverIntitalized is set here so that the first call always renders, even if the
            // defaults happen to equal the initial PreviewParams.
            PreviewParams.EverIntitalized = 1;
            PreviewParams.SilkScreenColor = Result.SilkScreenColor;
            PreviewParams.SolderMaskColor = Result.SolderMaskColor;
            PreviewParams.InvertSilkScreen = 0;
            PreviewParams.Finish = Result.Finish;
            PreviewParams.Fingers = Result.Fingers;

            // The native callback returns a dynamic object whose "HBITMAP" entry holds a bitmap
            // handle; a zero handle clears the picture box.
            dynamic Image = CallBackToNativeCode(PreviewParams);


            System.IntPtr handle = (System.IntPtr)Image["HBITMAP"];

            if (handle.ToInt32() != 0)
                PreviewBox.Image = Bitmap.FromHbitmap(handle);
            else
                PreviewBox.Image = null;
        }

        /// <summary>
        /// Returns 0 while PanelHorizontally is visible, otherwise the height it frees.
        /// </summary>
        private int FigureOutPanelFlowHeightChange()
        {
            return PanelHorizontally.Visible ? 0 : PanelHorizontally.Height;
        }

        private int FigureOutPanelFlowHeight()
        {
            return PanelFlowNormalHeight - FigureOutPanelFlowHeightChange();
        }
        
        /// <summary>
        /// Subtracts the height of each hidden panel from DialogNormalHeight. For example, with
        /// normal 500, a hidden four-layer panel of 60 and a hidden PanelHorizontally of 30, the
        /// result is 500 - 60 - 30 = 410.
        /// </summary>
        private int FigureOutDialogHeight()
        {
            int deltaHeight = panelFourLayer.Visible ? 0 : panelFourLayer.Height;

            int panelFlowHeightChange = FigureOutPanelFlowHeightChange();

            return DialogNormalHeight - deltaHeight - panelFlowHeightChange;
        }

        /// <summary>
        /// Shows the panelization controls only for panelized routing types. The dialog is resized
        /// only when their visibility changes.
        /// </summary>
        private void UpdateRoutingUI()
        {
            bool usePanelized = IsPanelizationByDrasaVoSelected();

            bool resize = false;
            if ((usePanelized && PanelHorizontally.Visible == false) || (!usePanelized && PanelHorizontally.Visible == true))
                resize = true;

            // Visibility is set before the heights are computed, because both height helpers read
            // PanelHorizontally.Visible.
            LayoutLabel.Visible = usePanelized;
            PanelHorizontally.Visible = usePanelized;

            PanelVertically.Visible = usePanelized;
            labelPanelXY.Visible = usePanelized;

            if (resize)
            {
                Height = FigureOutDialogHeight();

                int prevHeight = PanelFlow.Height;
                PanelFlow.Height = FigureOutPanelFlowHeight();

                // Moving Top by the height difference keeps PanelFlow's bottom edge fixed.
                // Shrinking from 100 to 70 moves Top down by 30.
                PanelFlow.Top += (prevHeight - PanelFlow.Height);
            }
        }

        private uint GetDefaultSilkColorForMaterial()
        {
            return SilkScreenWhite;
        }

        /// <summary>
        /// Flex materials default to a yellow mask; all others default to green.
        /// </summary>
        private uint GetDefaultSolderMaskColorForMaterial()
        {
            if (IsFlexMaterialSelected())
                return SolderMaskYellow;
            else
                return SolderMaskGreen;
        }

        #region Capture combobox changes
        private void MaterialType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ProcessEventsProhibited)
                MaterialTypeChanged();
        }
        /// <summary>
        /// Refills the thickness combo only when the material maps to a different thickness set
        /// than ThicknessesSetName. The dependent combos are refreshed so they repaint for the new
        /// material.
        /// </summary>
        private void MaterialTypeChanged()
        {
            string set = GetMaterialThicknessSetName();
            if (set != ThicknessesSetName)
            {
                FillMaterialThicknessCombo();
                comboCopperWeight.Refresh();
                FinishingCombo.Refresh();
                SolderMaskColor.Refresh();
                SilkScreenColor.Refresh();
            }
            // Compatibility is fixed before the preview, so the preview reflects the corrected
            // selections.
            SelectCompatibleIfIncompatibleSelected();
            UpdatePreview();
        }
        private void Unit_Inch_CheckedChanged(object sender, EventArgs e)
        {
            if (!ProcessEventsProhibited)
                ProcessUnitsMightChange();
        }

        private void Unit_MM_CheckedChanged(object sender, EventArgs e)
        {
            if (!ProcessEventsProhibited)
                ProcessUnitsMightChange();
        }

        // Panelization layout is only visible when 'Pad to Pad' routing is selected
        private void Routing_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ProcessEventsProhibited)
                UpdateRoutingUI();
        }


        private void SolderMask_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        private void SilkScreen_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// The incompatibility correction runs first, so the silkscreen color update and the
        /// preview use the final mask color.
        /// </summary>
        private void SolderMaskColor_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ProcessEventsProhibited)
            {
                DisallowSelectingIncompatibleItem<uint>(SolderMaskColor);

                UpdateSilkScreenColorUI();
                UpdatePreview();
            }
        }

        private void SilkScreenColor_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ProcessEventsProhibited)
            {
                DisallowSelectingIncompatibleItem<uint>(SilkScreenColor);
                UpdatePreview();
            }
        }
        private void GoldPlating_Click(object sender, EventArgs e)
        {
            if (!ProcessEventsProhibited)
                UpdatePreview();
        }
        private void InvertSilkscreen_Click(object sender, EventArgs e)
        {
            if (!ProcessEventsProhibited)
                UpdatePreview();
        }
        #endregion

        #region Out combobox changes
        /// <summary>
        /// After the layer panel is updated, the thickness selection is checked again and replaced
        /// if it is no longer compatible.
        /// </summary>
        private void NumberOfLayers_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ProcessEventsProhibited)
            {
                UpdateLayers();
                SelectCompatibleIfIncompatibleSelected<double>(MaterialThickness);
            }
        }

        #region Handling ComboBox unavailabilities
        private void Routing_SelectedIndexChanged_1(object sender, EventArgs e)
        {
            if (!ProcessEventsProhibited)
            {
                DisallowSelectingIncompatibleItem<uint>(Routing);

                UpdateRoutingUI();
            }
        }

        private void FinishingCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ProcessEventsProhibited)
                DisallowSelectingIncompatibleItem<uint>(FinishingCombo);
        }

        /// <summary>
        /// Picks the first compatible item flagged as default or, if there is none, the first
        /// compatible item. It returns false and leaves the selection alone when no item is
        /// compatible.
        /// </summary>
        bool SelectDefault<T>(ComboBox combo)
        {
            object lastItem = null;
            foreach (object item in combo.Items)
            {
                DlgUtils.ComboBoxItem<T> parsedItem = (DlgUtils.ComboBoxItem<T>)item;

                if (IsCompatible(parsedItem.Flags))
                {
                    if (lastItem == null)
                        lastItem = item;

                    if (IsDefault(parsedItem.Flags))
                    {
                        lastItem = item;
                        break;
                    }
                }
            }
            if (lastItem != null)
            {
                // Events are suppressed around the assignment so the combo's SelectedIndexChanged
                // handler does not run again for this programmatic change.
                ProcessEventsProhibited = true;
                combo.SelectedItem = lastItem;
                ProcessEventsProhibited = false;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Corrects every spec combo in turn. Because SelectDefault suppresses events, a Routing
        /// change does not reach its handler, so UpdateRoutingUI is called here directly when
        /// Routing was replaced.
        /// </summary>
        private void SelectCompatibleIfIncompatibleSelected()
        {
            SelectCompatibleIfIncompatibleSelected<uint>(FinishingCombo);
            if (SelectCompatibleIfIncompatibleSelected<uint>(Routing))
                UpdateRoutingUI();

            SelectCompatibleIfIncompatibleSelected<uint>(GoldFingersCombo);
            SelectCompatibleIfIncompatibleSelected<uint>(SolderMaskColor);
            SelectCompatibleIfIncompatibleSelected<uint>(SilkScreenColor);
            SelectCompatibleIfIncompatibleSelected<double>(comboCopperWeight);
            SelectCompatibleIfIncompatibleSelected<double>(comboCopperWeightInner);
            SelectCompatibleIfIncompatibleSelected<double>(MaterialThickness);
        }
        private void ResetCombosColor()
        {
            foreach (ComboBox cmb in CombosChanged)
                cmb.BackColor = ComboColor;

            CombosChanged.Clear();
        }
        /// <summary>
        /// Runs once per highlight burst: it disables the timer, then restores the colors of all
        /// highlighted combos and empties the list.
        /// </summary>
        private void OnTimerResetCombos(Object source, System.Timers.ElapsedEventArgs e)
        {
            timerResetCombos.Enabled = false;

            ResetCombosColor();
        }
        /// <summary>
        /// Stopping the timer first restarts the countdown with each new highlight. The interval
        /// grows with the number of highlighted combos: one gives 2000 ms, three give 3000 ms.
        /// </summary>
        private void SetComboChangedHighlight(ComboBox combo)
        {
            timerResetCombos.Enabled = false;

            combo.BackColor = System.Drawing.Color.FromArgb(0x1E, 0xC2, 0x79);
            CombosChanged.Add(combo);

            timerResetCombos.Interval = 1500 + CombosChanged.Count * 500;
            timerResetCombos.Enabled = true;
        }
        /// <summary>
        /// Disabled combos are never changed. An empty or incompatible selection is replaced by
        /// SelectDefault. It returns true only when a replacement was made, and the highlight is
        /// applied only if the timer exists.
        /// </summary>
        private bool SelectCompatibleIfIncompatibleSelected<T>(ComboBox combo)
        {
            if (!combo.Enabled)
                return false;

            DlgUtils.ComboBoxItem<T> value = (DlgUtils.ComboBoxItem<T>)combo.SelectedItem;

            bool selectFirst = true;
            if (value != null)
                selectFirst = !IsCompatible(value.Flags);

            if (selectFirst)
            {
                bool selected = SelectDefault<T>(combo);

                if (selected && timerResetCombos != null)
                    SetComboChangedHighlight(combo);

                return selected;
            }
            return false;
        }
        private void DisallowSelectingIncompatibleItem<T>(ComboBox combo)
        {
            SelectCompatibleIfIncompatibleSelected<T>(combo);
        }
        #endregion

        private void GoldFingersCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ProcessEventsProhibited)
            {
                DisallowSelectingIncompatibleItem<uint>(GoldFingersCombo);

                UpdatePreview();
            }
        }
        /// <summary>
        /// Marks the link as visited and opens the help page in the browser through WebUtils.
        /// </summary>
        private void linklabelCustomShape_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.linklabelCustomShape.LinkVisited = true;

            WebUtils.gotoURL("https://www.boardhelp.example/help/editing", false);


        }

        /// <summary>
        /// Sends the "change-inner-net" command to native code; the return value is not used.
        /// </summary>
        private void linklabelChangeInnerNet_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            NewBoardSpecsDialog.CallBackParams PrmChangeCopyInnerNet = new NewBoardSpecsDialog.CallBackParams("change-inner-net","","",0);
            CallBackToNativeCode(PrmChangeCopyInnerNet);
        }
        #endregion
        #endregion
        private void NewBoardSpecsDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// The finishing combo is owner-drawn, so each item is painted according to its
        /// compatibility flags.
        /// </summary>
        private void FinishingCombo_DrawItem(object sender, DrawItemEventArgs e)
        {
            DrawItemAccordingToCompatibility<uint>(FinishingCombo, e);
        }

    }
}
