using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using StandIn;
using Xunit;

namespace RackUtils.Tests
{
	public class MatrixLinkTests : FormTest
	{
		[Fact]
		public void ConnectReachesConnectedAndRequestsSystemMessagesAndFirmwareInfo()
		{
			Connect();
			WaitFor(() => Log.Lines.Length == 2);
			Assert.Equal(new[] { "system messages", FirmwareInfo }, Log.Lines);
			Assert.True(Find<Button>("_disconnectButton").Enabled);
			Assert.False(Find<Button>("_connectButton").Enabled);
		}

		[Fact]
		public void ConnectWhereNothingListensFails()
		{
			// Here Connect waits for the Failed state instead of Connected.
			Connect("Matrix B", ConnectionState.Failed);
			Assert.True(Find<Button>("_connectButton").Enabled);
			Assert.False(Form.IsHciConnected);
		}

		[Fact]
		public void DisconnectClosesTheLink()
		{
			Connect();
			Click("_disconnectButton");
			// Click pumps messages, so the closed state can be checked straight away without
			// WaitFor.
			Assert.Equal(ConnectionState.Closed, Form.ConnectionState);
			Assert.False(Form.IsHciConnected);
			Assert.False(Find<Button>("_disconnectButton").Enabled);
		}

		[Fact]
		public void ALinkThatDropsReconnectsWhenTheMatrixIsBack()
		{
			Connect();
			Matrix.Stop();
			WaitFor(() => Form.ConnectionState == ConnectionState.Reconnecting);
			Matrix = new MatrixStandIn(Log, MatrixStandIn.HciPort);
			WaitFor(() => Form.ConnectionState == ConnectionState.Connected);
			// A second FirmwareInfo line shows that the reconnect repeated the requests sent on
			// connect.
			WaitFor(() => Log.Lines.Count(l => l == FirmwareInfo) == 2);
		}

		[Fact]
		public void BroadcastsBecomeRowsUpToTheBufferSize()
		{
			Connect();
			ListView messages = Find<ListView>("_messageList");
			// This sets a buffer of 50 rows, and the loop sends 51 broadcasts, numbered 0 to 50.
			Find<NumericUpDown>("_numberOfMessagesNumericUpDown").Value = 50;
			for (int i = 0; i <= 50; i++)
				Matrix.Broadcast(3, 77, ";0 message " + i);
			// Waiting for "message 50" in the last row makes sure every broadcast has been handled
			// before the count is checked.
			WaitFor(() => messages.Items.Count > 0 && messages.Items[messages.Items.Count - 1].SubItems[3].Text == ";0 message 50");
			Assert.Equal(50, messages.Items.Count);
			// The oldest broadcast, message 0, was dropped to keep 50 rows. Skip(1) leaves the
			// first column unchecked, and the source 3 is shown as "Info".
			Assert.Equal(new[] { "Info", "77", ";0 message 1" }, messages.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(s => s.Text));
		}

