/*
 * Loads the board-spec dialog's controls from the Data dictionary, then adjusts labels,
 * editability and tooltips depending on whether pDocument is zero. Refresh routines run last and a
 * one-shot timer is created. ProcessEventsProhibited stays true while the stored values are
 * selected and is cleared before the mode-dependent settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FGLOBAL;

namespace CYREDEX
{
    public partial class NewBoardSpecsDialog : Form
    {
        private void NewBoardSpecsDialog_Load(object sender, EventArgs e)
        {
            ProcessEventsProhibited = true;

            // Heights are captured at load, before the Update calls at the end of this method run.
            PanelFlowNormalHeight = PanelFlow.Height;
            DialogNormalHeight = Height;

            DlgUtils.SelectItemByData(Routing, (uint)Data["TypeOfRouting"]);

            DlgUtils.SelectItemByData(NumberOfLayers, (int)Data["NumberOfLayers"]);
            DlgUtils.SelectItemByData(comboCopperWeight, (double)Data["CopperWeight"]);
            DlgUtils.SelectItemByData(comboCopperWeightInner, (double)Data["CopperWeightInner"]);

            DlgUtils.SelectItemByData(MaterialType, (uint)Data["MaterialType"]);
            // The thickness list is filled after the material type is selected and before the
            // stored thickness is selected in it, so the selection searches the refreshed items.
            FillMaterialThicknessCombo();
            double Thickness = (double)Data["MaterialThickness"];
            DlgUtils.SelectItemByData(MaterialThickness, Thickness);

            DlgUtils.SelectItemByData(SolderMask, (uint)Data["SolderMask"]);
            // Solder mask color and finish start from their defaults rather than from Data.
            DlgUtils.SelectItemByData(SolderMaskColor, SolderMaskColorDefault);
            DlgUtils.SelectItemByData(SilkScreenColor, (uint)Data["SilkScreenColor"]);

            DlgUtils.SelectItemByData(FinishingCombo, FinishDefault);
            DlgUtils.SelectItemByData(GoldFingersCombo, (uint)Data["Fingers"]);

            // Silk screen is initialised from both its own value and the solder mask value.
            InitSilkScreenCombo(Data["SilkScreen"], Data["SolderMask"]);

            ComboColor = FinishingCombo.BackColor;

            textboxSpecialComments.Text = Data["Comments"];

            ProcessEventsProhibited = false;
            // A nonzero pDocument shows the inner-net link and labels the button "OK"; zero labels
            // it "Start".
            linklabelChangeInnerNet.Visible = pDocument != 0;

            StartButton.Text = (pDocument == 0) ? "Start" : "OK";

            UnitLabel.Text = CurrentUnits;

            // The thickness combo stays disabled when no thickness set name is returned, that is,
            // when the name is an empty string.
            MaterialThickness.Enabled = GetMaterialThicknessSetName() != "";
            ShowHideTextInDependentCombo<double>(MaterialThickness, ref SavedThickness, "");

            // With a nonzero pDocument the size boxes are read-only, and their tooltip points to
            // the drawing tools; otherwise the tooltip is empty.
            BoardWidth.ReadOnly = (pDocument != 0);
            BoardHeight.ReadOnly = BoardWidth.ReadOnly;

            string Message = (pDocument != 0)?  "To change the size of a custom-shaped board, use the drawing tools." : "";
            toolTips.SetToolTip(BoardWidth, Message);
            toolTips.SetToolTip(BoardHeight, Message);
            toolTips.SetToolTip(NumberOfLayers, "The number of copper layers. Two layers (top and bottom) is most common and sufficient for most circuit boards.");
            toolTips.SetToolTip(SolderMask, "Which layers will have a solder mask.");

            toolTips.SetToolTip(comboCopperWeight, "Thickness of copper. More than 1 oz/ft^2 is normally only used for high-current applications.");
            toolTips.SetToolTip(MaterialThickness, "Thickness of the board.");
            toolTips.SetToolTip(MaterialType, "The composition of the board. If you choose a material other than the default, clarify your requirements under Comments.");

            toolTips.SetToolTip(SolderMaskColor, "Color of the solder mask. Select None to disable solder maks.");
            toolTips.SetToolTip(SilkScreenColor, "Color of the printed silk screen layer. Select None to disable silks creen.");
            toolTips.SetToolTip(textboxDifferentDesigns, "How many different designs (circuits) in your file.");
            toolTips.SetToolTip(textboxSpecialComments, "Allows to specify any additional requirements such as a special type of board material or thickness, special routing instructions, etc.");
            toolTips.SetToolTip(FinishingCombo, "Copper surface cover.");
            toolTips.SetToolTip(GoldFingersCombo, "Indicate if to hard gold plate fingers - only for board with fingers.");
            toolTips.SetToolTip(Routing, "Indicate individual boards or panelization. In case there are multiple projects on one board, choose 'Panel by Customer'.");

            UpdateSilkScreenColorUI();
            UpdateRoutingUI();
            UpdateLayers();
            UpdatePreview();

            // The 2000 ms timer fires once per start because AutoReset is false, and it is left
            // stopped here. System.Timers.Timer raises Elapsed on a thread-pool thread, since no
            // SynchronizingObject is set.
            timerResetCombos = new System.Timers.Timer(2 * 1000);
            timerResetCombos.Elapsed += OnTimerResetCombos;
            timerResetCombos.AutoReset = false;
            timerResetCombos.Enabled = false;
        }
    }
}
