/*
 * Reads a thickness-set name from the selected material type's flags and uses it to fill the
 * thickness combo box. FillMaterialThicknessCombo calls the parameterless getter, which reads the
 * selection and defers to the regex overload.
 */
using System;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using System.Windows.Forms;

namespace CYREDEX {
    public partial class NewBoardSpecsDialog : Form
    {
        /// <summary>
        /// Returns the trimmed text of the first "#thickset(...)" tag, or "" if there is none; the
        /// lazy match stops at the first ")", so "#thickset( A ) #thickset(B)" yields "A".
        /// </summary>
        public string GetMaterialThicknessSetName(DlgUtils.ComboBoxItem<uint> MatType)
        {
          System.Text.RegularExpressions.Regex thicksetTag =
            new System.Text.RegularExpressions.Regex(@"#thickset\((.+?)\)");
          System.Text.RegularExpressions.MatchCollection thicksetMatches = 
            thicksetTag.Matches(MatType.Flags);
          if (thicksetMatches.Count > 0)
            return thicksetMatches[0].Groups[1].Value.Trim();
          else
            return "";
        }
      
        public string GetMaterialThicknessSetName()
        {
          var MatType = (DlgUtils.ComboBoxItem<uint>)MaterialType.SelectedItem;
          if (MatType == null)
            return "";
          else {
            string result = GetMaterialThicknessSetName(MatType);
            // A name equal to SPECIFY_IN_NOTES once lowercased counts as no set.
            if (result.ToLower() == SPECIFY_IN_NOTES)
              result = "";
            return result;
          }
        }
        
        public void FillMaterialThicknessCombo() {
          ThicknessesSetName = GetMaterialThicknessSetName();
          MaterialThickness.Items.Clear();
          if (ThicknessesSetName != "")
            DlgUtils.InitComboBoxData<double>(MaterialThickness, Data["BrdThicknesses"][ThicknessesSetName]);
          // With no set name the combo stays cleared and disabled.
          MaterialThickness.Enabled = (ThicknessesSetName != "");
        }
        
        public double GetTESTNUM() {
          return 9000000000;
        }
    }
}