		[Fact]
		public void PanelAndDevicesStatusFillTheFirmwareTab()
		{
			Connect();
			ListView slots = Find<ListView>("_panelFirmwareListView");
			Matrix.Broadcast("3 SetupDevicesStatus ;0 rack firmware 2.1.0");
			Matrix.Broadcast("3 SetupPanelStatus ;0 panel firmware 3 type SONY version D,02,18");
			// Slot 3 is in the row at index 2, and the slot number is the row's first column.
			WaitFor(() => slots.Items.Count == 4 && slots.Items[2].SubItems[1].Text == "SONY");
			// The text after ";0 " in SetupDevicesStatus fills the rack version box.
			Assert.Equal("rack firmware 2.1.0", Find<TextBox>("_rackVersionTextbox").Text);
			Assert.Equal(new[] { "3", "SONY", "D,02,18" }, slots.Items[2].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
			Assert.Equal("-", slots.Items[3].SubItems[1].Text);

			// A version may hold a space.
			Matrix.Broadcast("3 SetupPanelStatus ;0 panel firmware 1 type IRIS3 version - 4,00,57");
			WaitFor(() => slots.Items[0].SubItems[1].Text == "IRIS3");
			// Everything after "version " is kept, including the space.
			Assert.Equal("- 4,00,57", slots.Items[0].SubItems[2].Text);
		}

		[Fact]
		public void SystemInfoResetClearAndFlush()
		{
			Connect();
			ListView messages = Find<ListView>("_messageList");
			Matrix.Broadcast(3, 77, ";0 one");
			WaitFor(() => messages.Items.Count == 1);
			// Clearing empties the list but sends nothing, since the log ends up with only three
			// lines after the connect lines.
			Click("_clearMessagesButton");
			Assert.Empty(messages.Items);

			Matrix.Broadcast(3, 77, ";0 two");
			WaitFor(() => messages.Items.Count == 1);
			Click("_systemInfoButton");
			Click("_flushMessagesButton");
			Assert.Empty(messages.Items);
			// Reset asks for a Yes in a modal dialog, so the answer must be set up before the
			// click that blocks.
			Answer("Yes");
			Click("_resetButton");
			// Five lines are the two connect lines plus SystemInfo, FlushBCastBuff and the reset.
			WaitFor(() => Log.Lines.Length == 5);
			Assert.Equal(new[] { "diagnostic SystemInfo 0 0 0 0 0 0 0", "diagnostic FlushBCastBuff 0 0 0 0 0 0 0", "cpu reset 1" }, Log.Lines.Skip(2));
		}

		[Fact]
		public void PanelFirmwareControlButtonsSendTheirPortRanges()
		{
			Connect();
			ShowTab(Form.PanelFirmwareControlTabPage);
			ListBox keysets = Find<ListBox>("_keysetsListBox");
			// Index 1 is a keyset whose range is sent as "5 5". The "All" buttons send 0 to 1023,
			// and the third number is 0 to disable and 1 to enable.
			keysets.SelectedIndex = 1;
			foreach (string button in new[] { "_disableAllButton", "_disableSelectedButton", "_enableSelectedButton", "_enableAllButton", "_activateButton" })
				Click(button);
			WaitFor(() => Log.Lines.Length == 7);
			Assert.Equal(new[] {
				"diagnostic RackPanelControl 0 1023 0 0 0 0 0",
				"diagnostic RackPanelControl 5 5 0 0 0 0 0",
				"diagnostic RackPanelControl 5 5 1 0 0 0 0",
				"diagnostic RackPanelControl 0 1023 1 0 0 0 0",
				"diagnostic RackPanelActivate 0 0 0 0 0 0 0" }, Log.Lines.Skip(2));
		}

		[Fact]
		public void ClearSlotClearsTheSelectedPanelSlot()
		{
			Connect();
			ListView slots = Find<ListView>("_panelFirmwareListView");
			Matrix.Broadcast("3 SetupPanelStatus ;0 panel firmware 3 type SONY version D,02,18");
			WaitFor(() => slots.Items.Count == 3);
			slots.Items[2].Selected = true;
			Click("_clearPanelSlotButton");
			WaitFor(() => Log.Lines.Length == 4);
			// Slot 3 is sent as 2. After the clear, the form asks for FirmwareInfo again, which
			// brings the log to four lines.
			Assert.Equal(new[] { "diagnostic LicenseAdmin 1962 2 0 0 0 0 0", FirmwareInfo }, Log.Lines.Skip(2));
		}

		[Fact]
		public void UnMuteSendsOneActionForEachConference()
		{
			Connect();
			ShowTab(Form.UnMuteTabPage);
			// The conference numbers are split at the semicolon and space, while the ports text is
			// sent as it stands.
			Find<TextBox>("_unMuteConferenceNumberTextBox").Text = "48; 149";
			Find<TextBox>("_unMutePortNumberTextBox").Text = "127,128";
			Find<CheckBox>("_unMuteMuteCheckBox").Checked = true;
			Click("_sendMuteMessageButton");
			WaitFor(() => Log.Lines.Length == 4);
			Assert.Equal(new[] {
				"conference 48 ports 127,128 enabled 0 talk 1 mute 1",
				"conference 149 ports 127,128 enabled 0 talk 1 mute 1" }, Log.Lines.Skip(2));
		}

		[Fact]
		public void TimeIsPickedRequestedAndSetToThePcs()
		{
			Connect();
			ShowTab(Form.TimeTabPage);
			DateTimePicker picker = Find<DateTimePicker>("_rackTimePicker");
			picker.Value = new DateTime(2030, 1, 2, 3, 4, 5);
			WaitFor(() => Log.Lines.Length == 3);
			// Setting the picker sends its value at once, in yyyy-MM-dd HH:mm:ss form.
			Assert.Equal("time set 2030-01-02 03:04:05", Log.Lines[2]);

			// The rack's clock set elsewhere: 2001-01-01, in seconds since 1970.
			Form.Hci.RequestTimeAction(978307200);
			Click("_requestTimeButton");
			WaitFor(() => picker.Value.Year == 2001);
			Assert.InRange(picker.Value, new DateTime(2001, 1, 1), new DateTime(2001, 1, 1, 0, 0, 3));
			// The last line is the time status answer, so putting the answer into the picker did
			// not send a time set.
			Assert.StartsWith("time status 2001-01-01 00:00:0", Log.Lines.Last());

			// An answer equal to the time shown, as two in the same second are, changes nothing;
			// the time picked next is still sent.
			ListView messages = Find<ListView>("_messageList");
			int lines;
			// Two requests can fall on either side of a second boundary, so pairs are sent until
			// the two logged status lines match.
			do
			{
				lines = Log.Lines.Length;
				Click("_requestTimeButton");
				Click("_requestTimeButton");
				WaitFor(() => Log.Lines.Length == lines + 2);
				// A broadcast follows the answers on the link, so the form has taken both once it shows.
				Matrix.Broadcast(3, 77, ";0 " + lines);
				WaitFor(() => messages.Items.Cast<ListViewItem>().Any(i => i.SubItems[3].Text == ";0 " + lines));
			}
			while (Log.Lines[lines] != Log.Lines[lines + 1]);
			picker.Value = new DateTime(2030, 1, 2, 3, 4, 5);
			// After equal answers, a picked time still produces exactly one more line.
			WaitFor(() => Log.Lines.Length == lines + 3);
			Assert.Equal("time set 2030-01-02 03:04:05", Log.Lines.Last());

			Click("_setTimeButton");
			WaitFor(() => Log.Lines.Length == lines + 4);
			DateTime set = DateTime.ParseExact(Log.Lines.Last().Substring("time set ".Length), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			// The Set time button sends the PC's clock in UTC, which is checked to within -1 to 3
			// seconds.
			Assert.InRange((DateTime.UtcNow - set).TotalSeconds, -1, 3);
		}
	}
}
