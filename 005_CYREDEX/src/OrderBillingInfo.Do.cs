/*
 * Shows the billing form modally for JSON input and returns the edited values as JSON, noting
 * whether the address changed.
 */
using System.Windows.Forms;
using System.Web.Script.Serialization;

namespace CYREDEX
{
    public partial class OrderBillingInfo : Form
    {
        public int Do(string jsonData, ref string jsonResult)
        {
            var serializer = new JavaScriptSerializer();
            Data = serializer.DeserializeObject(jsonData);
            DialogResult dlgResult = ShowDialog();
            Output.Success = (dlgResult == DialogResult.OK) ? 1 : 0;
            // Controls are read into Output even after cancel, so callers should check Success.
            SetDataFromControls();
            // One differing field among the five marks the address changed.
            Output.AddressChanged = !IsEqualAddrItem(Data["Country"], Output.Country) || !IsEqualAddrItem(Data["Address"], Output.Address) || !IsEqualAddrItem(Data["City"], Output.City) || !IsEqualAddrItem(Data["State"], Output.State) || !IsEqualAddrItem(Data["Zip"], Output.Zip);
            jsonResult = serializer.Serialize(Output);
            return 0;
        }
    }
}
