/*
 * Tab page that lets a user pick a firmware file, download it to the matrix over an ADM link on a
 * worker thread, and view the firmware versions the rack reports for the matrix and for each panel
 * slot. Typing or browsing to a path parses the file into a Firmware object kept at the top of the
 * combo, and Download streams that file's lines to the link. HandleConnectedEvent must run before
 * a download, since it creates the link and hooks the progress and completion events that drive
 * the progress bar and result text. Rack text replies arrive through CheckRackFirmwareMessage and
 * CheckPanelFirmwareMessage, and Clear Slot sends a diagnostic request and then asks Main for
 * fresh firmware info.
 */
namespace RackUtils
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Windows.Forms;
	using System.Threading;
	using System.Text;
	using System.Linq;

	using Ems.Comms.ADM;
	using Ems.Model.Configuration;
	using Ems.Common;
	using ADM = Ems.Comms.ADM;

	public class FirmwareTabPage: TabPage
	{
		/// <summary>
		/// Type-column text of a slot with no firmware; the Clear Slot button stays disabled while
		/// such a row is selected.
		/// </summary>
		const string EmptyPanelFirmwareType = "-";
		/// <summary>
		/// Number of placeholder rows ClearPanelFirmware rebuilds, shown as slots 1 to 4.
		/// </summary>
		const int NumberOfSlots = 4;
		const string InvalidLabel = "** Invalid or unknown file format **";
		const string MissingLabel = "** File does not exist **";

		private readonly RackUtils Main;

		private System.Windows.Forms.GroupBox _firmwareDownloadGroupBox;
		private System.Windows.Forms.ComboBox _firmwareFilenameCombo;
		private System.Windows.Forms.Button _browseButton;
		private System.Windows.Forms.Button _downloadButton;
		private System.Windows.Forms.TextBox _firmwareHeaderTextbox;
		private System.Windows.Forms.TextBox _rackVersionTextbox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListView _panelFirmwareListView;
		private System.Windows.Forms.ColumnHeader _panelFirmwareSlotColumnHeader;
		private System.Windows.Forms.ColumnHeader _panelFirmwareTypeColumnHeader;
		private System.Windows.Forms.ColumnHeader _panelFirmwareVersionColumnHeader;
		private System.Windows.Forms.TextBox _downloadCompleteTextbox;
		private System.Windows.Forms.Panel _panelFirmwareSidePanel;
		private System.Windows.Forms.Button _clearPanelSlotButton;
		private System.Windows.Forms.ProgressBar _downloadProgressBar;
		private System.Windows.Forms.OpenFileDialog _openFirmwareDialog;

		private ADM.UDPADM _adm = null;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;

		private System.ComponentModel.Container components = null;
		Thread downloadThread = null;
		bool _downloading = false;
		/// <summary>
		/// Snapshot of the combo text taken on the UI thread when Download is clicked, so the
		/// worker never reads the control.
		/// </summary>
		string _downloadFilename = null;
		/// <summary>
		/// Set when the user commits a combo pick so the TextChanged that follows is skipped once.
		/// </summary>
		bool _selectionChangeBeingCommitted = false;
		/// <summary>
		/// Re-entrancy guard: filename_TextChanged edits the combo, which raises TextChanged again.
		/// </summary>
		bool _changing = false;

		public FirmwareTabPage(RackUtils main)
		{
			Main = main;
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();

				// Disposing this page also closes Main's host connection if it is still open.
				if (Main.Hci != null && Main.Hci.ConnectionState == HostComputerInterface.ConnectionState.Open)
					Main.Hci.Disconnect();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._openFirmwareDialog = new System.Windows.Forms.OpenFileDialog();
			this._firmwareDownloadGroupBox = new System.Windows.Forms.GroupBox();
			this._firmwareFilenameCombo = new System.Windows.Forms.ComboBox();
			this._browseButton = new System.Windows.Forms.Button();
			this._downloadButton = new System.Windows.Forms.Button();
			this._firmwareHeaderTextbox = new System.Windows.Forms.TextBox();
			this._rackVersionTextbox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this._panelFirmwareListView = new System.Windows.Forms.ListView();
			this._panelFirmwareSlotColumnHeader = new System.Windows.Forms.ColumnHeader();
			this._panelFirmwareTypeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this._panelFirmwareVersionColumnHeader = new System.Windows.Forms.ColumnHeader();
			this._downloadCompleteTextbox = new System.Windows.Forms.TextBox();
			this._panelFirmwareSidePanel = new System.Windows.Forms.Panel();
			this._clearPanelSlotButton = new System.Windows.Forms.Button();
			this._downloadProgressBar = new System.Windows.Forms.ProgressBar();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this._firmwareDownloadGroupBox.SuspendLayout();
			this._panelFirmwareSidePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _openFirmwareDialog
			// 
			this._openFirmwareDialog.Filter = "All Firmware (*.4k*)|*.4k*|Matrix firmware (*.4kr)|*.4kr|Panel Firmware (*.4kp)|" +
				"*.4kp|All files (*.*)|*.*";
			this._openFirmwareDialog.HelpRequest += new System.EventHandler(this.openFirmwareDialog_HelpRequest);
			// 
			// _firmwareDownloadGroupBox
			// 
			this._firmwareDownloadGroupBox.Controls.Add(this._firmwareFilenameCombo);
			this._firmwareDownloadGroupBox.Controls.Add(this._browseButton);
			this._firmwareDownloadGroupBox.Controls.Add(this._downloadButton);
			this._firmwareDownloadGroupBox.Controls.Add(this._firmwareHeaderTextbox);
			this._firmwareDownloadGroupBox.Location = new System.Drawing.Point(2, 3);
			this._firmwareDownloadGroupBox.Name = "_firmwareDownloadGroupBox";
			this._firmwareDownloadGroupBox.Size = new System.Drawing.Size(424, 93);
			this._firmwareDownloadGroupBox.TabIndex = 7;
			this._firmwareDownloadGroupBox.TabStop = false;
			this._firmwareDownloadGroupBox.Text = "Firmware Download";
			// 
			// _firmwareFilenameCombo
			// 
			this._firmwareFilenameCombo.ItemHeight = 13;
			this._firmwareFilenameCombo.Location = new System.Drawing.Point(2, 17);
			this._firmwareFilenameCombo.Name = "_firmwareFilenameCombo";
			this._firmwareFilenameCombo.Size = new System.Drawing.Size(348, 21);
			this._firmwareFilenameCombo.TabIndex = 0;
			this._firmwareFilenameCombo.TextChanged += new System.EventHandler(this.filename_TextChanged);
			this._firmwareFilenameCombo.SelectedIndexChanged += new System.EventHandler(this.FirmwareFilenameCombo_SelectedIndexChanged);
			this._firmwareFilenameCombo.SelectionChangeCommitted += new System.EventHandler(this._firmwareFilenameCombo_SelectionChangeCommitted);
			// 
			// _browseButton
			// 
			this._browseButton.Location = new System.Drawing.Point(350, 16);
			this._browseButton.Name = "_browseButton";
			this._browseButton.Size = new System.Drawing.Size(72, 23);
			this._browseButton.TabIndex = 2;
			this._browseButton.Text = "Browse...";
			this._browseButton.Click += new System.EventHandler(this.Browse_Click);
			// 
			// _downloadButton
			// 
			this._downloadButton.Location = new System.Drawing.Point(359, 69);
			this._downloadButton.Name = "_downloadButton";
			this._downloadButton.Size = new System.Drawing.Size(64, 23);
			this._downloadButton.TabIndex = 3;
			this._downloadButton.Text = "Download";
			this._downloadButton.Click += new System.EventHandler(this.downloadButton_Click);
			// 
			// _firmwareHeaderTextbox
			// 
			this._firmwareHeaderTextbox.Location = new System.Drawing.Point(2, 39);
			this._firmwareHeaderTextbox.Multiline = true;
			this._firmwareHeaderTextbox.Name = "_firmwareHeaderTextbox";
			this._firmwareHeaderTextbox.ReadOnly = true;
			this._firmwareHeaderTextbox.Size = new System.Drawing.Size(420, 51);
			this._firmwareHeaderTextbox.TabIndex = 1;
			this._firmwareHeaderTextbox.Text = "";
			// 
			// _rackVersionTextbox
			// 
			this._rackVersionTextbox.Location = new System.Drawing.Point(194, 126);
			this._rackVersionTextbox.Multiline = true;
			this._rackVersionTextbox.Name = "_rackVersionTextbox";
			this._rackVersionTextbox.ReadOnly = true;
			this._rackVersionTextbox.Size = new System.Drawing.Size(236, 35);
			this._rackVersionTextbox.TabIndex = 1;
			this._rackVersionTextbox.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(10, 109);
			this.label1.Name = "label1";
			this.label1.TabIndex = 8;
			this.label1.Text = "Panel Firmware";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(195, 109);
			this.label2.Name = "label2";
			this.label2.TabIndex = 8;
			this.label2.Text = "Matrix Firmware";
			// 
			// _panelFirmwareListView
			// 
			this._panelFirmwareListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																									 this._panelFirmwareSlotColumnHeader,
																									 this._panelFirmwareTypeColumnHeader,
																									 this._panelFirmwareVersionColumnHeader});
			this._panelFirmwareListView.FullRowSelect = true;
			this._panelFirmwareListView.Location = new System.Drawing.Point(10, 126);
			this._panelFirmwareListView.MultiSelect = false;
			this._panelFirmwareListView.Name = "_panelFirmwareListView";
			this._panelFirmwareListView.Size = new System.Drawing.Size(172, 82);
			this._panelFirmwareListView.TabIndex = 6;
			this._panelFirmwareListView.View = System.Windows.Forms.View.Details;
			this._panelFirmwareListView.SelectedIndexChanged += new System.EventHandler(this.PanelFirmwareListView_SelectedIndexChanged);
			// 
			// _panelFirmwareSlotColumnHeader
			// 
			this._panelFirmwareSlotColumnHeader.Text = "Slot";
			this._panelFirmwareSlotColumnHeader.Width = 30;
			// 
			// _panelFirmwareTypeColumnHeader
			// 
			this._panelFirmwareTypeColumnHeader.Text = "Type";
			this._panelFirmwareTypeColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this._panelFirmwareTypeColumnHeader.Width = 50;
			// 
			// _panelFirmwareVersionColumnHeader
			// 
			this._panelFirmwareVersionColumnHeader.Text = "Version";
			this._panelFirmwareVersionColumnHeader.Width = 80;
			// 
			// _downloadCompleteTextbox
			// 
			this._downloadCompleteTextbox.Location = new System.Drawing.Point(2, 221);
			this._downloadCompleteTextbox.Name = "_downloadCompleteTextbox";
			this._downloadCompleteTextbox.ReadOnly = true;
			this._downloadCompleteTextbox.Size = new System.Drawing.Size(426, 20);
			this._downloadCompleteTextbox.TabIndex = 5;
			this._downloadCompleteTextbox.Text = "";
			this._downloadCompleteTextbox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// _panelFirmwareSidePanel
			// 
			this._panelFirmwareSidePanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._panelFirmwareSidePanel.Controls.Add(this._clearPanelSlotButton);
			this._panelFirmwareSidePanel.Location = new System.Drawing.Point(175, 168);
			this._panelFirmwareSidePanel.Name = "_panelFirmwareSidePanel";
			this._panelFirmwareSidePanel.Size = new System.Drawing.Size(215, 40);
			this._panelFirmwareSidePanel.TabIndex = 9;
			// 
			// _clearPanelSlotButton
			// 
			this._clearPanelSlotButton.Enabled = false;
			this._clearPanelSlotButton.Location = new System.Drawing.Point(13, 7);
			this._clearPanelSlotButton.Name = "_clearPanelSlotButton";
			this._clearPanelSlotButton.TabIndex = 0;
			this._clearPanelSlotButton.Text = "Clear Slot";
			this._clearPanelSlotButton.Click += new System.EventHandler(this.ClearPanelSlotButton_Click);
			// 
			// _downloadProgressBar
			// 
			this._downloadProgressBar.Location = new System.Drawing.Point(2, 221);
			this._downloadProgressBar.Name = "_downloadProgressBar";
			this._downloadProgressBar.Size = new System.Drawing.Size(426, 18);
			this._downloadProgressBar.TabIndex = 4;
			this._downloadProgressBar.Visible = false;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(276, 98);
			this.button1.Name = "button1";
			this.button1.TabIndex = 10;
			this.button1.Text = "button1";
			this.button1.Visible = false;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(356, 100);
			this.button2.Name = "button2";
			this.button2.TabIndex = 11;
			this.button2.Text = "button2";
			this.button2.Visible = false;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// FirmwareTabPage
			// 
			this.ClientSize = new System.Drawing.Size(430, 245);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this._firmwareDownloadGroupBox);
			this.Controls.Add(this._rackVersionTextbox);
			this.Controls.Add(this._panelFirmwareListView);
			this.Controls.Add(this.label2);
			this.Controls.Add(this._downloadProgressBar);
			this.Controls.Add(this._panelFirmwareSidePanel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this._downloadCompleteTextbox);
			this.Name = "FirmwareTabPage";
			this.Text = "Firmware";
			this._firmwareDownloadGroupBox.ResumeLayout(false);
			this._panelFirmwareSidePanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		public void SendRawMessage(ADM.MessageCode code, ADM.MessageFlags flags, byte[] rawData)
		{
			// Frame is one code byte, one flags byte, then the payload; a 3-byte payload gives a
			// 5-byte frame, and a null payload gives just the 2 header bytes.
			int rawLength = 0;
			if (rawData != null)
				rawLength = rawData.Length;

			BigEndianByteArray be = new BigEndianByteArray(2 + rawLength);
			int i = 0;
			be.Write((byte)code, ref i);
			be.Write((byte)flags, ref i);
			if (rawLength > 0)
				rawData.CopyTo(be, 2);

			Main.Hci.Request(be);
		}
		public void SendDiagnosticRequest(ADM.DiagnosticCode code)
		{
			// The shorter overloads pad every parameter they lack with zero and forward to the
			// full overload.
			SendDiagnosticRequest (code, 0, 0, 0, 0, 0, 0, 0, 0);
		}

		public void SendDiagnosticRequest(ADM.DiagnosticCode code, ushort p1, ushort p2)
		{
			SendDiagnosticRequest (code, p1, p2, 0, 0, 0, 0, 0, 0);
		}

		public void SendDiagnosticRequest(ADM.DiagnosticCode code, ushort p1, ushort p2, ushort p3, ushort p4)
		{
			SendDiagnosticRequest (code, p1, p2, p3, p4, 0, 0, 0, 0);
		}

		public void SendDiagnosticRequest(ADM.DiagnosticCode code, ushort p1, ushort p2, ushort p3, ushort p4, ushort p5, ushort p6)
		{
			SendDiagnosticRequest (code, p1, p2, p3, p4, p5, p6, 0, 0);
		}

		public void SendDiagnosticRequest(ADM.DiagnosticCode code, ushort p1, ushort p2, ushort p3, ushort p4, ushort p5, ushort p6, ushort p7, ushort p8)
		{
			// Fills the 16 bytes with the code then p1 through p7, each as a 16-bit value written
			// high byte first, and sends them as a DiagnosticRequest with default flags.
			BigEndianByteArray be = new BigEndianByteArray(16);
			int i = 0;

			be.Write((ushort)code, ref i);
			be.Write(p1, ref i);
			be.Write(p2, ref i);
			be.Write(p3, ref i);
			be.Write(p4, ref i);
			be.Write(p5, ref i);
			be.Write(p6, ref i);
			be.Write(p7, ref i);

			SendRawMessage(ADM.MessageCode.DiagnosticRequest, new ADM.MessageFlags(),
				be);
		}

		public void CheckRackFirmwareMessage(string message)
		{
			// Shows the rack's matrix firmware reply exactly as received.
			_rackVersionTextbox.Text = message;
		}

		/// <summary>
		/// Expects seven space-separated words in the form of the samples below, the last one the
		/// rest of the line; any other shape throws.
		/// </summary>
		public void CheckPanelFirmwareMessage(string message)
		{
			//panel firmware 1 type IRIS3 version - 4,00,57
			//panel firmware 2 type NONE version ---
			//panel firmware 3 type MITSUBISHI version D,00,23
			//panel firmware 4 type SONY version D,02,18
			string[] words = message.Split(new char[] { ' ' }, 7);
			if (words.Length != 7)
				throw new Exception("expected 7 words");

			if (words[0].ToLower() != "panel")
				throw new Exception("expected the word panel");

			if (words[1].ToLower() != "firmware")
				throw new Exception("expected the word firmware");

			if (words[3].ToLower() != "type")
				throw new Exception("expected the word type");

			if (words[5].ToLower() != "version")
				throw new Exception("expected the word version");

			// Slots are numbered from 1 in the message and from 0 in the list, so "panel firmware
			// 3 ..." updates row index 2; a non-numeric slot word throws here.
			int slot = Convert.ToInt32(words[2])-1;
			string type = words[4];
			string version = words[6];

			RegisterPanelFirmware(slot,type,version);
		}

		public void ClearPanelFirmware()
		{
			_panelFirmwareListView.Items.Clear();
			// Rebuilds four placeholder rows after emptying the list.
			ResetPanelFirmware(NumberOfSlots-1);
		}

		private void ResetPanelFirmware(int end)
		{
			// Only appends rows from the current count up to index end, never removes; with 0 rows
			// and end 3 it adds rows "1" to "4", and with end below the count it adds nothing.
			for (int i = _panelFirmwareListView.Items.Count; i< end+1; i++)
			{
				ListViewItem item = _panelFirmwareListView.Items.Add("" + (i+1));
				System.Diagnostics.Debug.Assert (item.Index == i);
				item.SubItems.Add (EmptyPanelFirmwareType);
				item.SubItems.Add ("-");
			}
		}

		private void RegisterPanelFirmware(int slot, string type, string version)
		{
			// Grows the list first so the slot index exists, even beyond the four default rows.
			ResetPanelFirmware(slot);

			ListViewItem item = _panelFirmwareListView.Items [slot];
			string itemText = item.Text;
			// Clearing SubItems also drops the item's own text, which is its first subitem, so the
			// slot number is saved and put back before the type and version are added.
			item.SubItems.Clear ();
			item.Text = itemText;
			item.SubItems.AddRange (new string[] { type, version });
		}

		public void Browse_Click(object sender, EventArgs args)
		{
			// Seeds the dialog with the current text; on OK the new text raises TextChanged, which
			// loads the file.
			_openFirmwareDialog.FileName = _firmwareFilenameCombo.Text;
			DialogResult result = _openFirmwareDialog.ShowDialog();
			if (result == DialogResult.OK)
				_firmwareFilenameCombo.Text = _openFirmwareDialog.FileName;
		}

		private void openFirmwareDialog_HelpRequest(object sender, EventArgs args)
		{
			// Adds the dialog's file name as a plain string item and selects it.
			_firmwareFilenameCombo.SelectedIndex = _firmwareFilenameCombo.Items.Add(_openFirmwareDialog.FileName);
		}

		/// <summary>
		/// Null when nothing is selected or the selection is a plain string rather than a parsed
		/// Firmware.
		/// </summary>
		public Firmware CurrentFirmware {get{return _firmwareFilenameCombo.SelectedItem as Firmware;}}

		private void downloadButton_Click(object sender, EventArgs args)
		{
			if (!IsDownloading && CurrentFirmware != null)
			{
				// Panel firmware gets a three-way prompt: Yes disables all panel downloads first,
				// No downloads as is, Cancel or closing aborts; other firmware only needs a Yes.
				if (CurrentFirmware is PanelFirmware)
					switch (MessageBox.Show("Download of "+CurrentFirmware.Description+"\nDisable all panel downloads before sending?", "Download firmware", MessageBoxButtons.YesNoCancel))
				{
					case DialogResult.Yes:
						//disable panel downloads
						Main.PanelFirmwareControlTabPage.DisableAllPanelDownloads();
						Debug.WriteLine ("DISABLE PANEL DOWNLOADS THEN DOWNLOAD");
						break;
					case DialogResult.No:
						Debug.WriteLine ("JUST DOWNLOAD");
						break;
					default:
						//cancel download
						return;
				}
				else if (MessageBox.Show("Download of "+CurrentFirmware.Description+"\nAre you sure?", "Download firmware", MessageBoxButtons.YesNo) != DialogResult.Yes)
					return;

				Debug.WriteLine("DOWNLOADING...");
				_downloadCompleteTextbox.Text = "";
				_downloadProgressBar.Value = 0;
				_downloadProgressBar.Visible = true;
				_downloadFilename = _firmwareFilenameCombo.Text;
				// The worker thread streams the file; success and progress come back through the
				// link's events hooked in HandleConnectedEvent.
				downloadThread = new Thread(new ThreadStart(DownloadThread));
				downloadThread.Start();				
			}
		}

		private bool IsDownloading
		{
			get
			{
				// True only once a thread has been created and the worker has set _downloading;
				// HandleDownloadResult clears it.
				if (downloadThread == null) return false;
				if (_downloading) return true;

				return false;
			}
		}

		private void DownloadThread()
		{
			_downloading = true;
			// Reads the path the combo text held when Download was clicked, not the selected
			// Firmware object.
			StreamReader firmwareReader = null;
			Stream admStream = null;
			try
			{
				firmwareReader = new StreamReader(_downloadFilename);

				admStream = _adm.OpenRawDownloadStream();
				_adm.StartDownload(false);//not verbose

				string str;
				do
				{
					str = firmwareReader.ReadLine();
					if (str != null)
					{
						str += "\n";
						// Each line is sent with a single "\n" ending whatever line ending the
						// file used, encoded as ASCII.
						byte[] bytebuf = Encoding.ASCII.GetBytes(str);
						admStream.Write(bytebuf, 0, bytebuf.Length);
					}
				}
				while (str != null);
			}
			catch (Exception e)
			{
				// A file or link that fails ends the download as Failed, on the form's thread.
				Debug.WriteLine(e);
				BeginInvoke(new DownloadResultHandler(HandleDownloadResult), DownloadResult.Failed, TimeSpan.Zero);
			}
			finally
			{
				if (firmwareReader != null)
					firmwareReader.Close();
				if (admStream != null)
					admStream.Close();
			}
		}

		private void HandleDownloadResult(DownloadResult result, TimeSpan time)
		{
			// Shows the outcome and elapsed time, hides the bar, ends the downloading state, then
			// asks Main for firmware info so the lists show what the rack now reports.
			_downloadCompleteTextbox.Text = "Download finished : "+result+" : "+time;
			_downloadProgressBar.Visible = false;
			_downloading = false;

			Main.RequestFirmwareInfo();
		}

		private void HandleDownloadProgress(int current, int total)
		{
			// Converts to a whole percentage, e.g. current 30 of total 120 gives 25.
			_downloadProgressBar.Value = current*100/total;
		}

		private void PanelFirmwareListView_SelectedIndexChanged(object sender, EventArgs args)
		{
			// With no selection the button keeps its previous state.
			if (_panelFirmwareListView.SelectedItems.Count > 0)
			{
				ListViewItem item = _panelFirmwareListView.SelectedItems[0];
				if (item.SubItems[1].Text == EmptyPanelFirmwareType)
					_clearPanelSlotButton.Enabled = false;
				else
					_clearPanelSlotButton.Enabled = true;
			}
		}

		private void ClearPanelSlotButton_Click(object sender, EventArgs args)
		{
			if (_panelFirmwareListView.SelectedItems.Count > 0)
			{
				_clearPanelSlotButton.Enabled = false;
				// Passes the selected zero-based row index as the second parameter, then requests
				// firmware info so the list refreshes.
				SendDiagnosticRequest(ADM.DiagnosticCode.LicenseAdmin, (ushort)1962, (ushort)_panelFirmwareListView.SelectedIndices[0]);
				Main.RequestFirmwareInfo();
			}

		}

		private void filename_TextChanged(object sender, EventArgs args)
		{
			// A committed pick has already selected an item, so the text change it causes is
			// ignored once.
			if (_selectionChangeBeingCommitted)
			{
				_selectionChangeBeingCommitted = false;
				return;
			}

			if (_changing) return;
			_changing = true;
			// A trailing space makes the trimmed text a new string entry at the top and selects
			// it, which also trims the combo text.
			if (_firmwareFilenameCombo.Text.EndsWith(" "))
			{
				//change in firmware
				_firmwareFilenameCombo.Items.Insert(0,_firmwareFilenameCombo.Text.Trim());
				_firmwareFilenameCombo.SelectedIndex = 0;
			}
				
			string filename = _firmwareFilenameCombo.Text;
			_firmwareHeaderTextbox.Text = "Reading file '"+filename+"':\r\n";
			try
			{
				FileInfo fi = new FileInfo(filename);
				if (fi.Exists)
				{
					// ReadFile returning null means the file exists but was not recognised.
					Firmware fw = Firmware.ReadFile(fi);
					if (fw == null)
					{
						_firmwareHeaderTextbox.Text += InvalidLabel;
					}
					else
					{
						//remove any duplicates
						Firmware exists = null;
						// Matches on file name, trimmed and case-insensitive, so a re-read file
						// replaces its old entry instead of adding a second one.
						foreach (Firmware item in _firmwareFilenameCombo.Items.OfType<Firmware>())
						{
							if (item.Filename.Trim().ToLower() == fw.Filename.Trim().ToLower())
							{
								exists = item;
								break;
							}
						}
						_firmwareFilenameCombo.Items.Remove(exists);
						_firmwareFilenameCombo.Items.Insert(0,fw);
						// Selecting the new entry raises SelectedIndexChanged, which replaces the
						// header text with the firmware's description and details.
						_firmwareFilenameCombo.SelectedIndex = 0;
					}
				}
				else
				{
					_firmwareHeaderTextbox.Text += MissingLabel;
				}
			}
			catch (Exception e) { Debug.WriteLine(e); _firmwareHeaderTextbox.Text += e.Message; }
			finally { _changing = false; }
		}

		private void FirmwareFilenameCombo_SelectedIndexChanged(object sender, EventArgs args)
		{
			Firmware firmware = _firmwareFilenameCombo.SelectedItem as Firmware;
			// Plain string entries leave the header text as it is.
			if (firmware != null)
				_firmwareHeaderTextbox.Text = firmware.Description+"\r\n"+firmware.Details;
		}

		private void _firmwareFilenameCombo_SelectionChangeCommitted(object sender, EventArgs args)
		{
			_selectionChangeBeingCommitted = true;
		}

		public void Clear()
		{
			_downloadCompleteTextbox.Clear();
		}

		/// <summary>
		/// Write-only switch for the Download button.
		/// </summary>
		public bool DownloadEnabled {set {_downloadButton.Enabled = value;}}

		public void HandleDisconnectedEvent(object sender, HostComputerInterface.ReplyHCIEventArgs args) 
		{
			// While downloading, a lost host connection is passed to the ADM link as a broadcast
			// with class 0, code -3 and a lost-connection text.
			if (IsDownloading)
				_adm.RaiseBroadcastMessage(0, -3, "Lost connection to matrix");
		}

		public void HandleBroadcastEvent(object sender, HostComputerInterface.ReplyHCIBCastEventArgs args) 
		{
			// Rack broadcasts reach the ADM link only during a download; otherwise they are
			// dropped here.
			if (IsDownloading)
				_adm.RaiseBroadcastMessage((int)args.GetMessageClass(), (int)args.GetMessageCode(), args.GetBCastMessage());
		}

		public void HandleConnectedEvent(object sender, HostComputerInterface.ReplyHCIEventArgs args) 
		{
			_adm = ADM.UDPADM.newAdmConnection(Main.HostName);
			// Attached once for each connection's link, before any download on it starts.
			_adm.onDownloadProgress += new DownloadProgressHandler(HandleDownloadProgress);
			_adm.onDownloadComplete += new DownloadResultHandler(HandleDownloadResult);
		}

		private void button1_Click(object sender, EventArgs args)
		{
			// Hidden button: creates and opens a fresh link without hooking the progress and
			// completion handlers.
			_adm = ADM.UDPADM.newAdmConnection(Main.HostName);
			_adm.Open(Main.HostName);
		}

		private void button2_Click(object sender, EventArgs args)
		{
			// Hidden button: asks the current link for a soft matrix reset, so a link must already
			// exist.
			_adm.RequestMatrixReset(Ems.ResetType.Soft);
		}
	}
}
