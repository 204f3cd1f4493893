/*
 * Collects printed-board specifications in a Windows Forms dialog and checks them with a native
 * host that it reaches through a callback delegate. Every host request goes through
 * CallBackToNativeCode. That method stamps the document handle on a CallBackParams, sends it as
 * JSON and parses the JSON reply into a dynamic dictionary. The validators read text boxes and
 * report errors through DlgUtils under a title they set first. They can also ask the host whether
 * a value is too small or too large in the current units. Switching units validates width, height
 * and clearance before converting them through the host and committing CurrentUnits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using System.Web.Script.Serialization;

namespace CYREDEX
{
    public partial class NewBoardSpecsDialog : Form
    {
        DialogData Result;

        private System.Timers.Timer timerResetCombos = null;

        const string LowestCostMark = "(Lowest Cost)";
        dynamic Data;
        /// <summary>
        /// Clearance used when the inner clearance box is hidden and its text does not parse; it is
        /// converted with empty source units.
        /// </summary>
        double DefaultInnerLayerClearance;
        dynamic FlexSolderMaskColors;
        double MaterialThicknessNA = 0;
        const string SPECIFY_IN_NOTES = "specifyinnotes";

        public NewBoardSpecsDialog()
        {
            Result = new DialogData();
            JSON = new JavaScriptSerializer();
            // Preview request built once, with "image" as its first argument and no units or
            // value.
            PreviewParams = new CallBackParams("image", "", "", 0.0);
            ProcessEventsProhibited = false;
            InitializeComponent();
        }

        JavaScriptSerializer JSON;
        CallBackParams PreviewParams;

        /// <summary>
        /// Round-trips a request to the host. The document handle is written into the caller's
        /// Params, the object is serialized, and the JSON goes to the CallBack delegate along with
        /// CallBackFunction. The returned string is parsed with DeserializeObject, so callers index
        /// the reply by key, as in Result["Value"].
        /// </summary>
        object CallBackToNativeCode(CallBackParams Params)
        {
            Params.Document = pDocument;
            string ParamsJSON = CallBack(JSON.Serialize(Params), CallBackFunction);
            return JSON.DeserializeObject(ParamsJSON);
        }

        /// <summary>
        /// Parses the box as a double using the current culture. If parsing throws, Value stays -1,
        /// the number error is shown on that box and false is returned. With CheckForMiniMax set,
        /// the low check runs before the high one, so a value failing both is reported as too low.
        /// </summary>
        bool GetValueWithValidate(out double Value, TextBox text, bool CheckForMiniMax)
        {
            Value = -1;
            try
            {
                Value = double.Parse(text.Text);
            }
            catch
            {
                DlgUtils.ErrorOut("Please enter a correct number", text);
                return false;
            }

            if (!CheckForMiniMax) return true;
            if (IsDimension("small", Value))
            {
                DlgUtils.ErrorOut("Value is too low", text);
                return false;
            }
            if (IsDimension("large", Value))
            {
                DlgUtils.ErrorOut("Value is too high", text);
                return false;
            }

            return true;
        }

        bool IsDimension(string small_or_large, double dValue)
        {
            // Sends small_or_large as the request kind, together with CurrentUnits and the value;
            // a positive "result" in the reply means the value is past that bound.
            dynamic Result = CallBackToNativeCode(new CallBackParams(small_or_large, CurrentUnits, "", dValue));
            return Result["result"] > 0;
        }

        bool GetPanelDimensionWithValidate(TextBox CountTextBox, string Title, out int Count)
        {
            DlgUtils.MsgTitle = Title;
            // Data must already be loaded, since the limit is read before the box is parsed.
            int MaxBoardsInPanel = Data["MaxPanelDim"];

            Count = 0;

            try
            {
                Count = Convert.ToInt32(CountTextBox.Text);
            }
            catch
            {
                DlgUtils.ErrorOut("Please enter a correct number of boards in panel.", CountTextBox);
                return false;
            }

            // With MaxPanelDim 10, "0" and "11" fail with the range message, while "abc" or an
            // empty box fails in Convert.ToInt32 with the number message and leaves Count 0.
            if (Count < 1 || Count > MaxBoardsInPanel)
            {
                DlgUtils.ErrorOut(string.Format("Number of boards must be between 1 and {0}", MaxBoardsInPanel), CountTextBox);
                return false;
            }

            return true;
        }

        bool GetPanelLayoutWithValidate(out int PanelHorizontallyCount, out int PanelVerticallyCount)
        {
            PanelHorizontallyCount = PanelVerticallyCount = 0;

            // When either count box is disabled or hidden, no panel layout applies, so success is
            // returned with both counts 0.
            if (!PanelHorizontally.Enabled || !PanelVertically.Enabled || !PanelHorizontally.Visible || !PanelVertically.Visible)
                return true;

            // Horizontal is checked first; if it fails, the vertical box is not read and its count
            // stays 0.
            if (!GetPanelDimensionWithValidate(PanelHorizontally, "Panel Layout - Horizontally", out PanelHorizontallyCount)) return false;
            if (!GetPanelDimensionWithValidate(PanelVertically, "Panel Layout - Vertically", out PanelVerticallyCount)) return false;

            return true;
        }

        /// <summary>
        /// Silent parse of the clearance box that shows no message, only false with dClearance -1;
        /// ProcessUnitsMightChange relies on this to fall back to the default clearance.
        /// </summary>
        bool GetInnerLayerClearance(out double dClearance)
        {
            dClearance = -1;
            DlgUtils.MsgTitle = "Width of Clearance";

            try
            {
                dClearance = Convert.ToDouble(FourLayerClearance.Text);
            }
            catch
            {
                return false;
            }

            return true;
        }

        bool GetInnerLayerClearanceWithValidate(out double dClearance, bool CheckForMiniMax)
        {
            DlgUtils.MsgTitle = "Width of Clearance";

            if (!GetInnerLayerClearance(out dClearance))
            {
                DlgUtils.ErrorOut("Please enter a correct inner layer clearance", FourLayerClearance);
                return false;
            }

            if (!CheckForMiniMax) return true;

            // The clearance uses its own request kinds, so its bounds come from the host
            // separately from the board size bounds.
            if (IsDimension("small-clearance", dClearance))
            {
                DlgUtils.ErrorOut("Value is too low", FourLayerClearance);
                return false;
            }

            if (IsDimension("large-clearance", dClearance))
            {
                DlgUtils.ErrorOut("Value is too high", FourLayerClearance);
                return false;
            }

            return true;
        }

        bool GetWidthAndHeightWithValidate(out double dWidth, out double dHeight, bool CheckForMiniMax)
        {
            // Width is validated before height; if width fails, height is not read and dHeight
            // stays -1.
            dWidth = dHeight = -1;

            DlgUtils.MsgTitle = "Board Width";
            if (!GetValueWithValidate(out dWidth, BoardWidth, CheckForMiniMax)) {
                return false;
            }

            DlgUtils.MsgTitle = "Board Height";
            if (!GetValueWithValidate(out dHeight, BoardHeight, CheckForMiniMax)) {
                return false;
            }

            return true;
        }

        void ProcessUnitsMightChange()
        {
            RadioButton Sender = Unit_MM.Checked ? Unit_MM : Unit_Inch;
            // The checked button's text is the new unit name, and nothing happens when it already
            // equals CurrentUnits.
            if (Sender.Text == CurrentUnits) return;

            string NewUnits = Sender.Text;

            double width = -1, height = -1, clearance = -1;
            // Range checks are off because only a parseable number is needed for conversion; on
            // failure the radio buttons go back to CurrentUnits and no field has been changed yet.
            if (!GetWidthAndHeightWithValidate(out width, out height, false))
            {
                SelectUnits();
                return;
            }

            // A visible clearance field must hold a number, otherwise the switch is undone just as
            // for a bad width.
            if (panelFourLayer.Visible)
            {
                if (!GetInnerLayerClearanceWithValidate(out clearance, false))
                {
                    SelectUnits();
                    return;
                }

                dynamic Result = CallBackToNativeCode(new CallBackParams("convert", CurrentUnits, NewUnits, clearance));
                FourLayerClearance.Text = Result["Value"];
            }
            else
            {
                // For a hidden clearance field, its text is converted if it parses, otherwise the
                // default clearance is converted and written in, so the field holds a value in the
                // new units either way.
                if (GetInnerLayerClearance(out clearance))
                {
                    dynamic Result = CallBackToNativeCode(new CallBackParams("convert", CurrentUnits, NewUnits, clearance));
                    FourLayerClearance.Text = Result["Value"];
                }
                else
                {
                    dynamic Result = CallBackToNativeCode(new CallBackParams("convert", "", NewUnits, DefaultInnerLayerClearance));
                    FourLayerClearance.Text = Result["Value"];
                }
            }

            {
                // Width and height were parsed before any field was written, so these conversions
                // cannot hit a parse failure midway.
                dynamic Result = CallBackToNativeCode(new CallBackParams("convert", CurrentUnits, NewUnits, width));
                BoardWidth.Text = Result["Value"];
            }

            {
                dynamic Result = CallBackToNativeCode(new CallBackParams("convert", CurrentUnits, NewUnits, height));
                BoardHeight.Text = Result["Value"];
            }

            // commit units
            CurrentUnits = Sender.Text;
            UnitLabel.Text = CurrentUnits;
        }

        void ReadBoardWidthAndHeight()
        {
        }

        /// <summary>
        /// Sets the radio buttons to match CurrentUnits. The CheckedChanged handlers are detached
        /// while Checked is set, so these assignments raise nothing into them, and they are
        /// re-attached afterwards. If CurrentUnits equals the inch button's text, inch is checked;
        /// any other value checks the mm button.
        /// </summary>
        void SelectUnits()
        {
            Unit_Inch.CheckedChanged -= new EventHandler(Unit_Inch_CheckedChanged);
            Unit_MM.CheckedChanged -= new EventHandler(Unit_MM_CheckedChanged);
            Unit_Inch.Checked = CurrentUnits == Unit_Inch.Text;
            Unit_MM.Checked = !Unit_Inch.Checked;
            Unit_Inch.CheckedChanged += new EventHandler(Unit_Inch_CheckedChanged);
            Unit_MM.CheckedChanged += new EventHandler(Unit_MM_CheckedChanged);
        }

        Color ComboColor = Color.Red;
        /// <summary>
        /// Units that the numeric fields are expressed in; compared with radio button text, sent
        /// with every range check and conversion, and changed only at the end of
        /// ProcessUnitsMightChange so every conversion uses the old units as source.
        /// </summary>
        string CurrentUnits = "";
        String SavedSilkColor = "";
        String SavedThickness = "";
        String ThicknessesSetName = "";

        List<ComboBox> CombosChanged = new List<ComboBox>();

        uint Enums_UNDEFINED;

        int SolderMaskNone;
        int SolderMaskTop;
        int SolderMaskBottom;
        int SolderMaskBoth;

        int SilkScreenNone;
        int SilkScreenBottom;
        int SilkScreenBoth;
        int SilkScreenTop;

        uint SolderMaskYellow;
        uint SolderMaskGreen;
        uint SilkScreenWhite;
        uint SilkScreenColorNone;
        uint SolderMaskColorNone;
        uint SolderMaskColorDefault;
        uint FinishDefault;

        int PanelFlowNormalHeight;
        int DialogNormalHeight;

        bool ProcessEventsProhibited;

        /// <summary>
        /// Host callback, its function pointer and document handle; CallBackToNativeCode passes the
        /// first two on every call and copies pDocument into every request.
        /// </summary>
        TNetDialogCallbackDelegate CallBack = null;
        IntPtr CallBackFunction = IntPtr.Zero;
        uint pDocument = 0;

        bool RunTest = false;

        private IContainer components = null;

        private PictureBox Logo;
        private Label label1;
        private Label label2;
        private TextBox BoardWidth;
        private TextBox BoardHeight;
        private RadioButton Unit_Inch;
        private RadioButton Unit_MM;
        private Label label3;
        private ComboBox NumberOfLayers;
        private Label label4;
        private ComboBox comboCopperWeight;
        private Panel PanelFlow;
        private PlaceHolderTextBox PanelVertically;
        private PlaceHolderTextBox PanelHorizontally;
        private Label LayoutLabel;
        private ComboBox Routing;
        private Label label7;
        private ComboBox MaterialType;
        private Label label6;
        private ComboBox MaterialThickness;
        private Label labelMaterialThickness;
        private Panel panelFourLayer;
        private TextBox FourLayerNote;
        private Label UnitLabel;
        private TextBox FourLayerClearance;
        private Label label12;
        private Panel DifferentDesign;
        private Button StartButton;
        private ComboBox SilkScreenColor;
        private ComboBox SolderMaskColor;
        private ComboBox SilkScreen;
        private ComboBox SolderMask;
        private Label label11;
        private Label label10;
        private Label label9;
        private Label label8;
        private PictureBox PreviewBox;
        private ComboBox FinishingCombo;
        private Label label13;
        private ComboBox GoldFingersCombo;
        private Label label14;
        private Label label15;
        private ComboBox comboCopperWeightInner;
        private LinkLabel linklabelCustomShape;
        private LinkLabel linklabelChangeInnerNet;
        private Label labelPanelXY;
        private Label labelCommentsHeader;
        private TextBox textboxSpecialComments;
        private Label label16;
        private ToolTip toolTips;
        private PlaceHolderTextBox textboxDifferentDesigns;
        private Label label5;
    }
}
