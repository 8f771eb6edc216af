/*
 * Sends conference control actions to the rack from a tab page. On Send, if the host interface is
 * connected, the conference box is parsed into 16-bit numbers and one action goes out per
 * conference. Each action carries the whole parsed port list and the Enabled, Talk and Mute check
 * box states.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using HostComputerInterface;

namespace RackUtils
{
	public class UnMuteTabPage : TabPage
	{
		#region Fields

		TextBox			_unMuteConferenceNumberTextBox;
		TextBox			_unMutePortNumberTextBox;
		Button			_sendMuteMessageButton;
		CheckBox		_unMuteEnabledCheckBox;
		CheckBox		_unMuteMuteCheckBox;
		CheckBox		_unMuteTalkCheckBox;
		Label _unMuteConferenceNumberLabel;
		Label _unMutePortNumberLabel;

		private readonly RackUtils	Main;

		private System.ComponentModel.Container
						components = null;


		#endregion
		#region Construction and Disposal

		public UnMuteTabPage(RackUtils main)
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
		#endregion
		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._sendMuteMessageButton = new System.Windows.Forms.Button();
			this._unMuteConferenceNumberLabel = new System.Windows.Forms.Label();
			this._unMuteEnabledCheckBox = new System.Windows.Forms.CheckBox();
			this._unMuteMuteCheckBox = new System.Windows.Forms.CheckBox();
			this._unMuteTalkCheckBox = new System.Windows.Forms.CheckBox();
			this._unMutePortNumberTextBox = new System.Windows.Forms.TextBox();
			this._unMuteConferenceNumberTextBox = new System.Windows.Forms.TextBox();
			this._unMutePortNumberLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// _sendMuteMessageButton
			// 
			this._sendMuteMessageButton.Location = new System.Drawing.Point(144, 152);
			this._sendMuteMessageButton.Name = "_sendMuteMessageButton";
			this._sendMuteMessageButton.TabIndex = 6;
			this._sendMuteMessageButton.Text = "Send";
			this._sendMuteMessageButton.Click += new System.EventHandler(this._sendMuteMessageButton_Click);
			// 
			// _unMuteConferenceNumberLabel
			// 
			this._unMuteConferenceNumberLabel.Location = new System.Drawing.Point(3, 4);
			this._unMuteConferenceNumberLabel.Name = "_unMuteConferenceNumberLabel";
			this._unMuteConferenceNumberLabel.Size = new System.Drawing.Size(124, 20);
			this._unMuteConferenceNumberLabel.TabIndex = 5;
			this._unMuteConferenceNumberLabel.Text = "Conference Numbers: ";
			this._unMuteConferenceNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _unMuteEnabledCheckBox
			// 
			this._unMuteEnabledCheckBox.Location = new System.Drawing.Point(137, 112);
			this._unMuteEnabledCheckBox.Name = "_unMuteEnabledCheckBox";
			this._unMuteEnabledCheckBox.TabIndex = 4;
			this._unMuteEnabledCheckBox.Text = "Enabled";
			// 
			// _unMuteMuteCheckBox
			// 
			this._unMuteMuteCheckBox.Location = new System.Drawing.Point(137, 83);
			this._unMuteMuteCheckBox.Name = "_unMuteMuteCheckBox";
			this._unMuteMuteCheckBox.TabIndex = 3;
			this._unMuteMuteCheckBox.Text = "Mute";
			// 
			// _unMuteTalkCheckBox
			// 
			this._unMuteTalkCheckBox.Checked = true;
			this._unMuteTalkCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this._unMuteTalkCheckBox.Location = new System.Drawing.Point(137, 54);
			this._unMuteTalkCheckBox.Name = "_unMuteTalkCheckBox";
			this._unMuteTalkCheckBox.TabIndex = 2;
			this._unMuteTalkCheckBox.Text = "Talk";
			// 
			// _unMutePortNumberTextBox
			// 
			this._unMutePortNumberTextBox.Location = new System.Drawing.Point(139, 31);
			this._unMutePortNumberTextBox.Name = "_unMutePortNumberTextBox";
			this._unMutePortNumberTextBox.Size = new System.Drawing.Size(266, 20);
			this._unMutePortNumberTextBox.TabIndex = 1;
			this._unMutePortNumberTextBox.Text = "127,128";
			// 
			// _unMuteConferenceNumberTextBox
			// 
			this._unMuteConferenceNumberTextBox.Location = new System.Drawing.Point(139, 6);
			this._unMuteConferenceNumberTextBox.Name = "_unMuteConferenceNumberTextBox";
			this._unMuteConferenceNumberTextBox.Size = new System.Drawing.Size(266, 20);
			this._unMuteConferenceNumberTextBox.TabIndex = 0;
			this._unMuteConferenceNumberTextBox.Text = "48,149,152,208,224,274,316,355,367,382";
			// 
			// _unMutePortNumberLabel
			// 
			this._unMutePortNumberLabel.Location = new System.Drawing.Point(3, 29);
			this._unMutePortNumberLabel.Name = "_unMutePortNumberLabel";
			this._unMutePortNumberLabel.Size = new System.Drawing.Size(124, 20);
			this._unMutePortNumberLabel.TabIndex = 5;
			this._unMutePortNumberLabel.Text = "Port Numbers: ";
			this._unMutePortNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// RackUtils
			// 
			this.ClientSize = new System.Drawing.Size(445, 214);
			this.Controls.Add(this._unMuteTalkCheckBox);
			this.Controls.Add(this._unMutePortNumberTextBox);
			this.Controls.Add(this._unMuteConferenceNumberTextBox);
			this.Controls.Add(this._unMutePortNumberLabel);
			this.Controls.Add(this._sendMuteMessageButton);
			this.Controls.Add(this._unMuteConferenceNumberLabel);
			this.Controls.Add(this._unMuteEnabledCheckBox);
			this.Controls.Add(this._unMuteMuteCheckBox);
			this.Name = "RackUtils";
			this.Text = "Rack Utils";
			this.ResumeLayout(false);
		}
		#endregion
		#region Event Handlers

		private void _sendMuteMessageButton_Click(object sender, System.EventArgs e)
		{
			if (Main.IsHciConnected)
			{
				// The conference text is parsed once, before the loop. An empty box sends no
				// actions. Text that fails to parse throws before anything is sent.
				foreach (ushort conf in ConvertToUShorts(_unMuteConferenceNumberTextBox.Text))
				{
					HCIConfControlAction action=new HCIConfControlAction();
					action.ConfNo		=conf;
					// The ports are parsed again for each conference, so each action gets its own
					// array. The port text is the same every time, so a bad entry throws on the
					// first pass, before any request.
					ushort[] ports		=ConvertToUShorts(_unMutePortNumberTextBox.Text);
					action.PortCount	=(ushort)ports.Length;
					action.PortList		=ports;
					action.IsEnabled	=_unMuteEnabledCheckBox.Checked;
					action.IsTalk		=_unMuteTalkCheckBox.Checked;
					action.IsMute		=_unMuteMuteCheckBox.Checked;
					Main.Hci.RequestConfControlAction(action);
				}
			}
		}
		#endregion

		private ushort[] ConvertToUShorts(string commaDelimitedList)
		{
			char[] separators = new char[] { ' ', ',', ';' };
			// Spaces, commas and semicolons all split entries, and empty entries are dropped. For
			// example, "1, 2;;3" gives 1, 2, 3. Convert.ToUInt16 throws on non-numeric text or on
			// values above 65535.
			string[] commaDelimitedListArray = commaDelimitedList.Split(separators, StringSplitOptions.RemoveEmptyEntries);
			ushort[] returnValue=new ushort [commaDelimitedListArray.Length];
			for (int index=0; index < commaDelimitedListArray.Length; index++)
			{
				returnValue[index]	=Convert.ToUInt16(commaDelimitedListArray[index]);
			}


			return returnValue;
		}
	}
}
