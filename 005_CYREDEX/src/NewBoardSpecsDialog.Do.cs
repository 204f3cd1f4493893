/*
 * Loads board-spec settings from a JSON string into the dialog, shows it modally, and hands back
 * the user's choices as JSON. Do deserializes the input into Data and passes it through
 * FixDataForLatestUI. It then copies text values, unit labels, combo lists and numeric enum codes
 * into controls and fields before ShowDialog. After the dialog closes, ReadBoardWidthAndHeight
 * runs and Result is serialized into jsonResult. The method reaches its only return with 0
 * whatever the dialog result was.
 */
using System;
using System.CodeDom;
using System.Windows.Forms;
using FGLOBAL;

namespace CYREDEX
{
    public partial class NewBoardSpecsDialog : Form
    {
        public int Do(string jsonData, ref string jsonResult, IntPtr CallBack, TNetDialogCallbackDelegate CallBackDelegate)
        {
            FGLOBAL.MiscUtils.SetUSACulture();

            // The field CallBack receives the delegate, while CallBackFunction receives the IntPtr
            // parameter of the same name.
            this.CallBack = CallBackDelegate;
            CallBackFunction = CallBack;

            Data = JSON.DeserializeObject(jsonData);

            // Runs after deserialization and before any key is read, so every control below is
            // filled from the adjusted Data.
            FixDataForLatestUI();

            BoardWidth.Text = Data["BoardWidth"];
            BoardHeight.Text = Data["BoardHeight"];
            CurrentUnits = Data["Unit"];

            Unit_Inch.Text = Data["Unit_in"];
            Unit_MM.Text = Data["Unit_mm"];

            // Any value above zero turns the test mode on; zero or a negative value leaves it off.
            RunTest = Data["RunTest"] > 0;

            // Called only after CurrentUnits and both unit labels have been assigned.
            SelectUnits();

            DlgUtils.InitComboBoxData<int>(NumberOfLayers, Data["Layers"]);
            DlgUtils.InitComboBoxData(MaterialType, Data["MaterialTypes"], "(specify below)");
            DlgUtils.InitComboBoxData<double>(comboCopperWeight, Data["CopperWeights"]);
            DlgUtils.InitComboBoxData<double>(comboCopperWeightInner, Data["CopperWeightsInner"]);
            DlgUtils.InitComboBoxData(Routing, Data["RoutingTypes"]);
            DlgUtils.InitComboBoxData(SolderMask, Data["SolderMasks"]);
            DlgUtils.InitComboBoxData(SilkScreen, Data["SilkScreens"]);
            DlgUtils.InitComboBoxData(SolderMaskColor, Data["SolderMaskColors"]);
            DlgUtils.InitComboBoxData(SilkScreenColor, Data["SilkScreenColors"]);
            DlgUtils.InitComboBoxData(FinishingCombo, Data["Finishings"]);
            DlgUtils.InitComboBoxData(GoldFingersCombo, Data["FingerTypes"]);

            PanelHorizontally.PlaceHolderText = "Horizontally";
            PanelVertically.PlaceHolderText = "Vertically";

            Enums_UNDEFINED = (uint)Data["enums_UNDEFINED"];

            SolderMaskNone = Data["SolderMaskNone"];
            SolderMaskTop = Data["SolderMaskTop"];
            SolderMaskBottom = Data["SolderMaskBottom"];
            SolderMaskBoth = Data["SolderMaskBoth"];

            SilkScreenNone = Data["SilkScreenNone"];
            SilkScreenTop = Data["SilkScreenTop"];
            SilkScreenBottom = Data["SilkScreenBottom"];
            SilkScreenBoth = Data["SilkScreenBoth"];

            // A panel count of zero or less leaves the matching text box untouched, so it shows
            // only its placeholder text.
            int panelX = (int)Data["PanelHorizontally"];
            int panelY = (int)Data["PanelVertically"];
            if (panelX > 0) PanelHorizontally.Text = panelX.ToString();
            if (panelY > 0) PanelVertically.Text = panelY.ToString();
            int differentDesigns = (int)Data["DifferentDesign"];
            // Values of zero or below, such as 0 or -2, are shown as 1.
            if (!(differentDesigns > 0)) differentDesigns = 1;
            textboxDifferentDesigns.Text = differentDesigns.ToString();
            FourLayerClearance.Text = Data["InnerLayerClearance"];
            DefaultInnerLayerClearance = (double)Data["DefaultInnerLayerClearance"];
            FlexSolderMaskColors = Data["FlexSolderMaskColors"];
            FourLayerNote.Text = Data["FOUR_LAYER_BOARD_NOTE"];
            MaterialThicknessNA = (double)Data["MaterialThicknessNA"];
            SolderMaskYellow = (uint)Data["SolderMaskYellow"];
            SolderMaskGreen = (uint)Data["SolderMaskGreen"];
            SolderMaskColorNone = (uint)Data["SolderMaskColorNone"];
            SilkScreenWhite = (uint)Data["SilkScreenWhite"];
            SilkScreenColorNone = (uint)Data["SilkScreenColorNone"];

            FinishDefault = (uint)Data["Finishing"];
            SolderMaskColorDefault = (uint)Data["SolderMaskColor"];

            pDocument = (uint)Data["Document"];

            // Blocks until the dialog closes; the returned DialogResult is not checked.
            ShowDialog();

            // Called after the dialog closes and before Result is serialized.
            ReadBoardWidthAndHeight();

            jsonResult = JSON.Serialize(Result);

            return 0;
        }
    } // class
}
