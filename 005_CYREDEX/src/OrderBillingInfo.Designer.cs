using System;
using System.Windows.Forms;

namespace CYREDEX
{
    public partial class OrderBillingInfo : Form
    {
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new BlankImageResources(typeof(OrderBillingInfo));
            this.buttonSubmit = new System.Windows.Forms.Button();
            this.pictureShippings = new System.Windows.Forms.PictureBox();
            this.AgreeToTermsOfUse = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.AllowPublish = new System.Windows.Forms.CheckBox();
            this.CCLockPicture = new System.Windows.Forms.PictureBox();
            this.label6 = new System.Windows.Forms.Label();
            this.labelContactUs = new System.Windows.Forms.LinkLabel();
            this.tabctrlPaymentMethod = new System.Windows.Forms.TabControl();
            this.tabCC = new System.Windows.Forms.TabPage();
            this.tabCCExt = new System.Windows.Forms.TabPage();
            this.RememberCC = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureCCTypes = new System.Windows.Forms.PictureBox();
            this.pictureInfoCCHint = new System.Windows.Forms.PictureBox();
            this.CVV = new PlaceHolderTextBox();
            this.Year = new PlaceHolderTextBox();
            this.Month = new PlaceHolderTextBox();
            this.CardNumber = new PlaceHolderTextBox();
            this.NameOnCard = new PlaceHolderTextBox();
            this.tabCheck = new System.Windows.Forms.TabPage();
            this.CheckNote = new System.Windows.Forms.TextBox();
            this.CheckInstructions = new System.Windows.Forms.TextBox();
            this.CheckNumber = new PlaceHolderTextBox();
            this.textBoxCCOnWebInstructions = new System.Windows.Forms.TextBox();
            this.tabPurchaseOrder = new TabPage();
            this.PurchaseOrderInstructions = new TextBox();
            this.ShippingAddressTitle = new System.Windows.Forms.Label();
            this.DifferentBillingAddress = new System.Windows.Forms.CheckBox();
            this.BillToControlsPanel = new System.Windows.Forms.Panel();
            this.BillToLastName = new PlaceHolderTextBox();
            this.BillToFirstName = new PlaceHolderTextBox();
            this.BillToCountry = new PlaceHolderComboBox();
            this.BillToState = new PlaceHolderComboBox();
            this.BillToZip = new PlaceHolderTextBox();
            this.BillToCity = new PlaceHolderTextBox();
            this.BillToAddress = new PlaceHolderTextBox();
            this.BillingAddressTitle = new System.Windows.Forms.Label();
            this.TermsOfUseLink = new System.Windows.Forms.LinkLabel();
            this.label3 = new System.Windows.Forms.Label();
            this.PreOrderChecklistLink = new System.Windows.Forms.LinkLabel();
            this.LastName = new PlaceHolderTextBox();
            this.FirstName = new PlaceHolderTextBox();
            this.Comments = new PlaceHolderTextBox();
            this.FunctionOfPart = new PlaceHolderTextBox();
            this.Email = new PlaceHolderTextBox();
            this.Phone = new PlaceHolderTextBox();
            this.Company = new PlaceHolderTextBox();
            this.Country = new PlaceHolderComboBox();
            this.State = new PlaceHolderComboBox();
            this.Zip = new PlaceHolderTextBox();
            this.City = new PlaceHolderTextBox();
            this.Address = new PlaceHolderTextBox();
            this.label2 = new Label();
            this.PurchaseOrderNumber = new PlaceHolderTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureShippings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CCLockPicture)).BeginInit();
            this.tabctrlPaymentMethod.SuspendLayout();
            this.tabCC.SuspendLayout();
            this.tabCCExt.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCCTypes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureInfoCCHint)).BeginInit();
            this.tabCheck.SuspendLayout();
            this.tabPurchaseOrder.SuspendLayout();
            this.BillToControlsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonSubmit
            // 
            this.buttonSubmit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSubmit.BackColor = System.Drawing.Color.FromArgb(30, 194, 121);
            this.buttonSubmit.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.buttonSubmit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonSubmit.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonSubmit.ForeColor = System.Drawing.Color.White;
            this.buttonSubmit.Location = new System.Drawing.Point(508, 699);
            this.buttonSubmit.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.buttonSubmit.Name = "buttonSubmit";
            this.buttonSubmit.Size = new System.Drawing.Size(110, 36);
            this.buttonSubmit.TabIndex = 30;
            this.buttonSubmit.Text = "Submit";
            this.buttonSubmit.UseVisualStyleBackColor = false;
            this.buttonSubmit.Click += new System.EventHandler(this.buttonSubmit_Click);
            // 
            // pictureShippings
            // 
            this.pictureShippings.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureShippings.BackgroundImage")));
            this.pictureShippings.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureShippings.Location = new System.Drawing.Point(344, 297);
            this.pictureShippings.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pictureShippings.Name = "pictureShippings";
            this.pictureShippings.Size = new System.Drawing.Size(272, 51);
            this.pictureShippings.TabIndex = 18;
            this.pictureShippings.TabStop = false;
            // 
            // AgreeToTermsOfUse
            // 
            this.AgreeToTermsOfUse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.AgreeToTermsOfUse.AutoSize = true;
            this.AgreeToTermsOfUse.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.AgreeToTermsOfUse.Location = new System.Drawing.Point(189, 616);
            this.AgreeToTermsOfUse.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.AgreeToTermsOfUse.Name = "AgreeToTermsOfUse";
            this.AgreeToTermsOfUse.Size = new System.Drawing.Size(106, 21);
            this.AgreeToTermsOfUse.TabIndex = 27;
            this.AgreeToTermsOfUse.Text = "I agree to the";
            this.AgreeToTermsOfUse.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label4.Location = new System.Drawing.Point(204, 635);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(82, 17);
            this.label4.TabIndex = 24;
            this.label4.Text = "reviewed the";
            // 
            // AllowPublish
            // 
            this.AllowPublish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.AllowPublish.AutoSize = true;
            this.AllowPublish.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.AllowPublish.Location = new System.Drawing.Point(189, 657);
            this.AllowPublish.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.AllowPublish.Name = "AllowPublish";
            this.AllowPublish.Size = new System.Drawing.Size(386, 21);
            this.AllowPublish.TabIndex = 28;
            this.AllowPublish.Text = "Allow DrasaVo to publish still and video imagery of my circuit";
            this.AllowPublish.UseVisualStyleBackColor = true;
            // 
            // CCLockPicture
            // 
            this.CCLockPicture.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.CCLockPicture.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("CCLockPicture.BackgroundImage")));
            this.CCLockPicture.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.CCLockPicture.Location = new System.Drawing.Point(10, 613);
            this.CCLockPicture.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.CCLockPicture.Name = "CCLockPicture";
            this.CCLockPicture.Size = new System.Drawing.Size(85, 76);
            this.CCLockPicture.TabIndex = 27;
            this.CCLockPicture.TabStop = false;
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label6.Location = new System.Drawing.Point(12, 694);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(100, 17);
            this.label6.TabIndex = 28;
            this.label6.Text = "Having trouble?";
            // 
            // labelContactUs
            // 
            this.labelContactUs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelContactUs.AutoSize = true;
            this.labelContactUs.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelContactUs.Location = new System.Drawing.Point(12, 714);
            this.labelContactUs.Name = "labelContactUs";
            this.labelContactUs.Size = new System.Drawing.Size(119, 17);
            this.labelContactUs.TabIndex = 29;
            this.labelContactUs.TabStop = true;
            this.labelContactUs.Text = "Contact us for help";
            this.labelContactUs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.labelContactUs_LinkClicked);
            // 
            // tabctrlPaymentMethod
            // 
            this.tabctrlPaymentMethod.Appearance = System.Windows.Forms.TabAppearance.Buttons;
            this.tabctrlPaymentMethod.Controls.Add(this.tabCCExt);
            this.tabctrlPaymentMethod.Controls.Add(this.tabCC);
            this.tabctrlPaymentMethod.Controls.Add(this.tabCheck);
            this.tabctrlPaymentMethod.Controls.Add(this.tabPurchaseOrder);
            this.tabctrlPaymentMethod.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tabctrlPaymentMethod.Location = new System.Drawing.Point(3, 5);
            this.tabctrlPaymentMethod.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tabctrlPaymentMethod.Name = "tabctrlPaymentMethod";
            this.tabctrlPaymentMethod.SelectedIndex = 0;
            this.tabctrlPaymentMethod.Size = new System.Drawing.Size(624, 123);
            this.tabctrlPaymentMethod.TabIndex = 30;
            // 
            // tabCC
            // 
            this.tabCC.Controls.Add(this.RememberCC);
            this.tabCC.Controls.Add(this.label1);
            this.tabCC.Controls.Add(this.pictureCCTypes);
            this.tabCC.Controls.Add(this.pictureInfoCCHint);
            this.tabCC.Controls.Add(this.CVV);
            this.tabCC.Controls.Add(this.Year);
            this.tabCC.Controls.Add(this.Month);
            this.tabCC.Controls.Add(this.CardNumber);
            this.tabCC.Controls.Add(this.NameOnCard);
            this.tabCC.Location = new System.Drawing.Point(4, 27);
            this.tabCC.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tabCC.Name = "tabCC";
            this.tabCC.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tabCC.Size = new System.Drawing.Size(616, 92);
            this.tabCC.TabIndex = 0;
            this.tabCC.Text = "Credit Card";
            this.tabCC.UseVisualStyleBackColor = true;
            // 
            // tabCCExt
            // 
            this.tabCCExt.Controls.Add(this.textBoxCCOnWebInstructions);
            this.tabCCExt.Location = new System.Drawing.Point(4, 27);
            this.tabCCExt.Name = "tabCCExt";
            this.tabCCExt.Size = new System.Drawing.Size(616, 92);
            this.tabCCExt.TabIndex = 3;
            this.tabCCExt.Text = "Credit Card";
            this.tabCCExt.UseVisualStyleBackColor = true;
            // 
            // textBoxCCOnWebInstructions
            // 
            this.textBoxCCOnWebInstructions.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxCCOnWebInstructions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxCCOnWebInstructions.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.textBoxCCOnWebInstructions.Location = new System.Drawing.Point(0, 0);
            this.textBoxCCOnWebInstructions.Multiline = true;
            this.textBoxCCOnWebInstructions.Name = "textBoxCCOnWebInstructions";
            this.textBoxCCOnWebInstructions.ReadOnly = true;
            this.textBoxCCOnWebInstructions.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxCCOnWebInstructions.Size = new System.Drawing.Size(616, 92);
            this.textBoxCCOnWebInstructions.TabIndex = 38;
            this.textBoxCCOnWebInstructions.TabStop = false;
            //
            // RememberCC
            // 
            this.RememberCC.AutoSize = true;
            this.RememberCC.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.RememberCC.Location = new System.Drawing.Point(9, 61);
            this.RememberCC.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.RememberCC.Name = "RememberCC";
            this.RememberCC.Size = new System.Drawing.Size(250, 21);
            this.RememberCC.TabIndex = 17;
            this.RememberCC.Text = "Remember my credit card information";
            this.RememberCC.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(63, 38);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(12, 15);
            this.label1.TabIndex = 25;
            this.label1.Text = "/";
            // 
            // pictureCCTypes
            // 
            this.pictureCCTypes.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureCCTypes.BackgroundImage")));
            this.pictureCCTypes.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureCCTypes.Location = new System.Drawing.Point(309, 33);
            this.pictureCCTypes.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pictureCCTypes.Name = "pictureCCTypes";
            this.pictureCCTypes.Size = new System.Drawing.Size(290, 39);
            this.pictureCCTypes.TabIndex = 24;
            this.pictureCCTypes.TabStop = false;
            // 
            // pictureInfoCCHint
            // 
            this.pictureInfoCCHint.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureInfoCCHint.BackgroundImage")));
            this.pictureInfoCCHint.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureInfoCCHint.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureInfoCCHint.Location = new System.Drawing.Point(208, 37);
            this.pictureInfoCCHint.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pictureInfoCCHint.Name = "pictureInfoCCHint";
            this.pictureInfoCCHint.Size = new System.Drawing.Size(13, 16);
            this.pictureInfoCCHint.TabIndex = 23;
            this.pictureInfoCCHint.TabStop = false;
            this.pictureInfoCCHint.Click += new System.EventHandler(this.pictureInfoCCHint_Click);
            // 
            // CVV
            // 
            this.CVV.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.CVV.ForeColor = System.Drawing.Color.Gray;
            this.CVV.Location = new System.Drawing.Point(149, 34);
            this.CVV.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.CVV.MaxLength = 5;
            this.CVV.Name = "CVV";
            this.CVV.PlaceHolderText = "";
            this.CVV.Size = new System.Drawing.Size(50, 23);
            this.CVV.TabIndex = 16;
            // 
            // Year
            // 
            this.Year.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.Year.ForeColor = System.Drawing.Color.Gray;
            this.Year.Location = new System.Drawing.Point(81, 34);
            this.Year.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Year.MaxLength = 6;
            this.Year.Name = "Year";
            this.Year.PlaceHolderText = "";
            this.Year.Size = new System.Drawing.Size(56, 23);
            this.Year.TabIndex = 15;
            // 
            // Month
            // 
            this.Month.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.Month.ForeColor = System.Drawing.Color.Gray;
            this.Month.Location = new System.Drawing.Point(6, 34);
            this.Month.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Month.MaxLength = 4;
            this.Month.Name = "Month";
            this.Month.PlaceHolderText = "";
            this.Month.Size = new System.Drawing.Size(49, 23);
            this.Month.TabIndex = 14;
            // 
            // CardNumber
            // 
            this.CardNumber.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.CardNumber.ForeColor = System.Drawing.Color.Gray;
            this.CardNumber.Location = new System.Drawing.Point(309, 6);
            this.CardNumber.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.CardNumber.MaxLength = 40;
            this.CardNumber.Name = "CardNumber";
            this.CardNumber.PlaceHolderText = "";
            this.CardNumber.Size = new System.Drawing.Size(290, 23);
            this.CardNumber.TabIndex = 13;
            // 
            // NameOnCard
            // 
            this.NameOnCard.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.NameOnCard.ForeColor = System.Drawing.Color.Gray;
            this.NameOnCard.Location = new System.Drawing.Point(6, 6);
            this.NameOnCard.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.NameOnCard.MaxLength = 200;
            this.NameOnCard.Name = "NameOnCard";
            this.NameOnCard.PlaceHolderText = "";
            this.NameOnCard.Size = new System.Drawing.Size(290, 23);
            this.NameOnCard.TabIndex = 12;
            // 
            // tabCheck
            // 
            this.tabCheck.Controls.Add(this.CheckNote);
            this.tabCheck.Controls.Add(this.CheckInstructions);
            this.tabCheck.Controls.Add(this.CheckNumber);
            this.tabCheck.Location = new System.Drawing.Point(4, 27);
            this.tabCheck.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tabCheck.Name = "tabCheck";
            this.tabCheck.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tabCheck.Size = new System.Drawing.Size(616, 92);
            this.tabCheck.TabIndex = 1;
            this.tabCheck.Text = "Prepay by check";
            this.tabCheck.UseVisualStyleBackColor = true;
            // 
            // CheckNote
            // 
            this.CheckNote.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.CheckNote.Location = new System.Drawing.Point(3, 30);
            this.CheckNote.Multiline = true;
            this.CheckNote.Name = "CheckNote";
            this.CheckNote.ReadOnly = true;
            this.CheckNote.Size = new System.Drawing.Size(295, 52);
            this.CheckNote.TabIndex = 37;
            this.CheckNote.TabStop = false;
            // 
            // CheckInstructions
            // 
            this.CheckInstructions.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.CheckInstructions.Location = new System.Drawing.Point(304, 2);
            this.CheckInstructions.Multiline = true;
            this.CheckInstructions.Name = "CheckInstructions";
            this.CheckInstructions.ReadOnly = true;
            this.CheckInstructions.Size = new System.Drawing.Size(310, 81);
            this.CheckInstructions.TabIndex = 36;
            this.CheckInstructions.TabStop = false;
            // 
            // CheckNumber
            // 
            this.CheckNumber.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.CheckNumber.ForeColor = System.Drawing.Color.Gray;
            this.CheckNumber.Location = new System.Drawing.Point(6, 5);
            this.CheckNumber.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.CheckNumber.Name = "CheckNumber";
            this.CheckNumber.PlaceHolderText = "";
            this.CheckNumber.Size = new System.Drawing.Size(292, 23);
            this.CheckNumber.TabIndex = 29;
            // 
            // tabPurchaseOrder
            // 
            this.tabPurchaseOrder.Controls.Add(this.PurchaseOrderInstructions);
            this.tabPurchaseOrder.Location = new System.Drawing.Point(4, 27);
            this.tabPurchaseOrder.Name = "tabPurchaseOrder";
            this.tabPurchaseOrder.Padding = new System.Windows.Forms.Padding(3);
            this.tabPurchaseOrder.Size = new System.Drawing.Size(616, 92);
            this.tabPurchaseOrder.TabIndex = 2;
            this.tabPurchaseOrder.Text = "Purchase Order";
            this.tabPurchaseOrder.UseVisualStyleBackColor = true;
            // 
            // PurchaseOrderInstructions
            // 
            this.PurchaseOrderInstructions.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.PurchaseOrderInstructions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PurchaseOrderInstructions.Location = new System.Drawing.Point(3, 3);
            this.PurchaseOrderInstructions.Multiline = true;
            this.PurchaseOrderInstructions.Name = "PurchaseOrderInstructions";
            this.PurchaseOrderInstructions.ReadOnly = true;
            this.PurchaseOrderInstructions.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.PurchaseOrderInstructions.Size = new System.Drawing.Size(610, 86);
            this.PurchaseOrderInstructions.TabIndex = 37;
            this.PurchaseOrderInstructions.TabStop = false;
            // 
            // ShippingAddressTitle
            // 
            this.ShippingAddressTitle.BackColor = System.Drawing.Color.FromArgb(30, 194, 121);
            this.ShippingAddressTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ShippingAddressTitle.ForeColor = System.Drawing.Color.White;
            this.ShippingAddressTitle.Location = new System.Drawing.Point(10, 126);
            this.ShippingAddressTitle.Name = "ShippingAddressTitle";
            this.ShippingAddressTitle.Size = new System.Drawing.Size(607, 22);
            this.ShippingAddressTitle.TabIndex = 31;
            this.ShippingAddressTitle.Text = "Shipping Address";
            this.ShippingAddressTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // DifferentBillingAddress
            // 
            this.DifferentBillingAddress.AutoSize = true;
            this.DifferentBillingAddress.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.DifferentBillingAddress.Location = new System.Drawing.Point(10, 327);
            this.DifferentBillingAddress.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.DifferentBillingAddress.Name = "DifferentBillingAddress";
            this.DifferentBillingAddress.Size = new System.Drawing.Size(299, 21);
            this.DifferentBillingAddress.TabIndex = 11;
            this.DifferentBillingAddress.Text = "Billing address different than shipping address";
            this.DifferentBillingAddress.UseVisualStyleBackColor = true;
            this.DifferentBillingAddress.Click += new System.EventHandler(this.DifferentBillingAddress_Click);
            // 
            // BillToControlsPanel
            // 
            this.BillToControlsPanel.Controls.Add(this.BillToLastName);
            this.BillToControlsPanel.Controls.Add(this.BillToFirstName);
            this.BillToControlsPanel.Controls.Add(this.BillToCountry);
            this.BillToControlsPanel.Controls.Add(this.BillToState);
            this.BillToControlsPanel.Controls.Add(this.BillToZip);
            this.BillToControlsPanel.Controls.Add(this.BillToCity);
            this.BillToControlsPanel.Controls.Add(this.BillToAddress);
            this.BillToControlsPanel.Controls.Add(this.BillingAddressTitle);
            this.BillToControlsPanel.Location = new System.Drawing.Point(5, 352);
            this.BillToControlsPanel.Name = "BillToControlsPanel";
            this.BillToControlsPanel.Size = new System.Drawing.Size(618, 145);
            this.BillToControlsPanel.TabIndex = 44;
            // 
            // BillToLastName
            // 
            this.BillToLastName.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.BillToLastName.ForeColor = System.Drawing.Color.Gray;
            this.BillToLastName.Location = new System.Drawing.Point(313, 27);
            this.BillToLastName.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.BillToLastName.Name = "BillToLastName";
            this.BillToLastName.PlaceHolderText = "";
            this.BillToLastName.Size = new System.Drawing.Size(299, 23);
            this.BillToLastName.TabIndex = 19;
            // 
            // BillToFirstName
            // 
            this.BillToFirstName.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.BillToFirstName.ForeColor = System.Drawing.Color.Gray;
            this.BillToFirstName.Location = new System.Drawing.Point(5, 27);
            this.BillToFirstName.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.BillToFirstName.Name = "BillToFirstName";
            this.BillToFirstName.PlaceHolderText = "";
            this.BillToFirstName.Size = new System.Drawing.Size(300, 23);
            this.BillToFirstName.TabIndex = 18;
            // 
            // BillToCountry
            // 
            this.BillToCountry.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.BillToCountry.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.BillToCountry.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.BillToCountry.ForeColor = System.Drawing.Color.Gray;
            this.BillToCountry.FormattingEnabled = true;
            this.BillToCountry.Items.AddRange(new object[] {
            "USA",
            "Canada",
            "Ukraine"});
            this.BillToCountry.Location = new System.Drawing.Point(313, 114);
            this.BillToCountry.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.BillToCountry.Name = "BillToCountry";
            this.BillToCountry.PlaceHolderText = "";
            this.BillToCountry.Size = new System.Drawing.Size(300, 23);
            this.BillToCountry.TabIndex = 24;
            this.BillToCountry.TextChanged += new System.EventHandler(this.BillToCountry_TextChanged);
            // 
            // BillToState
            // 
            this.BillToState.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.BillToState.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.BillToState.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.BillToState.ForeColor = System.Drawing.Color.Gray;
            this.BillToState.FormattingEnabled = true;
            this.BillToState.Items.AddRange(new object[] {
            "NJ",
            "CA",
            "NY",
            "IL"});
            this.BillToState.Location = new System.Drawing.Point(313, 85);
            this.BillToState.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.BillToState.Name = "BillToState";
            this.BillToState.PlaceHolderText = "";
            this.BillToState.Size = new System.Drawing.Size(300, 23);
            this.BillToState.TabIndex = 22;
            // 
            // BillToZip
            // 
            this.BillToZip.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.BillToZip.ForeColor = System.Drawing.Color.Gray;
            this.BillToZip.Location = new System.Drawing.Point(5, 114);
            this.BillToZip.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.BillToZip.Name = "BillToZip";
            this.BillToZip.PlaceHolderText = "";
            this.BillToZip.Size = new System.Drawing.Size(300, 23);
            this.BillToZip.TabIndex = 23;
            // 
            // BillToCity
            // 
            this.BillToCity.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.BillToCity.ForeColor = System.Drawing.Color.Gray;
            this.BillToCity.Location = new System.Drawing.Point(5, 85);
            this.BillToCity.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.BillToCity.Name = "BillToCity";
            this.BillToCity.PlaceHolderText = "";
            this.BillToCity.Size = new System.Drawing.Size(300, 23);
            this.BillToCity.TabIndex = 21;
            // 
            // BillToAddress
            // 
            this.BillToAddress.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.BillToAddress.ForeColor = System.Drawing.Color.Gray;
            this.BillToAddress.Location = new System.Drawing.Point(5, 56);
            this.BillToAddress.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.BillToAddress.Name = "BillToAddress";
            this.BillToAddress.PlaceHolderText = "";
            this.BillToAddress.Size = new System.Drawing.Size(608, 23);
            this.BillToAddress.TabIndex = 20;
            // 
            // BillingAddressTitle
            // 
            this.BillingAddressTitle.BackColor = System.Drawing.Color.FromArgb(30, 194, 121);
            this.BillingAddressTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.BillingAddressTitle.ForeColor = System.Drawing.Color.White;
            this.BillingAddressTitle.Location = new System.Drawing.Point(3, 2);
            this.BillingAddressTitle.Name = "BillingAddressTitle";
            this.BillingAddressTitle.Size = new System.Drawing.Size(610, 21);
            this.BillingAddressTitle.TabIndex = 44;
            this.BillingAddressTitle.Text = "Billing Address";
            this.BillingAddressTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // TermsOfUseLink
            // 
            this.TermsOfUseLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.TermsOfUseLink.AutoSize = true;
            this.TermsOfUseLink.Location = new System.Drawing.Point(294, 616);
            this.TermsOfUseLink.Name = "TermsOfUseLink";
            this.TermsOfUseLink.Size = new System.Drawing.Size(201, 17);
            this.TermsOfUseLink.TabIndex = 45;
            this.TermsOfUseLink.TabStop = true;
            this.TermsOfUseLink.Text = "Terms of Use and Order  Policies";
            this.TermsOfUseLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.TermsOfUseLink_LinkClicked);
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(502, 617);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(61, 17);
            this.label3.TabIndex = 46;
            this.label3.Text = "and have";
            // 
            // PreOrderChecklistLink
            // 
            this.PreOrderChecklistLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.PreOrderChecklistLink.AutoSize = true;
            this.PreOrderChecklistLink.Location = new System.Drawing.Point(289, 635);
            this.PreOrderChecklistLink.Name = "PreOrderChecklistLink";
            this.PreOrderChecklistLink.Size = new System.Drawing.Size(121, 17);
            this.PreOrderChecklistLink.TabIndex = 47;
            this.PreOrderChecklistLink.TabStop = true;
            this.PreOrderChecklistLink.Text = "Pre-Order Checklist";
            this.PreOrderChecklistLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.PreOrderChecklistURL_LinkClicked);
            // 
            // LastName
            // 
            this.LastName.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.LastName.ForeColor = System.Drawing.Color.Gray;
            this.LastName.Location = new System.Drawing.Point(318, 153);
            this.LastName.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.LastName.MaxLength = 100;
            this.LastName.Name = "LastName";
            this.LastName.PlaceHolderText = "";
            this.LastName.Size = new System.Drawing.Size(300, 23);
            this.LastName.TabIndex = 2;
            // 
            // FirstName
            // 
            this.FirstName.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.FirstName.ForeColor = System.Drawing.Color.Gray;
            this.FirstName.Location = new System.Drawing.Point(10, 153);
            this.FirstName.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.FirstName.MaxLength = 100;
            this.FirstName.Name = "FirstName";
            this.FirstName.PlaceHolderText = "";
            this.FirstName.Size = new System.Drawing.Size(300, 23);
            this.FirstName.TabIndex = 1;
            // 
            // Comments
            // 
            this.Comments.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Comments.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.Comments.ForeColor = System.Drawing.Color.Gray;
            this.Comments.Location = new System.Drawing.Point(10, 532);
            this.Comments.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Comments.Multiline = true;
            this.Comments.Name = "Comments";
            this.Comments.PlaceHolderText = "";
            this.Comments.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.Comments.Size = new System.Drawing.Size(607, 49);
            this.Comments.TabIndex = 26;
            // 
            // FunctionOfPart
            // 
            this.FunctionOfPart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.FunctionOfPart.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.FunctionOfPart.ForeColor = System.Drawing.Color.Gray;
            this.FunctionOfPart.Location = new System.Drawing.Point(10, 503);
            this.FunctionOfPart.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.FunctionOfPart.Name = "FunctionOfPart";
            this.FunctionOfPart.PlaceHolderText = "";
            this.FunctionOfPart.Size = new System.Drawing.Size(608, 23);
            this.FunctionOfPart.TabIndex = 25;
            // 
            // Email
            // 
            this.Email.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.Email.ForeColor = System.Drawing.Color.Gray;
            this.Email.Location = new System.Drawing.Point(10, 298);
            this.Email.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Email.MaxLength = 250;
            this.Email.Name = "Email";
            this.Email.PlaceHolderText = "";
            this.Email.Size = new System.Drawing.Size(300, 23);
            this.Email.TabIndex = 10;
            // 
            // Phone
            // 
            this.Phone.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.Phone.ForeColor = System.Drawing.Color.Gray;
            this.Phone.Location = new System.Drawing.Point(318, 269);
            this.Phone.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Phone.MaxLength = 50;
            this.Phone.Name = "Phone";
            this.Phone.PlaceHolderText = "";
            this.Phone.Size = new System.Drawing.Size(300, 23);
            this.Phone.TabIndex = 9;
            // 
            // Company
            // 
            this.Company.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.Company.ForeColor = System.Drawing.Color.Gray;
            this.Company.Location = new System.Drawing.Point(10, 269);
            this.Company.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Company.MaxLength = 200;
            this.Company.Name = "Company";
            this.Company.PlaceHolderText = "";
            this.Company.Size = new System.Drawing.Size(300, 23);
            this.Company.TabIndex = 8;
            // 
            // Country
            // 
            this.Country.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.Country.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.Country.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.Country.ForeColor = System.Drawing.Color.Gray;
            this.Country.FormattingEnabled = true;
            this.Country.Items.AddRange(new object[] {
            "USA",
            "Canada",
            "Ukraine"});
            this.Country.Location = new System.Drawing.Point(318, 240);
            this.Country.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Country.MaxLength = 50;
            this.Country.Name = CountryPlaceholder;
            this.Country.PlaceHolderText = "";
            this.Country.Size = new System.Drawing.Size(300, 23);
            this.Country.TabIndex = 7;
            this.Country.TextUpdate += new System.EventHandler(this.Country_TextUpdate);
            this.Country.TextChanged += new System.EventHandler(this.Country_TextChanged);
            // 
            // State
            // 
            this.State.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.State.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.State.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.State.ForeColor = System.Drawing.Color.Gray;
            this.State.FormattingEnabled = true;
            this.State.Items.AddRange(new object[] {
            "NJ",
            "CA",
            "NY",
            "IL"});
            this.State.Location = new System.Drawing.Point(318, 211);
            this.State.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.State.MaxLength = 100;
            this.State.Name = StatePlaceholder;
            this.State.PlaceHolderText = "";
            this.State.Size = new System.Drawing.Size(300, 23);
            this.State.TabIndex = 5;
            // 
            // Zip
            // 
            this.Zip.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.Zip.ForeColor = System.Drawing.Color.Gray;
            this.Zip.Location = new System.Drawing.Point(10, 240);
            this.Zip.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Zip.MaxLength = 100;
            this.Zip.Name = "Zip";
            this.Zip.PlaceHolderText = "";
            this.Zip.Size = new System.Drawing.Size(300, 23);
            this.Zip.TabIndex = 6;
            // 
            // City
            // 
            this.City.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.City.ForeColor = System.Drawing.Color.Gray;
            this.City.Location = new System.Drawing.Point(10, 211);
            this.City.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.City.MaxLength = 100;
            this.City.Name = "City";
            this.City.PlaceHolderText = "";
            this.City.Size = new System.Drawing.Size(300, 23);
            this.City.TabIndex = 4;
            // 
            // Address
            // 
            this.Address.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.Address.ForeColor = System.Drawing.Color.Gray;
            this.Address.Location = new System.Drawing.Point(10, 182);
            this.Address.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Address.MaxLength = 300;
            this.Address.Name = "Address";
            this.Address.PlaceHolderText = "";
            this.Address.Size = new System.Drawing.Size(608, 23);
            this.Address.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(206, 677);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(135, 17);
            this.label2.TabIndex = 48;
            this.label2.Text = "board (Not Required)";
            // 
            // PurchaseOrderNumber
            // 
            this.PurchaseOrderNumber.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.PurchaseOrderNumber.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.PurchaseOrderNumber.ForeColor = System.Drawing.Color.Gray;
            this.PurchaseOrderNumber.Location = new System.Drawing.Point(10, 587);
            this.PurchaseOrderNumber.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.PurchaseOrderNumber.Name = "PurchaseOrderNumber";
            this.PurchaseOrderNumber.PlaceHolderText = "";
            this.PurchaseOrderNumber.Size = new System.Drawing.Size(300, 23);
            this.PurchaseOrderNumber.TabIndex = 49;
            // 
            // OrderBillingInfo
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(626, 744);
            this.Controls.Add(this.PurchaseOrderNumber);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.PreOrderChecklistLink);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.TermsOfUseLink);
            this.Controls.Add(this.BillToControlsPanel);
            this.Controls.Add(this.LastName);
            this.Controls.Add(this.FirstName);
            this.Controls.Add(this.DifferentBillingAddress);
            this.Controls.Add(this.ShippingAddressTitle);
            this.Controls.Add(this.tabctrlPaymentMethod);
            this.Controls.Add(this.labelContactUs);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.CCLockPicture);
            this.Controls.Add(this.AllowPublish);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.AgreeToTermsOfUse);
            this.Controls.Add(this.Comments);
            this.Controls.Add(this.FunctionOfPart);
            this.Controls.Add(this.pictureShippings);
            this.Controls.Add(this.Email);
            this.Controls.Add(this.Phone);
            this.Controls.Add(this.Company);
            this.Controls.Add(this.Country);
            this.Controls.Add(this.State);
            this.Controls.Add(this.Zip);
            this.Controls.Add(this.City);
            this.Controls.Add(this.Address);
            this.Controls.Add(this.buttonSubmit);
            this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OrderBillingInfo";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Order";
            this.Load += new System.EventHandler(this.OrderBillingInfo_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OrderBillingInfo_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureShippings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CCLockPicture)).EndInit();
            this.tabctrlPaymentMethod.ResumeLayout(false);
            this.tabCC.ResumeLayout(false);
            this.tabCC.PerformLayout();
            this.tabCCExt.ResumeLayout(false);
            this.tabCCExt.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCCTypes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureInfoCCHint)).EndInit();
            this.tabCheck.ResumeLayout(false);
            this.tabCheck.PerformLayout();
            this.tabPurchaseOrder.ResumeLayout(false);
            this.tabPurchaseOrder.PerformLayout();
            this.BillToControlsPanel.ResumeLayout(false);
            this.BillToControlsPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
