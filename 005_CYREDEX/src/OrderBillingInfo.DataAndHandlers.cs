using System;
using System.Windows.Forms;
using FGLOBAL;

namespace CYREDEX
{
    public partial class OrderBillingInfo : Form
    {
        /// <summary>
        /// Holds the values the dialog returns (serialized into jsonResult by Do).
        /// </summary>
        public class DialogData
        {
            public int Success { get; set; } = 0;
            public bool AddressChanged { get; set; } = false;

            public int PaymentByCheck { get; set; } = 0;
            public string CheckNumber { get; set; } = "";
            public int PaymentByPO { get; set; } = 0;
            public int PaymentByCC { get; set; } = 0;
            public string NameOnCard { get; set; } = "";
            public string CardNumber { get; set; } = "";
            public string CVV { get; set; } = "";
            public string Month { get; set; } = "";
            public string Year { get; set; } = "";
            public int SaveCCNumber { get; set; } = 0;

            public string Country { get; set; } = "";
            public string State { get; set; } = "";
            public string Address { get; set; } = "";
            public string Zip { get; set; } = "";
            public string City { get; set; } = "";
            public string FirstName { get; set; } = "";
            public string LastName { get; set; } = "";
            public string Company { get; set; } = "";
            public string Email { get; set; } = "";
            public string Phone { get; set; } = "";

            public int SeparateBillToAddress { get; set; } = 0;
            public string BillToCountry { get; set; } = "";
            public string BillToState { get; set; } = "";
            public string BillToAddress { get; set; } = "";
            public string BillToZip { get; set; } = "";
            public string BillToCity { get; set; } = "";
            public string BillToFirstName { get; set; } = "";
            public string BillToLastName { get; set; } = "";

            public string Comments { get; set; } = "";
            public string FunctionOfPart { get; set; } = "";
            public string PurchaseOrderNumber { get; set; } = "";

            public int AgreeToTerms { get; set; } = 0;
            public int AllowPublish { get; set; } = 0;
        }

        /// <summary>
        /// The state list follows the country: the USA's states (Data["States"]), Canada's
        /// provinces (Data["Provinces"]), none for other countries. The entered state is kept.
        /// </summary>
        void CountryChanged(PlaceHolderComboBox CountryBox, PlaceHolderComboBox StateBox)
        {
            string state = StateBox.Text;
            if (MiscUtils.IsUSA(CountryBox.Text))
                DlgUtils.InitComboBox(StateBox, Data["States"]);
            else if (MiscUtils.IsCanada(CountryBox.Text))
                DlgUtils.InitComboBox(StateBox, Data["Provinces"]);
            else
                StateBox.Items.Clear();
            StateBox.Text = state;
        }

        /// <summary>
        /// The billing address panel shows only for a separate billing address; without it the
        /// form is shorter by the panel and the bottom-anchored controls move up into its place.
        /// </summary>
        void UpdateUI()
        {
            BillToControlsPanel.Visible = DifferentBillingAddress.Checked;
            Height = DifferentBillingAddress.Checked ? InitialHeight : InitialHeight - BillToControlsPanel.Height;
            // Mono leaves hidden the page that moves into the place of a removed selected page
            // (the card tab after Load removes the other one).
            if (tabctrlPaymentMethod.SelectedTab != null)
                tabctrlPaymentMethod.SelectedTab.Show();
        }

        private void Country_TextChanged(object sender, EventArgs e)
        {
            CountryChanged(Country, State);
        }

        private void BillToCountry_TextChanged(object sender, EventArgs e)
        {
            CountryChanged(BillToCountry, BillToState);
        }

        private void Country_TextUpdate(object sender, EventArgs e)
        {
            CountryChanged(Country, State);
        }

        private void DifferentBillingAddress_Click(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Closes with OK only on good data; bad data keeps the dialog open. (The button itself
        /// carries no DialogResult: Mono starts closing the form as soon as a button sets one,
        /// before its Click handler could reset it.)
        /// </summary>
        private void buttonSubmit_Click(object sender, EventArgs e)
        {
            if (ValidateData())
                DialogResult = DialogResult.OK;
        }

        private void labelContactUs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            WebUtils.gotoURL(ContactUs);
        }

        private void TermsOfUseLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            WebUtils.gotoURL(TermsOfUse);
        }

        private void PreOrderChecklistURL_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            WebUtils.gotoURL(PreOrderChecklist);
        }

        private void pictureInfoCCHint_Click(object sender, EventArgs e)
        {
            MessageBox.Show(CVVHint, AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void OrderBillingInfo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                DialogResult = DialogResult.Cancel;
        }
    }
}
