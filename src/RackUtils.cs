/*
 * Main form of a tool that connects to a rack over a HostComputerInterface link and sends it raw
 * and diagnostic messages. It also lists matrices read from a remoting configuration service. The
 * constructor reads app settings, builds the four tab pages and adds only the enabled ones,
 * attaches the HCI handlers, and fills the matrices list from the active configuration. Connect
 * runs on a worker delegate and reads and updates controls through Invoke. SetConnectionState
 * enables buttons and colours the form for each stage. Broadcast messages fill a size-capped list
 * and are passed on to the firmware tab.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Sockets;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;

using Ems.Common;

using Ems.Core;
using Ems.Model.Configuration;

using Ems.Comms.ADM;



namespace RackUtils
{
	/// <summary>
	/// Main window of the rack utility.
	/// </summary>
	public partial class RackUtils : Form
	{
		#region Private Methods

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the thread that runs the message
		/// loop.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new RackUtils());
		}

		#endregion // Private Methods



		private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(RackUtils));


		#region Construct/Destruct

		/// <summary>
		/// Settings are read before InitializeComponent, and the tab pages are built after it
		/// because they are added to _tabControl, which InitializeComponent creates.
		/// </summary>
		public RackUtils()
		{
			// Kept when the remotingUrlPrefix setting is absent or reading it throws.
			string url = "tcp://localhost:9100/";
			try
			{
				string urlPrefix = ConfigurationSettings.AppSettings["remotingUrlPrefix"];
				if (urlPrefix != null)
					url = urlPrefix;
			}
			catch{}
			UrlPrefix = url;

			try
			{
				// A value Convert.ToBoolean cannot parse throws, and the throw is swallowed, so
				// the field keeps its default of false.
				string item = ConfigurationSettings.AppSettings["useNewFirmwareInfoMessage"];
				if (item != null) 
					this._useNewFirmwareInfoMessage = Convert.ToBoolean(item);
			}
			catch{}

			InitializeComponent();

			this._fileOpenMenuItem.Shortcut = Shortcut.CtrlO;

			// Every page is constructed even when its setting leaves it off the tab control,
			// because other methods call into the firmware and time pages regardless.
			this._firmwareTabPage = new FirmwareTabPage(this);
			if (GetConfigBool("firmwareTabEnabled"))
				this._tabControl.TabPages.Add(this._firmwareTabPage);

			this._panelFirmwareControlTabPage = new PanelFirmwareControlTabPage(this);
			if (GetConfigBool("panelFirmwareTabEnabled"))
				this._tabControl.TabPages.Add(this._panelFirmwareControlTabPage);

			this._timeTabPage = new TimeTabPage(this);
			if (GetConfigBool("timeTabEnabled"))
				this._tabControl.TabPages.Add(this._timeTabPage);

			this._unMuteTabPage = new UnMuteTabPage(this);
			if (GetConfigBool("unMuteTabEnabled"))
				this._tabControl.TabPages.Add(this._unMuteTabPage);

			// These handlers are attached before any connection can be opened, so no connect,
			// disconnect, broadcast or time event can arrive unhandled.
			this._hci.AttachConnectEvent(new HostComputerInterface.ReplyConnectionHandler(HandleConnectedEvent));
			this._hci.AttachDisconnectEvent(new HostComputerInterface.ReplyDisconnectionHandler(HandleDisconnectedEvent));
			this._hci.AttachBCastEvent(new HostComputerInterface.ReplyBCastHandler(HandleBroadcastEvent));
			// Time events reach the time page even when that page was not added to the tab
			// control.
			this._hci.AttachTimeEvent(new HostComputerInterface.ReplyTimeHandler(this._timeTabPage.HandleTimeEvent));

			// A roughly fifteen-year lease and renewal time keeps remoting leases from expiring
			// while the tool runs.
			TimeSpan infinity = TimeSpan.FromDays(5475); // 15*365
			LifetimeServices.LeaseTime = infinity;
			LifetimeServices.RenewOnCallTime = infinity;
			
			Ems.Common.BackEnd.RegisterClientRemotingChannel();

			// Starts in Closed, which enables Connect and the address controls and disables
			// Disconnect.
			SetConnectionState(ConnectionState.Closed);			
			if (ConfigurationModelServer == null)
			{
				this._connectedToService = false;				
			}
			else
			{
				this._connectedToService = true;
				try
				{
					// Matrices are taken from a Node's direct children, or one level deeper under
					// a GeminiSystem; other children are ignored. If anything throws, matrices
					// already added stay listed, but ConnectedToService reports false.
					ConfigurationModel cm = ConfigurationModelServer.ActiveConfiguration;
					this._net = cm.Top;
					foreach (ConfigurationModelObject o in this.Net.Children)
					{
						Node node = o as Node;
						if (node != null)
						{
							foreach (ConfigurationModelObject o2 in node.Children)
							{
								if (o2 is Matrix)
									this._matricesListBox.Items.Add(new MatrixHolder(o2 as Matrix));
								else if (o2 is GeminiSystem)
								{
									foreach (ConfigurationModelObject o3 in o2.Children)
										if (o3 is Matrix)
											this._matricesListBox.Items.Add(new MatrixHolder(o3 as Matrix));
								}
							}
						}
					}
				}
				catch(Exception e)
				{				
					this._connectedToService = false;
					if (Log.IsErrorEnabled)
						Log.Error("Exception when getting active configuration", e);
				}
			}
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				// Disconnect is called only when the link is open, the same test used by
				// SendRawMessage and IsHciConnected.
				if (this._hci != null && this._hci.ConnectionState == HostComputerInterface.ConnectionState.Open)
					this._hci.Disconnect();
			}
			base.Dispose( disposing );
		}

		#endregion // Construct/Destruct

		#region Private Attributes

		private FirmwareTabPage _firmwareTabPage;
		private UnMuteTabPage _unMuteTabPage;
		private TimeTabPage _timeTabPage;
		private PanelFirmwareControlTabPage _panelFirmwareControlTabPage;
		private ConfigurationModelObject _net;

		private readonly string UrlPrefix;

		/// <summary>
		/// A missing key gives null, which Convert.ToBoolean turns into false; an unparseable value
		/// throws and also yields false. Only values such as "true" turn a tab on.
		/// </summary>
		private bool GetConfigBool(string key)
		{
			try {
				return Convert.ToBoolean(this.GetConfigString(key));
			}
			catch {
				return false;
			}
		}
		/// <summary>
		/// Returns null both when the key is absent and when reading the settings throws.
		/// </summary>
		private string GetConfigString(string key)
		{
			try {
				string value = ConfigurationSettings.AppSettings[key];
				if (value != null) 
					return value;
			}
			catch {
			}
			return null;
		}


		#endregion //Private Attributes

		#region Public Properties & Attributes

		public FirmwareTabPage FirmwareTabPage
		{
			get { return this._firmwareTabPage; }
		}

		public UnMuteTabPage UnMuteTabPage
		{
			get { return this._unMuteTabPage; }
		}

		public TimeTabPage TimeTabPage
		{
			get { return this._timeTabPage; }
		}

		public PanelFirmwareControlTabPage PanelFirmwareControlTabPage
		{
			get { return this._panelFirmwareControlTabPage; }
		}


		public HostComputerInterface.HCI Hci
		{
			get { return this._hci; }
		}

		public string HostName
		{
			get { return this._hostAddressTextBox.Text; }
		}

		public IConfigurationModelServer ConfigurationModelServer
		{
			get {
				// Each read asks Activator.GetObject for a new proxy; nothing is cached between
				// calls.
				return (IConfigurationModelServer)Activator.GetObject(typeof(IConfigurationModelServer), UrlPrefix +"Ems.RemotingServer");
			}
		}

		public ICoreServer CoreServer
		{
			get {
                return (ICoreServer)Activator.GetObject(typeof(ICoreServer), UrlPrefix + "Ems.RemotingServer");
			}
		}
		#endregion //Public Properties & Attributes


		#region Public Methods

		/// <summary>
		/// Layout is one byte of code, one byte of flags, then rawData from offset 2. A 16-byte
		/// diagnostic payload therefore becomes an 18-byte message. When the link is not open the
		/// call does nothing.
		/// </summary>
		public void SendRawMessage(MessageCode code, MessageFlags flags, byte[] rawData)
		{
			if (this._hci != null && this._hci.ConnectionState == HostComputerInterface.ConnectionState.Open)
			{
				int size = 0;
				if (rawData != null)
					size = rawData.Length;
				BigEndianByteArray message = new BigEndianByteArray(2 + size);
				int offset = 0;
				message.Write((byte)code, ref offset);
				message.Write((byte)flags, ref offset);
				if (size > 0)
					rawData.CopyTo(message, 2);

				this._hci.Request(message);
			}
		}

		/// <summary>
		/// These overloads fill the unspecified parameters with zeros and forward to the
		/// nine-argument form.
		/// </summary>
		public void SendDiagnosticRequest(DiagnosticCode code)
		{
			SendDiagnosticRequest(code, 0,0,0,0,0,0,0,0);
		}

		public void SendDiagnosticRequest(DiagnosticCode code, ushort p1, ushort p2)
		{
			SendDiagnosticRequest(code, p1, p2, 0,0,0,0,0,0);
		}

		public void SendDiagnosticRequest(	DiagnosticCode code, 
											ushort p1, ushort p2, 
											ushort p3, ushort p4)
		{
			SendDiagnosticRequest(code, p1, p2, p3, p4, 0,0,0,0);
		}	

		public void SendDiagnosticRequest(  DiagnosticCode code, 
											ushort p1, ushort p2, 
											ushort p3, ushort p4,
											ushort p5, ushort p6)
		{
			SendDiagnosticRequest(code, p1, p2, p3, p4, p5, p6, 0,0);
		}

		public void SendDiagnosticRequest(  DiagnosticCode code, 
											ushort p1, ushort p2, 
											ushort p3, ushort p4,
											ushort p5, ushort p6,
											ushort p7, ushort p8)
		{
			// The code is written as 16 bits, then p1 to p7 at 2 bytes each, so 2 + 7*2 = 16 bytes
			// fill the buffer exactly.
			BigEndianByteArray message = new BigEndianByteArray(16);
			int offset = 0;
			message.Write((UInt16)code, ref offset); // not uint yet
			message.Write(p1, ref offset);
			message.Write(p2, ref offset);
			message.Write(p3, ref offset);
			message.Write(p4, ref offset);
			message.Write(p5, ref offset);
			message.Write(p6, ref offset);
			message.Write(p7, ref offset);
			// no p8 yet
			this.SendRawMessage(MessageCode.DiagnosticRequest, new MessageFlags( (byte)0), message);
		}

		#endregion // Public Methods


		#region Hci Event Handlers

		/// <summary>
		/// Order matters: the firmware tab is told first, then the state becomes Connected, which
		/// enables Disconnect. System messages and firmware info are requested last. Connect calls
		/// this through Invoke with null args.
		/// </summary>
		public void HandleConnectedEvent(object sender, HostComputerInterface.ReplyHCIEventArgs args)		
		{
			this._firmwareTabPage.HandleConnectedEvent(sender, args);
			this.SetConnectionState(ConnectionState.Connected);
			this._hci.RequestSystemMessages();
			this.RequestFirmwareInfo();
		}

		#endregion // Hci Event Handlers


		#region Matrix list box Methods

		public bool ConnectedToService
		{
			get { return this._connectedToService; }
		}

		// Begin block Properties

		public ConfigurationModelObject Net
		{
			get { return this._net; }
		}

		#endregion // Methods

		#region Connection Methods
		
		/// <summary>
		/// Moving to Connecting first disables Connect and the matrices list, so a second click or
		/// double click can't start another attempt while the worker delegate runs.
		/// </summary>
		private void ConnectButton_Click(object sender, EventArgs args)
		{
			this.SetConnectionState(ConnectionState.Connecting);
			Connector ctor = new Connector(this.Connect);
			ctor.BeginInvoke(null, null);
		}

		public void Connect()
		{
			// Only the HCI connect runs on this thread; the controls are read and changed on the
			// form's own thread through Invoke.
			try
			{
				UInt16 port = 0;
				string address = null;
				this.Invoke(new Connector(delegate {
					port = Convert.ToUInt16(this._hostPortNumeric.Value);
					address = this._hostAddressTextBox.Text; }));
				// HCI Connect returning zero counts as success. Any other result, or any
				// exception, sets the Failed state on the form's thread. The port value is passed
				// for both port arguments.
				if (this._hci.Connect(port,port,address) == 0)
				{
					this.Invoke(new Connector(delegate {
						this.HandleConnectedEvent(this, null);
						this.FillKeysetsListBox(); }));
				}
				else
				{					
					this.Invoke(new Connector(delegate { this.SetConnectionState(ConnectionState.Failed); }));
				}
			}
			catch(Exception ex)
			{
				System.Console.WriteLine(ex.ToString());
				this.Invoke(new Connector(delegate { this.SetConnectionState(ConnectionState.Failed); }));
			}
		}

		private delegate void Connector();

		/// <summary>
		/// Lists the keysets found anywhere under the selected matrix. With no selection the list
		/// is left empty.
		/// </summary>
		private void FillKeysetsListBox()
		{
			this._keysetsListBox.Items.Clear();

			MatrixHolder highlightedMatrix = this._matricesListBox.SelectedItem as MatrixHolder;
			if (highlightedMatrix != null && highlightedMatrix.Matrix != null)
			{
				ModelObject[] list =  highlightedMatrix.Matrix.GetDeepChildrenOfType(typeof(Keyset));

				foreach(ModelObject mo in list)
				{
					Keyset ks = mo as Keyset;
					KeysetHolder holder = new KeysetHolder(ks);
					this._keysetsListBox.Items.Add(holder);
				}
			}
		}

		/// <summary>
		/// Disconnect errors are logged and ignored. HandleDisconnectedEvent then sets
		/// Reconnecting, which the following line overrides, so the final state is Closed.
		/// </summary>
		private void DisconnectButton_Click(object sender, EventArgs args)
		{
			try
			{
				this._hci.Disconnect();
			}
			catch(System.Exception e)
			{
				if (Log.IsErrorEnabled)
					Log.Error("Exception disconnecting Hci", e);
				// Nothing to do really
			}
            
			HandleDisconnectedEvent(this, null);
			SetConnectionState(ConnectionState.Closed);
		}

		
		/// <summary>
		/// When raised by the HCI, this only turns the form blue; the Connect and Disconnect
		/// buttons keep their current enabling.
		/// </summary>
		public void HandleDisconnectedEvent(object sender, HostComputerInterface.ReplyHCIEventArgs args)		
		{
			this._firmwareTabPage.HandleDisconnectedEvent(sender, args);
			this.SetConnectionState(ConnectionState.Reconnecting);
		}
	

		public ConnectionState ConnectionState
		{
			get { return this._connectionState; }
		}

		private ConnectionState _connectionState = ConnectionState.Closed;

		/// <summary>
		/// Each state changes only the controls its case names. For example, Connected enables
		/// Disconnect but leaves Connect disabled from Connecting, and Failed re-enables Connect
		/// without touching Disconnect.
		/// </summary>
		private void SetConnectionState(ConnectionState newState)
		{
			Color color = Color.Empty;
			switch (newState) 
			{
				case ConnectionState.Closed:
					color = Color.Empty;
					this.AllowDisconnect(false);
					this.AllowConnect(true);
					break;
				case ConnectionState.Connecting:
					color = Color.PaleVioletRed;
					this.AllowConnect(false);
					break;
				case ConnectionState.Connected:
					color = Color.Green;
					this.AllowDisconnect(true);
					break;
				case ConnectionState.Reconnecting:
					color = Color.Blue;
					break;
				case ConnectionState.Failed:
					color = Color.Red;
					this.AllowConnect(true);
					break;
			}

			// Only Closed leaves color empty; that case restores the system control colour instead
			// of assigning Color.Empty.
			if (color == Color.Empty)
			{
				this._tabControl.BackColor = SystemColors.Control;
				this.BackColor = SystemColors.Control;
			}
			else 
			{
				this._tabControl.BackColor = color;
				this.BackColor = color;
			}
			
			this._connectionState = newState;
		}

		/// <summary>
		/// Disabling connection also clears the firmware tab, so entering Connecting wipes its
		/// previous contents.
		/// </summary>
		private void AllowConnect(bool value)
		{
			if (value == false)
				this._firmwareTabPage.Clear();
			this._connectButton.Enabled = value;
			this._matricesListBox.Enabled = value;
			this._hostAddressTextBox.Enabled = value;
			this._hostPortNumeric.Enabled = value;
		}

		/// <summary>
		/// Firmware download is enabled exactly when Disconnect is.
		/// </summary>
		private void AllowDisconnect(bool value)
		{
			this._disconnectButton.Enabled = value;
			this._firmwareTabPage.DownloadEnabled = value;
		}


		#endregion // Connection Methods

		#region Messages
		/// <summary>
		/// Each broadcast updates the firmware tab for the two setup-status codes, appends a row of
		/// time, class, code and text, and is then forwarded in full to the firmware tab.
		/// </summary>
		public void HandleBroadcastEvent(object sender, HostComputerInterface.ReplyHCIBCastEventArgs args)
		{
			// Rows are trimmed before the new one is added, so the list holds at most the limit.
			while (this._messageList.Items.Count >= this._numberOfMessagesNumericUpDown.Value)
				this._messageList.Items.RemoveAt(0);

			int code = args.GetMessageCode();
			string messageString = args.GetBCastMessage();
			/* on repeaters the bcast message starts with a '.', on modules with a ';' */
			string bcastMessage = messageString.Remove(0,3);
			switch (code)
			{
				case (int)MessageCode.SetupPanelStatus:
					this._firmwareTabPage.CheckPanelFirmwareMessage(bcastMessage);
					break;

				case (int)MessageCode.SetupDevicesStatus:
					// Panel firmware is cleared before the rack firmware message is checked.
					this._firmwareTabPage.ClearPanelFirmware();
					this._firmwareTabPage.CheckRackFirmwareMessage(bcastMessage);
					break;
			}

			ListViewItem item = this._messageList.Items.Add(FormatTime(DateTime.Now));
			try 
			{
				// If the cast throws, the raw class value's own text is shown instead.
				MessageClass messageClass = (MessageClass) args.GetMessageClass();
				item.SubItems.Add(messageClass.ToString());
			}
			catch {  
				item.SubItems.Add(args.GetMessageClass().ToString());
			}
			item.SubItems.Add(code.ToString());
			item.SubItems.Add(messageString);
			if (this._followMessagesCheckBox.Checked)
				this._messageList.EnsureVisible(item.Index);

			this._firmwareTabPage.HandleBroadcastEvent( sender, args );
		}

		/// <summary>
		/// With a millisecond value of 45, this yields the culture's short date, " : ", the short
		/// time, then ".045".
		/// </summary>
		private string FormatTime(DateTime now)
		{
			return now.ToShortDateString() 
					+ " : " + now.ToShortTimeString() + "." + now.Millisecond.ToString("000");
		}

		#endregion // Messages

		#region UI Events

		/// <summary>
		/// Only Yes sends the reset; No and Cancel do nothing.
		/// </summary>
		private void ResetButton_Click(object sender, EventArgs args)
		{
			if (MessageBox.Show("Are you sure?", "Reset matrix", MessageBoxButtons.YesNoCancel) == DialogResult.Yes)
				this._hci.RequestCPUReset(1);
		}

		/// <summary>
		/// Fills the address from the matrix's first IP address, then connects as if Connect were
		/// clicked. The matrices list is disabled while connecting or connected, so this can't
		/// start a second attempt.
		/// </summary>
		private void MatricesListBox_DoubleClick(object sender, EventArgs args)
		{
			
			Console.WriteLine("Double Click");
			MatrixHolder highlightedMatrix = this._matricesListBox.SelectedItem as MatrixHolder;
			if (highlightedMatrix != null)
			{
				this._hostAddressTextBox.Text = highlightedMatrix.Matrix.IPAddresses[0].Address.ToString();
				this.ConnectButton_Click(this, null);
			}
		}
		
		private void SystemInfoButton_Click(object sender, EventArgs args)
		{
            RequestSystemInfo();
		}

		#endregion // UI Events

		#region User Controls

		// It would be nice to use a different paradigm
		// for matrix selection, but for now we don't have
		// a parent plugin (nor do we want a full fledged version plugin)

		public event SelectionChangedHandler OnMatrixSelectionChanged;

		/// <summary>
		/// Copies the first IP address into the address box and raises OnMatrixSelectionChanged
		/// with the selected matrix for any subscriber.
		/// </summary>
		private void MatricesListBox_SelectedIndexChanged(object sender, EventArgs args)
		{
			MatrixHolder highlightedMatrix = this._matricesListBox.SelectedItem as MatrixHolder;
			if (highlightedMatrix != null)
			{
				this._hostAddressTextBox.Text = highlightedMatrix.Matrix.IPAddresses[0].Address.ToString();
				if (this.OnMatrixSelectionChanged != null)
					this.OnMatrixSelectionChanged(highlightedMatrix.Matrix);
			}
		}
		#endregion // User Controls

		private void clearMessagesButton_Click(object sender, EventArgs args)
		{
			this._messageList.Items.Clear();
		}

		/// <summary>
		/// Clears the local rows and asks the rack to flush its broadcast buffer. Later broadcasts
		/// start a fresh list.
		/// </summary>
		private void _flushMessagesButton_Click(object sender, EventArgs args)
		{
			this._messageList.Items.Clear();
			SendDiagnosticRequest(DiagnosticCode.FlushBCastBuff);
		}

        public void RequestSystemInfo()
        {
            SendDiagnosticRequest(DiagnosticCode.SystemInfo);
        }

		/// <summary>
		/// The useNewFirmwareInfoMessage setting chooses between a FirmwareInfo request with p1 set
		/// to 1 and the older SystemInfo request.
		/// </summary>
		public void RequestFirmwareInfo()
		{
			if (this._useNewFirmwareInfoMessage)
			{
				SendDiagnosticRequest(DiagnosticCode.FirmwareInfo, 1, 0);
			}
			else
			{
				this.RequestSystemInfo();
			}
		}

		private void HelpAboutMenuItem_Click(object sender, EventArgs args)
		{
			About about = new About();
			about.ShowDialog();
		}

		/// <summary>
		/// File Open reuses the firmware tab's browse handler.
		/// </summary>
		private void FileOpenMenuItem_Click(object sender, EventArgs args)
		{
			this.FirmwareTabPage.Browse_Click(sender, args);
		}

		private void FileExitMenuItem_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		#region Hci Properties

		public bool IsHciConnected
		{
			get { return this._hci != null && this._hci.ConnectionState == HostComputerInterface.ConnectionState.Open; }
		}

		#endregion Hci Properties

		#region Prop and Attribute

		private bool _useNewFirmwareInfoMessage = false;

		/// <summary>
		/// The field initialiser runs before the constructor body, so the HCI object exists when
		/// the handlers are attached.
		/// </summary>
		HostComputerInterface.HCI _hci = new HostComputerInterface.HCI();
		bool _connectedToService = false;

		/// <summary>
		/// InitializeComponent never assigns this, so it stays null and Dispose skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

	}
}
