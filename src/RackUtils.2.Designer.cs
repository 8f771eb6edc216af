using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RackUtils
{
	public partial class RackUtils
	{
		private Label _hostAddressLabel;
		private TextBox _hostAddressTextBox;
		private Label _hostPortLabel;
		private Button _connectButton;
		private Button _disconnectButton;
		private Button _resetButton;
		private Button _systemInfoButton;
		private TabControl _tabControl;
		private ListBox _matricesListBox;
		private ListView _messageList;
		private ColumnHeader _timeColumnHeader;
		private ColumnHeader _classColumnHeader;
		private ColumnHeader _codeColumnHeader;
		private ColumnHeader _messageColumnHeader;
		private Panel _topPanel;
		private NumericUpDown _numberOfMessagesNumericUpDown;
		private CheckBox _followMessagesCheckBox;
		private GroupBox _messageControlGroupBox;
		private Button _clearMessagesButton;
		private Button _flushMessagesButton;
		private Label _matricesListBoxLabel;
		private Label _numberOfMessagesLabel;
		private NumericUpDown _hostPortNumeric;
		private MainMenu _mainMenu;
		private MenuItem _helpMenuItem;
		private MenuItem _helpAboutMenuItem;
		private MenuItem _fileMenuItem;
		private MenuItem _fileOpenMenuItem;
		private MenuItem _fileExitMenuItem;
		private ListBox _keysetsListBox;

		#region Windows Forms Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RackUtils));
			this._hostAddressTextBox = new TextBox();
			this._hostAddressLabel = new Label();
			this._connectButton = new Button();
			this._disconnectButton = new Button();
			this._hostPortLabel = new Label();
			this._resetButton = new Button();
			this._tabControl = new TabControl();
			this._keysetsListBox = new ListBox();
			this._matricesListBox = new ListBox();
			this._systemInfoButton = new Button();
			this._messageList = new ListView();
			this._timeColumnHeader = new ColumnHeader();
			this._classColumnHeader = new ColumnHeader();
			this._codeColumnHeader = new ColumnHeader();
			this._messageColumnHeader = new ColumnHeader();
			this._topPanel = new Panel();
			this._hostPortNumeric = new NumericUpDown();
			this._matricesListBoxLabel = new Label();
			this._messageControlGroupBox = new GroupBox();
			this._numberOfMessagesNumericUpDown = new NumericUpDown();
			this._followMessagesCheckBox = new CheckBox();
			this._clearMessagesButton = new Button();
			this._flushMessagesButton = new Button();
			this._numberOfMessagesLabel = new Label();
			this._mainMenu = new MainMenu();
			this._fileMenuItem = new MenuItem();
			this._fileOpenMenuItem = new MenuItem();
			this._fileExitMenuItem = new MenuItem();
			this._helpMenuItem = new MenuItem();
			this._helpAboutMenuItem = new MenuItem();
			this._topPanel.SuspendLayout();
			((ISupportInitialize)(this._hostPortNumeric)).BeginInit();
			this._messageControlGroupBox.SuspendLayout();
			((ISupportInitialize)(this._numberOfMessagesNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// _hostAddressTextBox
			// 
			this._hostAddressTextBox.Location = new System.Drawing.Point(5, 23);
			this._hostAddressTextBox.Name = "_hostAddressTextBox";
			this._hostAddressTextBox.Size = new Size(124, 20);
			this._hostAddressTextBox.TabIndex = 0;
			this._hostAddressTextBox.Text = "";
			// 
			// _hostAddressLabel
			// 
			this._hostAddressLabel.Location = new System.Drawing.Point(14, 9);
			this._hostAddressLabel.Name = "_hostAddressLabel";
			this._hostAddressLabel.Size = new Size(69, 12);
			this._hostAddressLabel.TabIndex = 1;
			this._hostAddressLabel.Text = "IP Address: ";
			this._hostAddressLabel.TextAlign = ContentAlignment.MiddleRight;
			// 
			// _connectButton
			// 
			this._connectButton.Location = new System.Drawing.Point(103, 66);
			this._connectButton.Name = "_connectButton";
			this._connectButton.Size = new Size(74, 23);
			this._connectButton.TabIndex = 2;
			this._connectButton.Text = "Connect";
			this._connectButton.Click += new EventHandler(this.ConnectButton_Click);
			// 
			// _disconnectButton
			// 
			this._disconnectButton.Location = new System.Drawing.Point(103, 91);
			this._disconnectButton.Name = "_disconnectButton";
			this._disconnectButton.Size = new Size(74, 23);
			this._disconnectButton.TabIndex = 2;
			this._disconnectButton.Text = "Disconnect";
			this._disconnectButton.Click += new EventHandler(this.DisconnectButton_Click);
			// 
			// _hostPortLabel
			// 
			this._hostPortLabel.Location = new System.Drawing.Point(123, 6);
			this._hostPortLabel.Name = "_hostPortLabel";
			this._hostPortLabel.Size = new Size(41, 15);
			this._hostPortLabel.TabIndex = 1;
			this._hostPortLabel.Text = "Port: ";
			this._hostPortLabel.TextAlign = ContentAlignment.MiddleRight;
			// 
			// _resetButton
			// 
			this._resetButton.Location = new System.Drawing.Point(103, 141);
			this._resetButton.Name = "_resetButton";
			this._resetButton.Size = new Size(74, 23);
			this._resetButton.TabIndex = 7;
			this._resetButton.Text = "Reset";
			this._resetButton.Click += new EventHandler(this.ResetButton_Click);
			// 
			// _tabControl
			// 
			this._tabControl.Location = new System.Drawing.Point(185, 6);
			this._tabControl.Name = "_tabControl";
			this._tabControl.SelectedIndex = 0;
			this._tabControl.Size = new Size(442, 272);
			this._tabControl.TabIndex = 8;
			// 
			// _keysetsListBox
			// 
			this._keysetsListBox.Location = new System.Drawing.Point(4, 18);
			this._keysetsListBox.Name = "_keysetsListBox";
			this._keysetsListBox.Size = new Size(132, 225);
			this._keysetsListBox.TabIndex = 0;
			// 
			// _matricesListBox
			// 
			this._matricesListBox.Location = new System.Drawing.Point(13, 66);
			this._matricesListBox.Name = "_matricesListBox";
			this._matricesListBox.Size = new Size(86, 108);
			this._matricesListBox.TabIndex = 9;
			this._matricesListBox.DoubleClick += new EventHandler(this.MatricesListBox_DoubleClick);
			this._matricesListBox.SelectedIndexChanged += new EventHandler(this.MatricesListBox_SelectedIndexChanged);
			// 
			// _systemInfoButton
			// 
			this._systemInfoButton.Location = new System.Drawing.Point(103, 116);
			this._systemInfoButton.Name = "_systemInfoButton";
			this._systemInfoButton.Size = new Size(74, 23);
			this._systemInfoButton.TabIndex = 7;
			this._systemInfoButton.Text = "System Info";
			this._systemInfoButton.Click += new EventHandler(this.SystemInfoButton_Click);
			// 
			// _messageList
			// 
			this._messageList.Columns.AddRange(new ColumnHeader[] {
																	  this._timeColumnHeader,
																	  this._classColumnHeader,
																	  this._codeColumnHeader,
																	  this._messageColumnHeader});
			this._messageList.Dock = DockStyle.Fill;
			this._messageList.FullRowSelect = true;
			this._messageList.GridLines = true;
			this._messageList.Location = new System.Drawing.Point(0, 279);
			this._messageList.Name = "_messageList";
			this._messageList.Size = new Size(642, 137);
			this._messageList.TabIndex = 10;
			this._messageList.View = System.Windows.Forms.View.Details;
			// 
			// _timeColumnHeader
			// 
			this._timeColumnHeader.Text = "Time";
			this._timeColumnHeader.Width = 130;
			// 
			// _classColumnHeader
			// 
			this._classColumnHeader.Text = "Class";
			this._classColumnHeader.TextAlign = HorizontalAlignment.Center;
			// 
			// _codeColumnHeader
			// 
			this._codeColumnHeader.Text = "Code";
			this._codeColumnHeader.TextAlign = HorizontalAlignment.Center;
			// 
			// _messageColumnHeader
			// 
			this._messageColumnHeader.Text = "Message";
			this._messageColumnHeader.Width = 360;
			// 
			// _topPanel
			// 
			this._topPanel.Controls.Add(this._hostPortNumeric);
			this._topPanel.Controls.Add(this._matricesListBoxLabel);
			this._topPanel.Controls.Add(this._messageControlGroupBox);
			this._topPanel.Controls.Add(this._matricesListBox);
			this._topPanel.Controls.Add(this._resetButton);
			this._topPanel.Controls.Add(this._systemInfoButton);
			this._topPanel.Controls.Add(this._disconnectButton);
			this._topPanel.Controls.Add(this._connectButton);
			this._topPanel.Controls.Add(this._hostAddressTextBox);
			this._topPanel.Controls.Add(this._hostPortLabel);
			this._topPanel.Controls.Add(this._tabControl);
			this._topPanel.Dock = DockStyle.Top;
			this._topPanel.Location = new System.Drawing.Point(0, 0);
			this._topPanel.Name = "_topPanel";
			this._topPanel.Size = new Size(642, 279);
			this._topPanel.TabIndex = 11;
			// 
			// _hostPortNumeric
			// 
			this._hostPortNumeric.Location = new System.Drawing.Point(132, 23);
			this._hostPortNumeric.Maximum = new Decimal(new int[] {
																	  2054,
																	  0,
																	  0,
																	  0});
			this._hostPortNumeric.Minimum = new Decimal(new int[] {
																	  2048,
																	  0,
																	  0,
																	  0});
			this._hostPortNumeric.Name = "_hostPortNumeric";
			this._hostPortNumeric.Size = new Size(50, 20);
			this._hostPortNumeric.TabIndex = 14;
			this._hostPortNumeric.Value = new Decimal(new int[] {
																	2053,
																	0,
																	0,
																	0});
			// 
			// _matricesListBoxLabel
			// 
			this._matricesListBoxLabel.Location = new System.Drawing.Point(30, 51);
			this._matricesListBoxLabel.Name = "_matricesListBoxLabel";
			this._matricesListBoxLabel.Size = new Size(59, 13);
			this._matricesListBoxLabel.TabIndex = 13;
			this._matricesListBoxLabel.Text = "Matrices";
			// 
			// _messageControlGroupBox
			// 
			this._messageControlGroupBox.Controls.Add(this._numberOfMessagesNumericUpDown);
			this._messageControlGroupBox.Controls.Add(this._followMessagesCheckBox);
			this._messageControlGroupBox.Controls.Add(this._clearMessagesButton);
			this._messageControlGroupBox.Controls.Add(this._flushMessagesButton);
			this._messageControlGroupBox.Controls.Add(this._numberOfMessagesLabel);
			this._messageControlGroupBox.Location = new System.Drawing.Point(-1, 199);
			this._messageControlGroupBox.Name = "_messageControlGroupBox";
			this._messageControlGroupBox.Size = new Size(177, 79);
			this._messageControlGroupBox.TabIndex = 12;
			this._messageControlGroupBox.TabStop = false;
			this._messageControlGroupBox.Text = "Message Control";
			// 
			// _numberOfMessagesNumericUpDown
			// 
			this._numberOfMessagesNumericUpDown.Location = new System.Drawing.Point(16, 47);
			this._numberOfMessagesNumericUpDown.Maximum = new Decimal(new int[] {
																					1000,
																					0,
																					0,
																					0});
			this._numberOfMessagesNumericUpDown.Minimum = new Decimal(new int[] {
																					50,
																					0,
																					0,
																					0});
			this._numberOfMessagesNumericUpDown.Name = "_numberOfMessagesNumericUpDown";
			this._numberOfMessagesNumericUpDown.Size = new Size(62, 20);
			this._numberOfMessagesNumericUpDown.TabIndex = 10;
			this._numberOfMessagesNumericUpDown.Value = new Decimal(new int[] {
																				  200,
																				  0,
																				  0,
																				  0});
			// 
			// _followMessagesCheckBox
			// 
			this._followMessagesCheckBox.Checked = true;
			this._followMessagesCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this._followMessagesCheckBox.Location = new System.Drawing.Point(82, 47);
			this._followMessagesCheckBox.Name = "_followMessagesCheckBox";
			this._followMessagesCheckBox.Size = new Size(59, 24);
			this._followMessagesCheckBox.TabIndex = 11;
			this._followMessagesCheckBox.Text = "Follow";
			// 
			// _clearMessagesButton
			// 
			this._clearMessagesButton.Location = new System.Drawing.Point(82, 23);
			this._clearMessagesButton.Name = "_clearMessagesButton";
			this._clearMessagesButton.Size = new Size(41, 23);
			this._clearMessagesButton.TabIndex = 7;
			this._clearMessagesButton.Text = "Clear";
			this._clearMessagesButton.Click += new EventHandler(this.clearMessagesButton_Click);
			// 
			// _flushMessagesButton
			// 
			this._flushMessagesButton.Location = new System.Drawing.Point(127, 23);
			this._flushMessagesButton.Name = "_flushMessagesButton";
			this._flushMessagesButton.Size = new Size(41, 23);
			this._flushMessagesButton.TabIndex = 7;
			this._flushMessagesButton.Text = "Flush";
			this._flushMessagesButton.Click += new EventHandler(this._flushMessagesButton_Click);
			// 
			// _numberOfMessagesLabel
			// 
			this._numberOfMessagesLabel.Location = new System.Drawing.Point(17, 34);
			this._numberOfMessagesLabel.Name = "_numberOfMessagesLabel";
			this._numberOfMessagesLabel.Size = new Size(59, 13);
			this._numberOfMessagesLabel.TabIndex = 13;
			this._numberOfMessagesLabel.Text = "Buffer size";
			// 
			// _mainMenu
			// 
			this._mainMenu.MenuItems.AddRange(new MenuItem[] {
																 this._fileMenuItem,
																 this._helpMenuItem});
			// 
			// _fileMenuItem
			// 
			this._fileMenuItem.Index = 0;
			this._fileMenuItem.MenuItems.AddRange(new MenuItem[] {
																	 this._fileOpenMenuItem,
																	 this._fileExitMenuItem});
			this._fileMenuItem.Text = "&File";
			// 
			// _fileOpenMenuItem
			// 
			this._fileOpenMenuItem.Index = 0;
			this._fileOpenMenuItem.Text = "&Open";
			this._fileOpenMenuItem.Click += new EventHandler(this.FileOpenMenuItem_Click);
			// 
			// _fileExitMenuItem
			// 
			this._fileExitMenuItem.Index = 1;
			this._fileExitMenuItem.Text = "E&xit";
			this._fileExitMenuItem.Click += new System.EventHandler(this.FileExitMenuItem_Click);
			// 
			// _helpMenuItem
			// 
			this._helpMenuItem.Index = 1;
			this._helpMenuItem.MenuItems.AddRange(new MenuItem[] {
																	 this._helpAboutMenuItem});
			this._helpMenuItem.Text = "&Help";
			// 
			// _helpAboutMenuItem
			// 
			this._helpAboutMenuItem.Index = 0;
			this._helpAboutMenuItem.Text = "&About";
			this._helpAboutMenuItem.Click += new EventHandler(this.HelpAboutMenuItem_Click);
			// 
			// RackUtils
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(642, 416);
			this.Controls.Add(this._messageList);
			this.Controls.Add(this._hostAddressLabel);
			this.Controls.Add(this._topPanel);
			this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			this.Menu = this._mainMenu;
			this.Name = "RackUtils";
			this.Text = "Rack Utils";
			this._topPanel.ResumeLayout(false);
			((ISupportInitialize)(this._hostPortNumeric)).EndInit();
			this._messageControlGroupBox.ResumeLayout(false);
			((ISupportInitialize)(this._numberOfMessagesNumericUpDown)).EndInit();
			this.ResumeLayout(false);

		}		


		#endregion // Windows Forms Designer generated code
	}
}
