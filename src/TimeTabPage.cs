using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RackUtils
{
	public class TimeTabPage : System.Windows.Forms.TabPage
	{
		private System.Windows.Forms.Button _setTimeButton;
		private System.Windows.Forms.Button _requestTimeButton;
		private System.Windows.Forms.DateTimePicker _rackTimePicker;
		private static readonly DateTime	FirstJan1970	= new DateTime(1970, 1, 1);
		private bool InhibitNextRackTimePickerChange	=false;

		private readonly RackUtils Main;

		private System.ComponentModel.Container components = null;

		public TimeTabPage(RackUtils main)
		{
			Main = main;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._setTimeButton = new System.Windows.Forms.Button();
			this._requestTimeButton = new System.Windows.Forms.Button();
			this._rackTimePicker = new System.Windows.Forms.DateTimePicker();
			this.SuspendLayout();
			// 
			// _setTimeButton
			// 
			this._setTimeButton.Location = new System.Drawing.Point(4, 57);
			this._setTimeButton.Name = "_setTimeButton";
			this._setTimeButton.Size = new System.Drawing.Size(137, 23);
			this._setTimeButton.TabIndex = 4;
			this._setTimeButton.Text = "Set Time To PCs Time";
			this._setTimeButton.Click += new System.EventHandler(this.SetTimeButton_Click);
			// 
			// _requestTimeButton
			// 
			this._requestTimeButton.Location = new System.Drawing.Point(4, 28);
			this._requestTimeButton.Name = "_requestTimeButton";
			this._requestTimeButton.Size = new System.Drawing.Size(137, 23);
			this._requestTimeButton.TabIndex = 4;
			this._requestTimeButton.Text = "Request Time";
			this._requestTimeButton.Click += new System.EventHandler(this.RequestTimeButton_Click);
			// 
			// _rackTimePicker
			// 
			this._rackTimePicker.CustomFormat = "dd/MM/yyyy HH:mm:ss";
			this._rackTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this._rackTimePicker.Location = new System.Drawing.Point(8, 6);
			this._rackTimePicker.MinDate = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
			this._rackTimePicker.Name = "_rackTimePicker";
			this._rackTimePicker.Size = new System.Drawing.Size(137, 20);
			this._rackTimePicker.TabIndex = 5;
			this._rackTimePicker.Value = new System.DateTime(2005, 8, 30, 17, 50, 47, 953);
			this._rackTimePicker.ValueChanged += new System.EventHandler(this.RackTimePicker_ValueChanged);
			// 
			// TimeTabPage
			// 
			this.ClientSize = new System.Drawing.Size(170, 92);
			this.Controls.Add(this._requestTimeButton);
			this.Controls.Add(this._rackTimePicker);
			this.Controls.Add(this._setTimeButton);
			this.Name = "TimeTabPage";
			this.Text = "Time";
			this.ResumeLayout(false);
		}
		#endregion
		
		private void SetTimeButton_Click(object sender, System.EventArgs e)
		{
			// Set first so the ValueChanged raised by the next line is not also sent as a picked
			// time.
			InhibitNextRackTimePickerChange = true;

			_rackTimePicker.Value = DateTime.Now.ToUniversalTime();


			Main.Hci.RequestTimeAction();
		}
		public void HandleTimeEvent(object sender, HostComputerInterface.ReplyHCITimeEventArgs e)
		{
			uint time = e.GetTime();

			
			InhibitNextRackTimePickerChange = true;
			// Whole seconds since 1 January 1970 from the rack, e.g. 86400 shows as 2 January 1970
			// 00:00:00. The flag stops this display update from being sent back to the rack, and
			// is cleared after it, as a time equal to the one shown raises no change.
			_rackTimePicker.Value = FirstJan1970.AddSeconds(time);
			InhibitNextRackTimePickerChange = false;
		}
		private void RequestTimeButton_Click(object sender, System.EventArgs e)
		{
			Console.WriteLine(Main.Hci.RequestTimeStatus());
		}
		private void RackTimePicker_ValueChanged(object sender, System.EventArgs e)
		{
			// Only a time the operator picks is sent to the rack; each programmatic change sets
			// the flag just before it.
			if (!InhibitNextRackTimePickerChange)
			{
				// Seconds since 1970, e.g. 1 January 1970 00:01:00 gives 60. Convert.ToUInt32
				// rounds; the picker's MinDate keeps a picked time from falling before 1970.
				double seconds = (_rackTimePicker.Value.Subtract(FirstJan1970).TotalMilliseconds/1000 );
				Main.Hci.RequestTimeAction( Convert.ToUInt32( seconds ) ); 

				
			}
			// Cleared on every change, so the flag covers only one ValueChanged.
			InhibitNextRackTimePickerChange = false;
		}
	}
}
