using System;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using Microsoft.CSharp.RuntimeBinder;

namespace CYREDEX
{
    public partial class NewBoardSpecsDialog : Form
    {
		private void FixDataForLatestUI()
		{
			string comments = "";
			if ( Data["SolderMask"]==Data["SolderMaskBottom"])
			{
				Data["SolderMask"] = Data["SolderMaskBoth"];
				comments += "No top solder mask. ";
			}
			else
			{
				if (Data["SolderMask"] == Data["SolderMaskTop"])
				{
					Data["SolderMask"] = Data["SolderMaskBoth"];
					comments += "No bottom solder mask. ";
				}
			}
			if (Data["SilkScreen"] == Data["SilkScreenBottom"])
			{
				Data["SilkScreen"] = Data["SilkScreenBoth"];
				comments += "No top silk screen.";
			}
			else
			{
				if (Data["SilkScreen"] == Data["SilkScreenTop"])
				{
					Data["SilkScreen"] = Data["SilkScreenBoth"];
					comments += "No bottom silk screen.";
				}
			}
			if (comments != "")
			{
				string cmt = Data["Comments"];
				if (cmt.Trim() != "") cmt += "\r\n";
				cmt += comments;
				Data["Comments"] = cmt;
			}
	    }
	}
}
