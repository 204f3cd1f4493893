/*
 * Fills the order billing form from the shared Data store when it loads. It picks which
 * payment-card tab to show, copies saved shipping, bill-to and card values into the controls, and
 * sets up each country's state field. The country TextChanged handlers are detached for the whole
 * fill and reattached last, so CountryChanged runs once per country after every field is set.
 * SetDynamicData and UpdateUI run only after all controls hold their loaded values.
 */
using FGLOBAL;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Security.Cryptography;
using System.Windows.Forms;


namespace CYREDEX
{
    public partial class OrderBillingInfo : Form
    {
        private void OrderBillingInfo_Load(object sender, EventArgs e)
        {
            // These are unhooked before any Text is set. The reattach at the end must stay last,
            // or loading Country and BillToCountry would fire the handlers mid-fill.
            Country.TextChanged -= Country_TextChanged;
            BillToCountry.TextChanged -= BillToCountry_TextChanged;
            SetPlaceholders();
            SetTooltips();
            DlgUtils.InitComboBox(Country, Data["Countries"]);
            DlgUtils.InitComboBox(BillToCountry, Data["Countries"]);            
            // For web card entry, the in-form card tab is removed and card fields are blanked;
            // otherwise the web-instructions tab goes.
            if ((int)Data["CCEnteredOnWeb"] > 0)
            {                
                tabctrlPaymentMethod.TabPages.Remove(tabCC);
                textBoxCCOnWebInstructions.Text = "At the end of the ordering process, you will be redirected to our website to securely enter your payment card details.";
                CardNumber.Text = "";
                NameOnCard.Text = "";
            }
            else
                tabctrlPaymentMethod.TabPages.Remove(tabCCExt);

            ContactUs = Data["ContactUsURL"];
            TermsOfUse = Data["TermsOfUseURL"];
            PreOrderChecklist = Data["PerOrderCheckListURL"];
            AppTitle = Data["AppTitle"];

            DlgUtils.AppTitle = AppTitle;

            // Saved card name and number are restored only for in-form entry, so they stay empty
            // in web mode.
            if ((int)Data["CCEnteredOnWeb"] <= 0)
            {
                NameOnCard.Text = Data["NameOnCard"];
                CardNumber.Text = Data["CardNumber"];
            }
            Month.Text = Data["Month"];
            Year.Text = Data["Year"];
            CVV.Text = Data["CVV"];
            Address.Text = Data["Address"];
            City.Text = Data["City"];
            State.Text = Data["State"];
            Zip.Text = Data["Zip"];
            Country.Text = Data["Country"];
            Company.Text = Data["Company"];
            Phone.Text = Data["Phone"];
            Email.Text = Data["Email"];
            FunctionOfPart.Text = Data["FOP"];
            PurchaseOrderNumber.Text = Data["PON"];
            Comments.Text = Data["Comments"];
            FirstName.Text = Data["FirstName"];
            LastName.Text = Data["LastName"];
            BillToAddress.Text = Data["BillToAddress"];
            BillToCity.Text = Data["BillToCity"];
            BillToState.Text = Data["BillToState"];
            BillToZip.Text = Data["BillToZip"];
            BillToCountry.Text = Data["BillToCountry"];
            BillToFirstName.Text = Data["BillToFirstName"];
            BillToLastName.Text = Data["BillToLastName"];

            // These calls are made directly because the handlers are detached.
            CountryChanged(Country, State);
            CountryChanged(BillToCountry, BillToState);

            RememberCC.Checked = Data["SaveCCNumber"] > 0;
            OurAddress = Data["OurAddress"];
            DifferentBillingAddress.Checked = Data["SeparateBillToAddress"] > 0;
            // If neither flag is above zero, the tab control keeps its current selection.
            if (Data["PaymentMethodCC"] > 0)
                tabctrlPaymentMethod.SelectedIndex = 0;
            else if (Data["PaymentMethodCheck"] > 0)
                tabctrlPaymentMethod.SelectedIndex = 1;
            // Bill-to fields copy the length limits of the matching shipping fields.
            BillToAddress.MaxLength = Address.MaxLength;
            BillToCity.MaxLength = City.MaxLength;
            BillToState.MaxLength = State.MaxLength;
            BillToZip.MaxLength = Zip.MaxLength;
            BillToCountry.MaxLength = Country.MaxLength;
            BillToFirstName.MaxLength = FirstName.MaxLength;
            BillToLastName.MaxLength = LastName.MaxLength;
            SetDynamicData();
            UpdateUI();            
            Country.TextChanged += Country_TextChanged;
            BillToCountry.TextChanged += BillToCountry_TextChanged;
        }
    }
}
