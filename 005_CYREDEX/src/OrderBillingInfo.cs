/*
 * Collects an order's payment method, shipping address, optional separate billing address and
 * terms agreement in a tabbed form, then turns them into a DialogData record. The constructor
 * groups the main text boxes in TextBoxes so they can be styled together, and the placeholder text
 * set in SetPlaceholders is later reused as tooltip text by SetTooltips. ValidateData runs the
 * payment, shipping and billing validators in turn and returns false at the first failed check.
 * SetDataFromControls then copies every control into Output and rewrites two-digit years as
 * four-digit ones. The validators share the static DlgUtils.MsgTitle, and each sets it to name its
 * own section before running its checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using FGLOBAL;
using System.Text.RegularExpressions;

namespace CYREDEX
{
    public partial class OrderBillingInfo : Form
    {
        private const string CountryPlaceholder = "Country";
        private const string StatePlaceholder = "State";
        /// <summary>
        /// Result record filled by SetDataFromControls; it is created in the constructor, so it is
        /// never null when that method runs.
        /// </summary>
        DialogData Output;

        /// <summary>
        /// Form height taken right after InitializeComponent, so it holds the designer-sized height
        /// before any later change.
        /// </summary>
        int InitialHeight;
        /// <summary>
        /// Mailing address placed in the check instructions; it must be set before SetDynamicData
        /// runs, or the text is built without it.
        /// </summary>
        string OurAddress;
        /// <summary>
        /// Dynamic settings bag; ValidateData reads its "CCEnteredOnWeb" entry as an int to decide
        /// whether the card fields are checked.
        /// </summary>
        dynamic Data;

        /// <summary>
        /// Builds the instruction texts for the check and purchase order tabs at run time so they
        /// can include OurAddress.
        /// </summary>
        void SetDynamicData()
        {
            CheckInstructions.Text = "So that order processing can begin please mail your check promptly to:\r\n" +
                                              "DrasaVo\r\n" + OurAddress + ", U.S.A.";
            CheckNote.Text = "Note:\r\n" +
                             "If you are paying by company check and can't obtain a check number in advance, enter \"11111111\".";
            PurchaseOrderInstructions.Text = "If your organization requires a purchasing agent to approve an order, use this mode " +
                "to upload your desing to DrasaVo in preparation for a purchasing agent in your " +
                "company, at their discretion, to appove and complete the order. Placing an order " +
                "this way will not commit your company in any way and will become an order only " +
                "upon approval of your purchasing agent." + "\r\n" +
                "After uploading your design, email your purchasing agent as in this example:" + "\r\n" +
                "Subject: Request for Purchase Completion" + "\r\n" +
                "Message:" + "\r\n" +
                "I have uploaded PCB design #_____ to DrasaVo.example to manufacture, upon your aproval, 25 " +
                "custom PCBs at a total cost of $123.45. Please finalize the order by calling them at " +
                "(555)555-0123  with credit card payment detail and shipping address. Thank you.";
        }

        /// <summary>
        /// Each text box in TextBoxes gets its current PlaceHolderText as its tooltip, so
        /// SetPlaceholders must run first or those tooltips show whatever placeholder was set
        /// before. Controls outside the list, such as the two combo boxes and the comment fields,
        /// get their tooltip text set one by one here.
        /// </summary>
        void SetTooltips()
        {
            // A single ToolTip instance serves every control on the form.
            var Tooltip = new ToolTip();
            Tooltip.SetToolTip(pictureInfoCCHint, CVVHint);
            foreach (PlaceHolderTextBox s in TextBoxes)
                Tooltip.SetToolTip(s, s.PlaceHolderText);
            Tooltip.SetToolTip(Country, CountryPlaceholder);
            Tooltip.SetToolTip(State, "USA State or Province");
            Tooltip.SetToolTip(FunctionOfPart, "Function of part");
            Tooltip.SetToolTip(Comments, "Special instructions and comments");
            Tooltip.SetToolTip(PurchaseOrderNumber, "Optional Purchase Order number for your reference only");
        }

        /// <summary>
        /// Gives a 3D border only to the 11 boxes in TextBoxes; the name fields and all bill-to
        /// fields are not in the list and keep their designer border.
        /// </summary>
        void SetStyles()
        {
            BorderStyle BorderTy = BorderStyle.Fixed3D;
            foreach (TextBox s in TextBoxes)
                s.BorderStyle = BorderTy;
        }
        
        /// <summary>
        /// Text boxes handled as one group by SetStyles and SetTooltips.
        /// </summary>
        List<PlaceHolderTextBox> TextBoxes;
        public OrderBillingInfo()
        {
            TextBoxes = new List<PlaceHolderTextBox>();
            Output = new DialogData();

            // The controls exist only after InitializeComponent, so the list can't be filled and
            // the height can't be read before this call.
            InitializeComponent();
            InitialHeight = this.Height;

            TextBoxes.Add(NameOnCard);
            TextBoxes.Add(CardNumber);
            TextBoxes.Add(Month);
            TextBoxes.Add(Year);
            TextBoxes.Add(CVV);
            TextBoxes.Add(Address);
            TextBoxes.Add(City);
            TextBoxes.Add(Zip);
            TextBoxes.Add(Company);
            TextBoxes.Add(Phone);
            TextBoxes.Add(Email);

            SetStyles();
        }

        string ContactUs = "";
        string TermsOfUse = "";
        string PreOrderChecklist = "";
        string AppTitle = "DrasaVo";
        /// <summary>
        /// Shown as the tooltip of the info icon beside the card fields.
        /// </summary>
        const string CVVHint = "Three or four digits located on the back of your card";

        /// <summary>
        /// Fills the hint texts that every placeholder box shows while empty; shipping and billing
        /// fields reuse the same country and state constants.
        /// </summary>
        void SetPlaceholders()
        {
			NameOnCard.PlaceHolderText = "Name on Card";
			CardNumber.PlaceHolderText = "Card Number";
			Month.PlaceHolderText = "Month";
			Year.PlaceHolderText = "Year";
			CVV.PlaceHolderText = "CVV";
		
			Country.PlaceHolderText = CountryPlaceholder;
			State.PlaceHolderText = StatePlaceholder;
			Address.PlaceHolderText = "Address";
			City.PlaceHolderText = "City";
			Zip.PlaceHolderText = "Zip";
			Company.PlaceHolderText = "Company";
			Phone.PlaceHolderText = "Phone";
			Email.PlaceHolderText = "Email";

            FunctionOfPart.PlaceHolderText = "Function of Part";
            PurchaseOrderNumber.PlaceHolderText = "Optional Purchase Order number for your reference";
			Comments.PlaceHolderText = "Comments and special instructions";
			
			FirstName.PlaceHolderText = "First Name";
			LastName.PlaceHolderText = "Last Name";

			BillToCountry.PlaceHolderText = CountryPlaceholder;
			BillToState.PlaceHolderText = StatePlaceholder;
			BillToAddress.PlaceHolderText = "Address";
			BillToCity.PlaceHolderText = "City";
			BillToZip.PlaceHolderText = "Zip";

			BillToFirstName.PlaceHolderText = "First Name";
			BillToLastName.PlaceHolderText = "Last Name";

			CheckNumber.PlaceHolderText = "Check Number";
		}

        /// <summary>
        /// Requires only a non-empty check number; its format is not checked.
        /// </summary>
        private bool ValidateCheck()
        {
            // Sets the shared error title to the check tab's caption before any check can show a
            // message.
            DlgUtils.MsgTitle = DlgUtils.AppTitle +" - "+ tabCheck.Text;
            if (!DlgUtils.Check(CheckNumber, !MiscUtils.IsEmpty(CheckNumber.Text), "Please enter your check number")) return false;
            return true;
        }

        /// <summary>
        /// Runs the card checks in a fixed order and stops at the first failure: presence, then
        /// format, for name, number, month and year, then expiry, then CVV. Expiry is checked after
        /// both month and year have passed their own checks, so IsExpired only sees values that
        /// already passed.
        /// </summary>
        private bool ValidateCC()
        {
            DlgUtils.MsgTitle = DlgUtils.AppTitle + " - " + tabCC.Text;
            if (!DlgUtils.Check(NameOnCard, !MiscUtils.IsEmpty(NameOnCard.Text), "Plase enter your name as it appears on the credit card")) return false;
            if (!DlgUtils.Check(CardNumber, !MiscUtils.IsEmpty(CardNumber.Text), "Plase enter your credit card number")) return false;
            if (!DlgUtils.Check(CardNumber, MiscUtils.CheckCreditCardNumber(CardNumber.Text), "Plase enter a correct credit card number")) return false;
            if (!DlgUtils.Check(Month, !MiscUtils.IsEmpty(Month.Text), "Plase enter card expiration month")) return false;
            if (!DlgUtils.Check(Month, MiscUtils.CheckMonth(Month.Text), "Please enter a valid month")) return false;
            if (!DlgUtils.Check(Year, !MiscUtils.IsEmpty(Year.Text), "Plase enter card expiration year")) return false;
            // Either year form is accepted here; SetDataFromControls later turns a value of 99 or
            // less into a four-digit year.
            if (!DlgUtils.Check(Year, MiscUtils.CheckYear(Year.Text) || MiscUtils.CheckYear2(Year.Text), "Please enter a valid year)")) return false;
            if (!DlgUtils.Check(Month, !MiscUtils.IsExpired(Month.Text, Year.Text), "Your credit card has expired")) return false;
            if (!DlgUtils.Check(CVV, MiscUtils.CheckCVV(CVV.Text), "Please enter a valid CVV code found on the back of your card")) return false;

            return true;
        }

        /// <summary>
        /// Validates the shipping address and contact details, returning false at the first failed
        /// check so only one message appears per submit.
        /// </summary>
        private bool ValidateShippingAddress()
        {
            DlgUtils.MsgTitle = DlgUtils.AppTitle + " - " + ShippingAddressTitle.Text;
            if (!DlgUtils.Check(FirstName, !MiscUtils.IsEmpty(FirstName.Text), "Plase enter your first name")) return false;
            if (!DlgUtils.Check(LastName, !MiscUtils.IsEmpty(LastName.Text), "Plase enter your last name")) return false;
            if (!DlgUtils.Check(Address, !MiscUtils.IsEmpty(Address.Text), "Plase enter your street address")) return false;
            // Rejects any address containing "po", one or more whitespace characters, then "box",
            // in any case: "PO Box 12" and "po  box 3" fail, while "POBox 12" passes because the
            // pattern needs at least one space.
            if (!DlgUtils.Check(Address, !Regex.IsMatch(Address.Text, "po\\s+box", RegexOptions.IgnoreCase), "A PO box cannot be used in the address field. A street address is required.")) return false;
            if (!DlgUtils.Check(City, !MiscUtils.IsEmpty(City.Text), "Plase enter your city")) return false;
            if (!DlgUtils.Check(Country, !MiscUtils.IsEmpty(Country.Text), "Plase select your country")) return false;
            if (!DlgUtils.Check(Country, DlgUtils.CheckIfEnteredTextMatchItemFromList(Country), "Please select country from the list")) return false;
            // State or province is required and must match the list only for the USA or Canada;
            // for any other country the State box is not checked.
            if (MiscUtils.IsUSA(Country.Text) || MiscUtils.IsCanada(Country.Text))
            {
                string CaptionEmpty = MiscUtils.IsCanada(Country.Text) ? "Please select your province" : "Please select your state";
                string CaptionInvalid = MiscUtils.IsCanada(Country.Text) ? "Please select province from the list" : "Please select state from the list";
                if (!DlgUtils.Check(State, !MiscUtils.IsEmpty(State.Text), CaptionEmpty)) return false;
                if (!DlgUtils.Check(State, DlgUtils.CheckIfEnteredTextMatchItemFromList(State), CaptionInvalid)) return false;
            }
            if (!DlgUtils.Check(Zip, !MiscUtils.IsEmpty(Zip.Text), "Plase enter your zip")) return false;
            if (!DlgUtils.Check(Phone, !MiscUtils.IsEmpty(Phone.Text), "Plase enter your phone")) return false;
            // Needs more than five characters after trimming: " 12345 " is rejected, "555-1234" is
            // accepted.
            if (!DlgUtils.Check(Phone, (Phone.Text.Trim().Length > 5), "Plase enter a valid phone number")) return false;
            if (!DlgUtils.Check(Email, !MiscUtils.IsEmpty(Email.Text), "Plase enter your email address")) return false;
            if (!DlgUtils.Check(Email, MiscUtils.CheckEmail(Email.Text), "Plase enter a valid email address")) return false;

            return true; 
        }

        /// <summary>
        /// Same order as the shipping checks, without the PO box, phone and email rules.
        /// </summary>
        private bool ValidateBillingAddress()
        {
            DlgUtils.MsgTitle = DlgUtils.AppTitle + " - " + BillingAddressTitle.Text;
            if (!DlgUtils.Check(BillToFirstName, !MiscUtils.IsEmpty(BillToFirstName.Text), "Plase enter your first name")) return false;
            if (!DlgUtils.Check(BillToLastName, !MiscUtils.IsEmpty(BillToLastName.Text), "Plase enter your last name")) return false;
            if (!DlgUtils.Check(BillToAddress, !MiscUtils.IsEmpty(BillToAddress.Text), "Plase enter your street address")) return false;
            if (!DlgUtils.Check(BillToCity, !MiscUtils.IsEmpty(BillToCity.Text), "Plase enter your city")) return false;
            if (!DlgUtils.Check(BillToCountry, !MiscUtils.IsEmpty(BillToCountry.Text), "Plase select your country")) return false;
            if (!DlgUtils.Check(BillToCountry, DlgUtils.CheckIfEnteredTextMatchItemFromList(BillToCountry), "Please select country from the list")) return false;
            if (MiscUtils.IsUSA(BillToCountry.Text) || MiscUtils.IsCanada(BillToCountry.Text))
            {
                string CaptionEmpty = MiscUtils.IsCanada(BillToCountry.Text) ? "Please select your province" : "Please select your state";
                string CaptionInvalid = MiscUtils.IsCanada(BillToCountry.Text) ? "Please select province from the list" : "Please select state from the list";
                if (!DlgUtils.Check(BillToState, !MiscUtils.IsEmpty(BillToState.Text), CaptionEmpty)) return false;
                if (!DlgUtils.Check(BillToState, DlgUtils.CheckIfEnteredTextMatchItemFromList(BillToState), CaptionInvalid)) return false;
            }
            if (!DlgUtils.Check(BillToZip, !MiscUtils.IsEmpty(BillToZip.Text), "Plase enter your zip")) return false;

            return true;
        }

        /// <summary>
        /// Payment checks depend on the selected tab index: the first tab runs the card checks, the
        /// second runs the check-number check, and any other tab runs no payment check. The address
        /// checks and the terms checkbox are tested for every tab.
        /// </summary>
        private bool ValidateData()
        {
            if (tabctrlPaymentMethod.SelectedIndex == 0)
            {
                // A nonzero CCEnteredOnWeb skips all card-field checks even on the first tab.
                if ((int)Data["CCEnteredOnWeb"] == 0)
                    if (!ValidateCC()) return false;
            }
            else if (tabctrlPaymentMethod.SelectedIndex == 1)
            {
                if (!ValidateCheck()) return false;
            }
            if (!ValidateShippingAddress()) return false;
            // Billing fields are validated only when a separate billing address is requested.
            if (DifferentBillingAddress.Checked)
                if (!ValidateBillingAddress()) return false;
            if (!AgreeToTermsOfUse.Checked)
            {
                DlgUtils.ErrorOut("You must agree to the Terms Of Use and Order Policies", null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies every field whatever payment tab or billing option is chosen, so card and bill-to
        /// text can reach Output even when unused. The three payment flags compare against tab
        /// objects, so when tabCCExt is selected all three are 0.
        /// </summary>
        private void SetDataFromControls()
        {
            Output.PaymentByCheck = tabctrlPaymentMethod.SelectedTab == tabCheck ? 1 : 0;
            Output.CheckNumber = CheckNumber.Text;

            Output.PaymentByPO = tabctrlPaymentMethod.SelectedTab == tabPurchaseOrder ? 1 : 0;

            Output.PaymentByCC = tabctrlPaymentMethod.SelectedTab == tabCC ? 1 : 0;
            Output.NameOnCard = NameOnCard.Text;
			Output.CardNumber = CardNumber.Text;
			Output.CVV = CVV.Text;
			Output.Month = Month.Text;
            int YearVal;
            // A numeric year of 99 or less gets 2000 added, so "27" becomes 2027 while "2027"
            // stays the same. The value is also written back into the Year box. Text that is not a
            // number is passed on unchanged.
            if (Int32.TryParse(Year.Text, out YearVal))
            {
                if (YearVal <= 99)
                    YearVal += 2000;
                Year.Text = YearVal.ToString();
            }
            Output.Year = Year.Text;
            Output.SaveCCNumber = RememberCC.Checked ? 1 : 0;

            Output.Country = Country.Text;
            Output.State = State.Text;
            Output.Address = Address.Text;
            Output.Zip = Zip.Text;
            Output.City = City.Text;
            Output.FirstName = FirstName.Text;
            Output.LastName = LastName.Text;
            Output.Company = Company.Text;
            Output.Email = Email.Text;
            Output.Phone = Phone.Text;

            // Flag stored as 1 or 0 like the other checkbox outputs; the bill-to values below are
            // copied even when it is 0.
            Output.SeparateBillToAddress = DifferentBillingAddress.Checked ? 1 : 0;
            Output.BillToCountry = BillToCountry.Text;
            Output.Phone = Phone.Text;
            Output.BillToState = BillToState.Text;
            Output.BillToAddress = BillToAddress.Text;
            Output.BillToZip = BillToZip.Text;
            Output.BillToCity = BillToCity.Text;
            Output.BillToFirstName = BillToFirstName.Text;
            Output.BillToLastName = BillToLastName.Text;

            Output.Comments = Comments.Text;
            Output.FunctionOfPart = FunctionOfPart.Text;
            Output.PurchaseOrderNumber = PurchaseOrderNumber.Text;

            Output.AgreeToTerms = AgreeToTermsOfUse.Checked ? 1 : 0;
            Output.AllowPublish = AllowPublish.Checked ? 1 : 0;
        }

        /// <summary>
        /// Compares two address parts after trimming and lowercasing: " Main St " and "main st" are
        /// equal. A null argument throws because Trim is called on it.
        /// </summary>
        public bool IsEqualAddrItem(string Old, string New)
        {
            return (Old.Trim().ToLower() == New.Trim().ToLower());
        }

        /// <summary>
        /// Designer-managed container for components; it stays null unless the designer code
        /// creates it.
        /// </summary>
        private IContainer components = null;
        private Button buttonSubmit;
        private PlaceHolderTextBox Address;
        private PlaceHolderTextBox City;
        private PlaceHolderTextBox Zip;
        private PlaceHolderComboBox State;
        private PlaceHolderComboBox Country;
        private PlaceHolderTextBox Company;
        private PlaceHolderTextBox Phone;
        private PlaceHolderTextBox Email;
        private PictureBox pictureShippings;
        private PlaceHolderTextBox FunctionOfPart;
        private PlaceHolderTextBox Comments;
        private CheckBox AgreeToTermsOfUse;
        private Label label4;
        private CheckBox AllowPublish;
        private PictureBox CCLockPicture;
        private Label label6;
        private LinkLabel labelContactUs;
        /// <summary>
        /// Holds the card, check, purchase order and tabCCExt pages; ValidateData reads its index
        /// and SetDataFromControls compares its selected page.
        /// </summary>
        private TabControl tabctrlPaymentMethod;
        private TabPage tabCC;
        private Label label1;
        private PictureBox pictureCCTypes;
        private PictureBox pictureInfoCCHint;
        private PlaceHolderTextBox CVV;
        private PlaceHolderTextBox Year;
        private PlaceHolderTextBox Month;
        private PlaceHolderTextBox CardNumber;
        private PlaceHolderTextBox NameOnCard;
        private TabPage tabCheck;
        private CheckBox RememberCC;
        private Label ShippingAddressTitle;
        private CheckBox DifferentBillingAddress;
        private PlaceHolderTextBox FirstName;
        private PlaceHolderTextBox LastName;
        private TextBox CheckNote;
        private TextBox CheckInstructions;
        private PlaceHolderTextBox CheckNumber;
        /// <summary>
        /// Panel grouping the bill-to controls, whose values are validated only when
        /// DifferentBillingAddress is checked.
        /// </summary>
        private Panel BillToControlsPanel;
        private PlaceHolderTextBox BillToLastName;
        private PlaceHolderTextBox BillToFirstName;
        private PlaceHolderComboBox BillToCountry;
        private PlaceHolderComboBox BillToState;
        private PlaceHolderTextBox BillToZip;
        private PlaceHolderTextBox BillToCity;
        private PlaceHolderTextBox BillToAddress;
        private Label BillingAddressTitle;
        private LinkLabel TermsOfUseLink;
        private Label label3;
        private LinkLabel PreOrderChecklistLink;
        private Label label2;
        private TabPage tabPurchaseOrder;
        private TextBox PurchaseOrderInstructions;
        private PlaceHolderTextBox PurchaseOrderNumber;
        private TabPage tabCCExt;
        private TextBox textBoxCCOnWebInstructions;
    }
}
