using System.Windows.Forms;         //  pro Form

namespace CYREDEX
{
    public partial class NewBoardSpecsDialog : Form
    {
        /// <summary>
        /// Holds the values the dialog returns. Every numeric field starts at 0 except
        /// DifferentDesign.
        /// </summary>
        public class DialogData
        {
            //return values
            public int Success { get; set; } = 0;
            public double BoardWidth { get; set; } = 0;      //BOARD WIDTH
            public double BoardHeight { get; set; } = 0;     //BOARD HEIGHT
            public int NumberOfLayers { get; set; } = 0;           //# OF LAYERS
            public double CopperWeight { get; set; } = 0;       //OUTER COPPER WEIGHT
            public double CopperWeightInner { get; set; } = 0;  //INNER COPPER WEIGHT
            public double MaterialThickness { get; set; } = 0;  //finished MATERIAL THICKNESS DESIRED
            public double InnerLayerClearance { get; set; } = 0; //inner layer clearance
            public uint MaterialType { get; set; } = 0;            //ID of MATERIAL FOR LAMINATION
            public uint SolderMask { get; set; } = 0;              //Is solder mask used top and/or bottom
            public uint SilkScreen { get; set; } = 0;              //Is SilkScreen used top and/or bottom
            public uint SolderMaskColor { get; set; } = 0;         //ID of SOLDER MASK Color
            public uint SilkScreenColor { get; set; } = 0;         //ID of SilkScreen color
            public uint Finish { get; set; } = 0;                      //ID of finish
            public uint Fingers { get; set; } = 0;                      //ID of fingers
            public int InvertSilkScreen { get; set; } = 0;          //is silk screen inverted
            public uint Routing { get; set; } = 0;                           //Tooling/routing
            public int PanelVertically { get; set; } = 0;           //Panel vertically
            public int PanelHorizontally { get; set; } = 0;         //Panel horizontally
            /// <summary>
            /// Unlike every other numeric field here, this one starts at 1 rather than 0.
            /// </summary>
            public int DifferentDesign { get; set; } = 1;

            /// <summary>
            /// Text fields start as empty strings, not null, so a fresh instance can be read
            /// without a null check.
            /// </summary>
            public string Unit { get; set; } = "";                           //MILIMETERS or INCHES
            public string Comments { get; set; } = "";             //Optional comments for card manufacture
            public string TestFailReason { get; set; } = "";         //Reason for testing failed
        }

        /// <summary>
        /// Parameters of a unit-conversion callback message. It repeats the colour, finish and
        /// fingers IDs also held in DialogData.
        /// </summary>
        public class CallBackParams
        {
            public string cmd { get; set; } = "";
            public double Value { get; set; } = 0;
            public string units_from { get; set; } = "";          // from
            public string units_to { get; set; } = "";            // to
            public uint SolderMaskColor { get; set; } = 0;                             //ID of SOLDER MASK Color
            public uint SilkScreenColor { get; set; } = 0;         //ID of SilkScreen color
            public int InvertSilkScreen { get; set; } = 0;                           //is silk screen inverted
            public int EverIntitalized { get; set; } = 0;
            public uint Finish { get; set; } = 0;                         //ID of finish
            public uint Fingers { get; set; } = 0;                         //ID of fingers
            public uint Document { get; set; } = 0;
            /// <summary>
            /// Every argument is optional, so new CallBackParams() matches the property defaults.
            /// The colour, finish, fingers, Document and EverIntitalized members are never set here
            /// and stay 0 until assigned.
            /// </summary>
            public CallBackParams(string cmd = "", string units_from = "", string units_to = "", double Value = 0)
            {
                this.cmd = cmd;
                this.units_from = units_from;
                this.units_to = units_to;
                this.Value = Value;
            }

        };
    }
}
