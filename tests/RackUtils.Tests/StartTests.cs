/*
 * Checks the form just after it starts, before any link is made. It covers the matrices and tabs
 * taken from the configuration server, what selecting a matrix fills in, how a typed firmware
 * file's header is shown, and the about box.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RackUtils.Tests
{
	public class StartTests : FormTest
	{
		[Fact]
		public void StartListsTheActiveConfigurationsMatricesOnTheEnabledTabs()
		{
			Assert.Equal(new[] { "Matrix A", "Matrix B" }, Find<ListBox>("_matricesListBox").Items.Cast<object>().Select(m => m.ToString()));
			Assert.Equal(new TabPage[] { Form.FirmwareTabPage, Form.PanelFirmwareControlTabPage, Form.TimeTabPage, Form.UnMuteTabPage },
				Find<TabControl>("_tabControl").TabPages.Cast<TabPage>());

			// Server is set to null so that Dispose does not stop it a second time.
			Server.Stop();
			Server = null;
			// A form built with no server listening lists no matrices and reports that it is not
			// connected to the service.
			using (RackUtils withoutServer = new RackUtils())
			{
				Assert.Empty(((ListBox)withoutServer.Controls.Find("_matricesListBox", true)[0]).Items);
				Assert.False(withoutServer.ConnectedToService);
			}
		}

		[Fact]
		public void SelectingAMatrixFillsItsAddressAndListsItsKeysets()
		{
			ListBox keysets = Find<ListBox>("_keysetsListBox");
			SelectMatrix("Matrix A");
			Assert.Equal("127.0.0.1", Find<TextBox>("_hostAddressTextBox").Text);
			Assert.Equal(new[] { "Studio 1", "Studio 2", "Control Room" }, keysets.Items.Cast<object>().Select(k => k.ToString()));

			SelectMatrix("Matrix B");
			Assert.Equal("127.0.0.2", Find<TextBox>("_hostAddressTextBox").Text);
			// Matrix B's list has 1024 entries, one for each port, and entry n is labeled "Port
			// n".
			Assert.Equal(1024, keysets.Items.Count);
			Assert.Equal("Port 1023", keysets.Items[1023].ToString());
		}

		[Theory]
		[InlineData("HDRRACK 2.1.0", "Rack firmware - Version: 2.1.0")]
		[InlineData("HDRPANEL02 4,00,58", "Panel firmware - Version: 4,00,58, Slot: 2")]
		[InlineData("HDRDSP 3.2", "Unknown type (but valid) firmware - Version: 3.2")]
		[InlineData("MAP", "Unknown type (but valid) firmware - Version: \r\n")]
		[InlineData("NOHEADER 1.0", "** Invalid or unknown file format **")]
		[InlineData(null, "** File does not exist **")]
		public void AFirmwareFileTypedInShowsItsHeader(string header, string shown)
		{
			// A null header stands for a path that no file is written to.
			string path = header == null ? Path.Combine(Path.GetTempPath(), "missing.4kr") : WriteFirmware(header, 2);
			Find<ComboBox>("_firmwareFilenameCombo").Text = path;
			Application.DoEvents();
			// Contains is used because the header box holds more text. With "MAP", the empty
			// version is followed by CR LF.
			Assert.Contains(shown, Find<TextBox>("_firmwareHeaderTextbox").Text);
		}

		[Fact]
		public void ANameTypedWithATrailingSpaceIsReadAndSelected()
		{
			string path = WriteFirmware("HDRRACK 2.1.0", 2);
			Find<ComboBox>("_firmwareFilenameCombo").Text = path + " ";
			Application.DoEvents();
			// The trailing space is trimmed before the file is read.
			Assert.Equal(path, Form.FirmwareTabPage.CurrentFirmware.ToString());
		}

		[Fact]
		public void HelpAboutOpensTheAboutBox()
		{
			// The about box is modal, so the answer is set up before the menu click, and Answered
			// keeps the dialog's title.
			Answer("OK");
			Form.Menu.MenuItems[1].MenuItems[0].PerformClick();
			Assert.Equal("About Rack Utils", Answered);
		}
	}
}
