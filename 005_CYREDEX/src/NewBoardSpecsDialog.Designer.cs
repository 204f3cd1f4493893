namespace CYREDEX 
{
	public partial class NewBoardSpecsDialog : System.Windows.Forms.Form
		{
			/// <summary>
			/// Required method for Designer support - do not modify
			/// the contents of this method with the code editor.
			/// </summary>
			private void InitializeComponent()
			{
				this.components = new System.ComponentModel.Container();
				System.ComponentModel.ComponentResourceManager resources = new BlankImageResources(typeof(NewBoardSpecsDialog));
				this.Logo = new System.Windows.Forms.PictureBox();
				this.label1 = new System.Windows.Forms.Label();
				this.label2 = new System.Windows.Forms.Label();
				this.BoardWidth = new System.Windows.Forms.TextBox();
				this.BoardHeight = new System.Windows.Forms.TextBox();
				this.Unit_Inch = new System.Windows.Forms.RadioButton();
				this.Unit_MM = new System.Windows.Forms.RadioButton();
				this.label3 = new System.Windows.Forms.Label();
				this.NumberOfLayers = new System.Windows.Forms.ComboBox();
				this.label4 = new System.Windows.Forms.Label();
				this.comboCopperWeight = new System.Windows.Forms.ComboBox();
				this.PanelFlow = new System.Windows.Forms.Panel();
				this.labelPanelXY = new System.Windows.Forms.Label();
				this.FinishingCombo = new System.Windows.Forms.ComboBox();
				this.label13 = new System.Windows.Forms.Label();
				this.DifferentDesign = new System.Windows.Forms.Panel();
				this.textboxDifferentDesigns = new PlaceHolderTextBox();
				this.label5 = new System.Windows.Forms.Label();
				this.label16 = new System.Windows.Forms.Label();
				this.labelCommentsHeader = new System.Windows.Forms.Label();
				this.textboxSpecialComments = new System.Windows.Forms.TextBox();
				this.GoldFingersCombo = new System.Windows.Forms.ComboBox();
				this.StartButton = new System.Windows.Forms.Button();
				this.label14 = new System.Windows.Forms.Label();
				this.SilkScreenColor = new System.Windows.Forms.ComboBox();
				this.SolderMaskColor = new System.Windows.Forms.ComboBox();
				this.SilkScreen = new System.Windows.Forms.ComboBox();
				this.SolderMask = new System.Windows.Forms.ComboBox();
				this.label11 = new System.Windows.Forms.Label();
				this.label10 = new System.Windows.Forms.Label();
				this.label9 = new System.Windows.Forms.Label();
				this.label8 = new System.Windows.Forms.Label();
				this.PreviewBox = new System.Windows.Forms.PictureBox();
				this.PanelVertically = new PlaceHolderTextBox();
				this.PanelHorizontally = new PlaceHolderTextBox();
				this.LayoutLabel = new System.Windows.Forms.Label();
				this.Routing = new System.Windows.Forms.ComboBox();
				this.label7 = new System.Windows.Forms.Label();
				this.MaterialType = new System.Windows.Forms.ComboBox();
				this.label6 = new System.Windows.Forms.Label();
				this.MaterialThickness = new System.Windows.Forms.ComboBox();
				this.labelMaterialThickness = new System.Windows.Forms.Label();
				this.panelFourLayer = new System.Windows.Forms.Panel();
				this.linklabelChangeInnerNet = new System.Windows.Forms.LinkLabel();
				this.label15 = new System.Windows.Forms.Label();
				this.comboCopperWeightInner = new System.Windows.Forms.ComboBox();
				this.UnitLabel = new System.Windows.Forms.Label();
				this.FourLayerClearance = new System.Windows.Forms.TextBox();
				this.label12 = new System.Windows.Forms.Label();
				this.FourLayerNote = new System.Windows.Forms.TextBox();
				this.linklabelCustomShape = new System.Windows.Forms.LinkLabel();
				this.toolTips = new System.Windows.Forms.ToolTip(this.components);
				((System.ComponentModel.ISupportInitialize)(this.Logo)).BeginInit();
				this.PanelFlow.SuspendLayout();
				this.DifferentDesign.SuspendLayout();
				((System.ComponentModel.ISupportInitialize)(this.PreviewBox)).BeginInit();
				this.panelFourLayer.SuspendLayout();
				this.SuspendLayout();
				// 
				// Logo
				// 
				this.Logo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Logo.BackgroundImage")));
				this.Logo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
				this.Logo.Location = new System.Drawing.Point(16, 12);
				this.Logo.Name = "Logo";
				this.Logo.Size = new System.Drawing.Size(168, 32);
				this.Logo.TabIndex = 3;
				this.Logo.TabStop = false;
				// 
				// label1
				// 
				this.label1.Location = new System.Drawing.Point(18, 65);
				this.label1.Name = "label1";
				this.label1.Size = new System.Drawing.Size(152, 16);
				this.label1.TabIndex = 4;
				this.label1.Text = "Board Width:";
				this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// label2
				// 
				this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
				this.label2.Location = new System.Drawing.Point(266, 66);
				this.label2.Name = "label2";
				this.label2.Size = new System.Drawing.Size(126, 16);
				this.label2.TabIndex = 5;
				this.label2.Text = "Board Height:";
				this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// BoardWidth
				// 
				this.BoardWidth.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				this.BoardWidth.Location = new System.Drawing.Point(175, 62);
				this.BoardWidth.MaxLength = 20;
				this.BoardWidth.Name = "BoardWidth";
				this.BoardWidth.Size = new System.Drawing.Size(81, 22);
				this.BoardWidth.TabIndex = 6;
				// 
				// BoardHeight
				// 
				this.BoardHeight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				this.BoardHeight.Location = new System.Drawing.Point(396, 63);
				this.BoardHeight.MaxLength = 20;
				this.BoardHeight.Name = "BoardHeight";
				this.BoardHeight.Size = new System.Drawing.Size(81, 22);
				this.BoardHeight.TabIndex = 7;
				// 
				// Unit_Inch
				// 
				this.Unit_Inch.AutoSize = true;
				this.Unit_Inch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				this.Unit_Inch.Location = new System.Drawing.Point(531, 62);
				this.Unit_Inch.Name = "Unit_Inch";
				this.Unit_Inch.Size = new System.Drawing.Size(35, 20);
				this.Unit_Inch.TabIndex = 8;
				this.Unit_Inch.TabStop = true;
				this.Unit_Inch.Text = "in";
				this.Unit_Inch.UseVisualStyleBackColor = true;
				this.Unit_Inch.CheckedChanged += new System.EventHandler(this.Unit_Inch_CheckedChanged);
				// 
				// Unit_MM
				// 
				this.Unit_MM.AutoSize = true;
				this.Unit_MM.FlatAppearance.BorderColor = System.Drawing.Color.White;
				this.Unit_MM.FlatAppearance.BorderSize = 0;
				this.Unit_MM.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				this.Unit_MM.Location = new System.Drawing.Point(574, 62);
				this.Unit_MM.Name = "Unit_MM";
				this.Unit_MM.Size = new System.Drawing.Size(47, 20);
				this.Unit_MM.TabIndex = 9;
				this.Unit_MM.TabStop = true;
				this.Unit_MM.Text = "mm";
				this.Unit_MM.UseVisualStyleBackColor = true;
				this.Unit_MM.CheckedChanged += new System.EventHandler(this.Unit_MM_CheckedChanged);
				// 
				// label3
				// 
				this.label3.Location = new System.Drawing.Point(15, 94);
				this.label3.Name = "label3";
				this.label3.Size = new System.Drawing.Size(153, 16);
				this.label3.TabIndex = 10;
				this.label3.Text = "Number of Layers:";
				this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// NumberOfLayers
				// 
				this.NumberOfLayers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.NumberOfLayers.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				this.NumberOfLayers.FormattingEnabled = true;
				this.NumberOfLayers.Location = new System.Drawing.Point(173, 91);
				this.NumberOfLayers.MaxDropDownItems = 12;
				this.NumberOfLayers.Name = "NumberOfLayers";
				this.NumberOfLayers.Size = new System.Drawing.Size(185, 24);
				this.NumberOfLayers.TabIndex = 10;
				this.NumberOfLayers.SelectedIndexChanged += new System.EventHandler(this.NumberOfLayers_SelectedIndexChanged);
				// 
				// label4
				// 
				this.label4.Location = new System.Drawing.Point(379, 94);
				this.label4.Name = "label4";
				this.label4.Size = new System.Drawing.Size(173, 16);
				this.label4.TabIndex = 12;
				this.label4.Text = "Copper Weight:";
				this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// comboCopperWeight
				// 
				this.comboCopperWeight.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
				this.comboCopperWeight.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.comboCopperWeight.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				this.comboCopperWeight.FormattingEnabled = true;
				this.comboCopperWeight.Location = new System.Drawing.Point(558, 91);
				this.comboCopperWeight.MaxDropDownItems = 25;
				this.comboCopperWeight.Name = "comboCopperWeight";
				this.comboCopperWeight.Size = new System.Drawing.Size(289, 23);
				this.comboCopperWeight.TabIndex = 11;
				this.comboCopperWeight.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboCopperWeight_DrawItem);
				this.comboCopperWeight.SelectedIndexChanged += new System.EventHandler(this.comboCopperWeight_SelectedIndexChanged);
				// 
				// PanelFlow
				// 
				this.PanelFlow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)
				| System.Windows.Forms.AnchorStyles.Right)));
				this.PanelFlow.Controls.Add(this.labelPanelXY);
				this.PanelFlow.Controls.Add(this.FinishingCombo);
				this.PanelFlow.Controls.Add(this.label13);
				this.PanelFlow.Controls.Add(this.DifferentDesign);
				this.PanelFlow.Controls.Add(this.PanelVertically);
				this.PanelFlow.Controls.Add(this.PanelHorizontally);
				this.PanelFlow.Controls.Add(this.LayoutLabel);
				this.PanelFlow.Controls.Add(this.Routing);
				this.PanelFlow.Controls.Add(this.label7);
				this.PanelFlow.Controls.Add(this.MaterialType);
				this.PanelFlow.Controls.Add(this.label6);
				this.PanelFlow.Controls.Add(this.MaterialThickness);
				this.PanelFlow.Controls.Add(this.labelMaterialThickness);
				this.PanelFlow.Location = new System.Drawing.Point(12, 202);
				this.PanelFlow.Name = "PanelFlow";
				this.PanelFlow.Size = new System.Drawing.Size(837, 370);
				this.PanelFlow.TabIndex = 34;
				// 
				// labelPanelXY
				// 
				this.labelPanelXY.AutoSize = true;
				this.labelPanelXY.Location = new System.Drawing.Point(223, 74);
				this.labelPanelXY.Name = "labelPanelXY";
				this.labelPanelXY.Size = new System.Drawing.Size(16, 16);
				this.labelPanelXY.TabIndex = 58;
				this.labelPanelXY.Text = "X";
				// 
				// FinishingCombo
				// 
				this.FinishingCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
				this.FinishingCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.FinishingCombo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				this.FinishingCombo.FormattingEnabled = true;
				this.FinishingCombo.Location = new System.Drawing.Point(604, 38);
				this.FinishingCombo.MaxDropDownItems = 25;
				this.FinishingCombo.Name = "FinishingCombo";
				this.FinishingCombo.Size = new System.Drawing.Size(230, 23);
				this.FinishingCombo.TabIndex = 17;
				this.FinishingCombo.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.FinishingCombo_DrawItem);
				this.FinishingCombo.SelectedIndexChanged += new System.EventHandler(this.FinishingCombo_SelectedIndexChanged);
				// 
				// label13
				// 
				this.label13.Location = new System.Drawing.Point(489, 42);
				this.label13.Name = "label13";
				this.label13.Size = new System.Drawing.Size(108, 16);
				this.label13.TabIndex = 56;
				this.label13.Text = "Finish:";
				this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// DifferentDesign
				// 
				this.DifferentDesign.Anchor = System.Windows.Forms.AnchorStyles.Right 
				 | System.Windows.Forms.AnchorStyles.Bottom;
				
				this.DifferentDesign.Controls.Add(this.textboxDifferentDesigns);
				this.DifferentDesign.Controls.Add(this.label5);
				this.DifferentDesign.Controls.Add(this.label16);
				this.DifferentDesign.Controls.Add(this.labelCommentsHeader);
				this.DifferentDesign.Controls.Add(this.textboxSpecialComments);
				this.DifferentDesign.Controls.Add(this.GoldFingersCombo);
				this.DifferentDesign.Controls.Add(this.StartButton);
				this.DifferentDesign.Controls.Add(this.label14);
				this.DifferentDesign.Controls.Add(this.SilkScreenColor);
				this.DifferentDesign.Controls.Add(this.SolderMaskColor);
				this.DifferentDesign.Controls.Add(this.SilkScreen);
				this.DifferentDesign.Controls.Add(this.SolderMask);
				this.DifferentDesign.Controls.Add(this.label11);
				this.DifferentDesign.Controls.Add(this.label10);
				this.DifferentDesign.Controls.Add(this.label9);
				this.DifferentDesign.Controls.Add(this.label8);
				this.DifferentDesign.Controls.Add(this.PreviewBox);
				this.DifferentDesign.Location = new System.Drawing.Point(0, 103);
				this.DifferentDesign.Name = "DifferentDesign";
				this.DifferentDesign.Size = new System.Drawing.Size(837, 263);
				this.DifferentDesign.TabIndex = 55;
				// 
				// textboxDifferentDesigns
				// 
				this.textboxDifferentDesigns.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				this.textboxDifferentDesigns.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic);
				this.textboxDifferentDesigns.ForeColor = System.Drawing.Color.Gray;
				this.textboxDifferentDesigns.Location = new System.Drawing.Point(692, 49);
				this.textboxDifferentDesigns.MaxLength = 10;
				this.textboxDifferentDesigns.Name = "textboxDifferentDesigns";
				this.textboxDifferentDesigns.PlaceHolderText = "";
				this.textboxDifferentDesigns.Size = new System.Drawing.Size(69, 22);
				this.textboxDifferentDesigns.TabIndex = 70;
				// 
				// label5
				// 
				this.label5.Location = new System.Drawing.Point(525, 51);
				this.label5.Name = "label5";
				this.label5.Size = new System.Drawing.Size(164, 16);
				this.label5.TabIndex = 69;
				this.label5.Text = "Unique Designs:";
				this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// label16
				// 
				this.label16.ForeColor = System.Drawing.Color.DarkGreen;
				this.label16.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
				this.label16.Location = new System.Drawing.Point(311, 82);
				this.label16.Name = "label16";
				this.label16.Size = new System.Drawing.Size(522, 18);
				this.label16.TabIndex = 68;
				this.label16.Text = "Specify material type and any other  specifications not selected above";
				this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// labelCommentsHeader
				// 
				this.labelCommentsHeader.AutoSize = true;
				this.labelCommentsHeader.Location = new System.Drawing.Point(238, 79);
				this.labelCommentsHeader.Name = "labelCommentsHeader";
				this.labelCommentsHeader.Size = new System.Drawing.Size(75, 16);
				this.labelCommentsHeader.TabIndex = 67;
				this.labelCommentsHeader.Text = "Comments:";
				// 
				// textboxSpecialComments
				// 
				this.textboxSpecialComments.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				this.textboxSpecialComments.Location = new System.Drawing.Point(241, 103);
				this.textboxSpecialComments.MaxLength = 12000;
				this.textboxSpecialComments.Multiline = true;
				this.textboxSpecialComments.Name = "textboxSpecialComments";
				this.textboxSpecialComments.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
				this.textboxSpecialComments.Size = new System.Drawing.Size(594, 101);
				this.textboxSpecialComments.TabIndex = 26;
				// 
				// GoldFingersCombo
				// 
				this.GoldFingersCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
				this.GoldFingersCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.GoldFingersCombo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				this.GoldFingersCombo.FormattingEnabled = true;
				this.GoldFingersCombo.Location = new System.Drawing.Point(693, 12);
				this.GoldFingersCombo.MaxDropDownItems = 25;
				this.GoldFingersCombo.Name = "GoldFingersCombo";
				this.GoldFingersCombo.Size = new System.Drawing.Size(141, 23);
				this.GoldFingersCombo.TabIndex = 24;
				this.GoldFingersCombo.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.GoldFingersCombo_DrawItem);
				this.GoldFingersCombo.SelectedIndexChanged += new System.EventHandler(this.GoldFingersCombo_SelectedIndexChanged);
				// 
				// StartButton
				// 
				this.StartButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom 
				| System.Windows.Forms.AnchorStyles.Right)));
				this.StartButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(194)))), ((int)(((byte)(121)))));
				this.StartButton.FlatAppearance.BorderSize = 0;
				this.StartButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				this.StartButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
				this.StartButton.ForeColor = System.Drawing.Color.White;
				this.StartButton.Location = new System.Drawing.Point(723, 229);
				this.StartButton.Name = "StartButton";
				this.StartButton.Size = new System.Drawing.Size(112, 32);
				this.StartButton.TabIndex = 27;
				this.StartButton.Text = "Start";
				this.StartButton.UseVisualStyleBackColor = false;
				this.StartButton.Click += new System.EventHandler(this.StartButton_Click);
				// 
				// label14
				// 
				this.label14.Location = new System.Drawing.Point(525, 16);
				this.label14.Name = "label14";
				this.label14.Size = new System.Drawing.Size(164, 16);
				this.label14.TabIndex = 58;
				this.label14.Text = "Hard Gold Fingers:";
				this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// SilkScreenColor
				// 
				this.SilkScreenColor.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
				this.SilkScreenColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.SilkScreenColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				this.SilkScreenColor.FormattingEnabled = true;
				this.SilkScreenColor.Location = new System.Drawing.Point(361, 47);
				this.SilkScreenColor.MaxDropDownItems = 12;
				this.SilkScreenColor.Name = "SilkScreenColor";
				this.SilkScreenColor.Size = new System.Drawing.Size(148, 23);
				this.SilkScreenColor.TabIndex = 23;
				this.SilkScreenColor.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.SilkScreenColor_DrawItem);
				this.SilkScreenColor.SelectedIndexChanged += new System.EventHandler(this.SilkScreenColor_SelectedIndexChanged);
				// 
				// SolderMaskColor
				// 
				this.SolderMaskColor.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
				this.SolderMaskColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.SolderMaskColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				this.SolderMaskColor.FormattingEnabled = true;
				this.SolderMaskColor.Location = new System.Drawing.Point(361, 12);
				this.SolderMaskColor.MaxDropDownItems = 12;
				this.SolderMaskColor.Name = "SolderMaskColor";
				this.SolderMaskColor.Size = new System.Drawing.Size(148, 23);
				this.SolderMaskColor.TabIndex = 22;
				this.SolderMaskColor.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.SolderMaskColor_DrawItem);
				this.SolderMaskColor.SelectedIndexChanged += new System.EventHandler(this.SolderMaskColor_SelectedIndexChanged);
				// 
				// SilkScreen
				// 
				this.SilkScreen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.SilkScreen.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				this.SilkScreen.FormattingEnabled = true;
				this.SilkScreen.Location = new System.Drawing.Point(144, 226);
				this.SilkScreen.MaxDropDownItems = 12;
				this.SilkScreen.Name = "SilkScreen";
				this.SilkScreen.Size = new System.Drawing.Size(141, 24);
				this.SilkScreen.TabIndex = 21;
				this.SilkScreen.Visible = false;
				this.SilkScreen.SelectedIndexChanged += new System.EventHandler(this.SilkScreen_SelectedIndexChanged);
				// 
				// SolderMask
				// 
				this.SolderMask.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.SolderMask.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				this.SolderMask.FormattingEnabled = true;
				this.SolderMask.Location = new System.Drawing.Point(144, 226);
				this.SolderMask.MaxDropDownItems = 12;
				this.SolderMask.Name = "SolderMask";
				this.SolderMask.Size = new System.Drawing.Size(141, 24);
				this.SolderMask.TabIndex = 20;
				this.SolderMask.Visible = false;
				this.SolderMask.SelectedIndexChanged += new System.EventHandler(this.SolderMask_SelectedIndexChanged);
				// 
				// label11
				// 
				this.label11.Location = new System.Drawing.Point(238, 16);
				this.label11.Name = "label11";
				this.label11.Size = new System.Drawing.Size(119, 16);
				this.label11.TabIndex = 59;
				this.label11.Text = "Solder Mask:";
				this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// label10
				// 
				this.label10.AutoSize = true;
				this.label10.Location = new System.Drawing.Point(22, 229);
				this.label10.Name = "label10";
				this.label10.Size = new System.Drawing.Size(108, 16);
				this.label10.TabIndex = 58;
				this.label10.Text = "Silk Screen - del:";
				this.label10.Visible = false;
				// 
				// label9
				// 
				this.label9.Location = new System.Drawing.Point(239, 50);
				this.label9.Name = "label9";
				this.label9.Size = new System.Drawing.Size(118, 16);
				this.label9.TabIndex = 57;
				this.label9.Text = "Silk Screen:";
				this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// label8
				// 
				this.label8.AutoSize = true;
				this.label8.Location = new System.Drawing.Point(22, 229);
				this.label8.Name = "label8";
				this.label8.Size = new System.Drawing.Size(116, 16);
				this.label8.TabIndex = 56;
				this.label8.Text = "Solder Mask - del:";
				this.label8.Visible = false;
				// 
				// PreviewBox
				// 
				this.PreviewBox.Location = new System.Drawing.Point(26, 5);
				this.PreviewBox.Name = "PreviewBox";
				this.PreviewBox.Size = new System.Drawing.Size(196, 199);
				this.PreviewBox.TabIndex = 55;
				this.PreviewBox.TabStop = false;
				// 
				// PanelVertically
				// 
				this.PanelVertically.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				this.PanelVertically.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic);
				this.PanelVertically.ForeColor = System.Drawing.Color.Gray;
				this.PanelVertically.Location = new System.Drawing.Point(255, 71);
				this.PanelVertically.MaxLength = 10;
				this.PanelVertically.Name = "PanelVertically";
				this.PanelVertically.PlaceHolderText = "";
				this.PanelVertically.Size = new System.Drawing.Size(69, 22);
				this.PanelVertically.TabIndex = 19;
				// 
				// PanelHorizontally
				// 
				this.PanelHorizontally.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				this.PanelHorizontally.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic);
				this.PanelHorizontally.ForeColor = System.Drawing.Color.Gray;
				this.PanelHorizontally.Location = new System.Drawing.Point(137, 71);
				this.PanelHorizontally.MaxLength = 10;
				this.PanelHorizontally.Name = "PanelHorizontally";
				this.PanelHorizontally.PlaceHolderText = "";
				this.PanelHorizontally.Size = new System.Drawing.Size(69, 22);
				this.PanelHorizontally.TabIndex = 18;
				// 
				// LayoutLabel
				// 
				this.LayoutLabel.Location = new System.Drawing.Point(21, 74);
				this.LayoutLabel.Name = "LayoutLabel";
				this.LayoutLabel.Size = new System.Drawing.Size(109, 16);
				this.LayoutLabel.TabIndex = 41;
				this.LayoutLabel.Text = "Layout:";
				this.LayoutLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// Routing
				// 
				this.Routing.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
				this.Routing.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.Routing.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				this.Routing.FormattingEnabled = true;
				this.Routing.Location = new System.Drawing.Point(138, 38);
				this.Routing.Name = "Routing";
				this.Routing.Size = new System.Drawing.Size(290, 23);
				this.Routing.TabIndex = 16;
				this.Routing.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.Routing_DrawItem);
				this.Routing.SelectedIndexChanged += new System.EventHandler(this.Routing_SelectedIndexChanged_1);
				// 
				// label7
				// 
				this.label7.Location = new System.Drawing.Point(10, 42);
				this.label7.Name = "label7";
				this.label7.Size = new System.Drawing.Size(124, 16);
				this.label7.TabIndex = 39;
				this.label7.Text = "Board Type:";
				this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// MaterialType
				// 
				this.MaterialType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.MaterialType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				this.MaterialType.FormattingEnabled = true;
				this.MaterialType.Location = new System.Drawing.Point(138, 3);
				this.MaterialType.MaxDropDownItems = 25;
				this.MaterialType.Name = "MaterialType";
				this.MaterialType.Size = new System.Drawing.Size(290, 24);
				this.MaterialType.TabIndex = 14;
				this.MaterialType.SelectedIndexChanged += new System.EventHandler(this.MaterialType_SelectedIndexChanged);
				// 
				// label6
				// 
				this.label6.Location = new System.Drawing.Point(10, 7);
				this.label6.Name = "label6";
				this.label6.Size = new System.Drawing.Size(123, 16);
				this.label6.TabIndex = 37;
				this.label6.Text = "Material Type:";
				this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// MaterialThickness
				// 
				this.MaterialThickness.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
				this.MaterialThickness.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.MaterialThickness.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				this.MaterialThickness.FormattingEnabled = true;
				this.MaterialThickness.Location = new System.Drawing.Point(604, 3);
				this.MaterialThickness.MaxDropDownItems = 12;
				this.MaterialThickness.Name = "MaterialThickness";
				this.MaterialThickness.Size = new System.Drawing.Size(230, 23);
				this.MaterialThickness.TabIndex = 15;
				this.MaterialThickness.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.MaterialThickness_DrawItem);
				this.MaterialThickness.SelectedIndexChanged += new System.EventHandler(this.MaterialThickness_SelectedIndexChanged);
				// 
				// labelMaterialThickness
				// 
				this.labelMaterialThickness.Location = new System.Drawing.Point(446, 7);
				this.labelMaterialThickness.Name = "labelMaterialThickness";
				this.labelMaterialThickness.Size = new System.Drawing.Size(152, 16);
				this.labelMaterialThickness.TabIndex = 35;
				this.labelMaterialThickness.Text = "Material Thickness:";
				this.labelMaterialThickness.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// panelFourLayer
				// 
				this.panelFourLayer.Controls.Add(this.linklabelChangeInnerNet);
				this.panelFourLayer.Controls.Add(this.label15);
				this.panelFourLayer.Controls.Add(this.comboCopperWeightInner);
				this.panelFourLayer.Controls.Add(this.UnitLabel);
				this.panelFourLayer.Controls.Add(this.FourLayerClearance);
				this.panelFourLayer.Controls.Add(this.label12);
				this.panelFourLayer.Controls.Add(this.FourLayerNote);
				this.panelFourLayer.Location = new System.Drawing.Point(12, 119);
				this.panelFourLayer.Name = "panelFourLayer";
				this.panelFourLayer.Size = new System.Drawing.Size(837, 83);
				this.panelFourLayer.TabIndex = 35;
				// 
				// linklabelChangeInnerNet
				// 
				this.linklabelChangeInnerNet.AutoSize = true;
				this.linklabelChangeInnerNet.Location = new System.Drawing.Point(549, 13);
				this.linklabelChangeInnerNet.Name = "linklabelChangeInnerNet";
				this.linklabelChangeInnerNet.Size = new System.Drawing.Size(213, 16);
				this.linklabelChangeInnerNet.TabIndex = 39;
				this.linklabelChangeInnerNet.TabStop = true;
				this.linklabelChangeInnerNet.Text = "Change inner layer net assignment";
				this.linklabelChangeInnerNet.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linklabelChangeInnerNet_LinkClicked);
				// 
				// label15
				// 
				this.label15.Location = new System.Drawing.Point(368, 48);
				this.label15.Name = "label15";
				this.label15.Size = new System.Drawing.Size(171, 16);
				this.label15.TabIndex = 38;
				this.label15.Text = "Copper Weight Inner:";
				this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// comboCopperWeightInner
				// 
				this.comboCopperWeightInner.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
				this.comboCopperWeightInner.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.comboCopperWeightInner.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				this.comboCopperWeightInner.FormattingEnabled = true;
				this.comboCopperWeightInner.Location = new System.Drawing.Point(546, 44);
				this.comboCopperWeightInner.MaxDropDownItems = 25;
				this.comboCopperWeightInner.Name = "comboCopperWeightInner";
				this.comboCopperWeightInner.Size = new System.Drawing.Size(290, 23);
				this.comboCopperWeightInner.TabIndex = 13;
				this.comboCopperWeightInner.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboCopperWeightInner_DrawItem);
				this.comboCopperWeightInner.SelectedIndexChanged += new System.EventHandler(this.comboCopperWeightInner_SelectedIndexChanged);
				// 
				// UnitLabel
				// 
				this.UnitLabel.AutoSize = true;
				this.UnitLabel.Location = new System.Drawing.Point(324, 50);
				this.UnitLabel.Name = "UnitLabel";
				this.UnitLabel.Size = new System.Drawing.Size(18, 16);
				this.UnitLabel.TabIndex = 37;
				this.UnitLabel.Text = "in";
				// 
				// FourLayerClearance
				// 
				this.FourLayerClearance.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				this.FourLayerClearance.Location = new System.Drawing.Point(237, 47);
				this.FourLayerClearance.MaxLength = 20;
				this.FourLayerClearance.Name = "FourLayerClearance";
				this.FourLayerClearance.Size = new System.Drawing.Size(81, 22);
				this.FourLayerClearance.TabIndex = 12;
				// 
				// label12
				// 
				this.label12.Location = new System.Drawing.Point(4, 50);
				this.label12.Name = "label12";
				this.label12.Size = new System.Drawing.Size(228, 16);
				this.label12.TabIndex = 1;
				this.label12.Text = "Width of clearance around holes:";
				this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// 
				// FourLayerNote
				// 
				this.FourLayerNote.BackColor = System.Drawing.SystemColors.Control;
				this.FourLayerNote.BorderStyle = System.Windows.Forms.BorderStyle.None;
				this.FourLayerNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
				this.FourLayerNote.ForeColor = System.Drawing.Color.DarkGreen;
				this.FourLayerNote.Location = new System.Drawing.Point(25, 5);
				this.FourLayerNote.Multiline = true;
				this.FourLayerNote.Name = "FourLayerNote";
				this.FourLayerNote.ReadOnly = true;
				this.FourLayerNote.Size = new System.Drawing.Size(470, 38);
				this.FourLayerNote.TabIndex = 0;
				this.FourLayerNote.TabStop = false;
				this.FourLayerNote.Text = "For 4-layer boards  the internal layers are solid planes. By default the planes a" +
					"re assigned the Ground and Power nets";
				// 
				// linklabelCustomShape
				// 
				this.linklabelCustomShape.AutoSize = true;
				this.linklabelCustomShape.Location = new System.Drawing.Point(700, 62);
				this.linklabelCustomShape.Name = "linklabelCustomShape";
				this.linklabelCustomShape.Size = new System.Drawing.Size(94, 16);
				this.linklabelCustomShape.TabIndex = 36;
				this.linklabelCustomShape.TabStop = true;
				this.linklabelCustomShape.Text = "Custom shape";
				this.linklabelCustomShape.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linklabelCustomShape_LinkClicked);
				// 
				// NewBoardSpecsDialog
				// 
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
				this.ClientSize = new System.Drawing.Size(861, 582);
				this.Controls.Add(this.linklabelCustomShape);
				this.Controls.Add(this.panelFourLayer);
				this.Controls.Add(this.PanelFlow);
				this.Controls.Add(this.comboCopperWeight);
				this.Controls.Add(this.label4);
				this.Controls.Add(this.NumberOfLayers);
				this.Controls.Add(this.label3);
				this.Controls.Add(this.Unit_MM);
				this.Controls.Add(this.Unit_Inch);
				this.Controls.Add(this.BoardHeight);
				this.Controls.Add(this.BoardWidth);
				this.Controls.Add(this.label2);
				this.Controls.Add(this.label1);
				this.Controls.Add(this.Logo);
				this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
				this.KeyPreview = true;
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				this.Name = "NewBoardSpecsDialog";
				this.ShowInTaskbar = false;
				this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
				this.Text = "Board Specifications";
				this.Load += new System.EventHandler(this.NewBoardSpecsDialog_Load);
				this.Shown += new System.EventHandler(this.NewBoardSpecsDialog_Shown);
				this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NewBoardSpecsDialog_KeyDown);
				((System.ComponentModel.ISupportInitialize)(this.Logo)).EndInit();
				this.PanelFlow.ResumeLayout(false);
				this.PanelFlow.PerformLayout();
				this.DifferentDesign.ResumeLayout(false);
				this.DifferentDesign.PerformLayout();
				((System.ComponentModel.ISupportInitialize)(this.PreviewBox)).EndInit();
				this.panelFourLayer.ResumeLayout(false);
				this.panelFourLayer.PerformLayout();
				this.ResumeLayout(false);
				this.PerformLayout();

		}
		}
}
