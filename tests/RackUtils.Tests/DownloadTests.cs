using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RackUtils.Tests
{
	public class DownloadTests : FormTest
	{
		private TextBox Result
		{
			get { return Find<TextBox>("_downloadCompleteTextbox"); }
		}

		private void Download(string file)
		{
			Find<ComboBox>("_firmwareFilenameCombo").Text = file;
			// PerformClick runs the click handler at once, so the answer must be set before the
			// click.
			Answer("Yes");
			Find<Button>("_downloadButton").PerformClick();
		}

		[Fact]
		public void ARackFirmwareDownloadSendsEveryByteAndReportsOnce()
		{
			string file = WriteFirmware("HDRRACK 2.1.0", 300);
			string end = "download end: " + (new FileInfo(file).Length - 301) + " bytes, 301 lines";
			Connect();
			for (int download = 1; download <= 2; download++)
			{
				// Clearing the box makes the wait below see only this download's result, not the
				// previous one.
				Result.Text = "";
				Download(file);
				WaitFor(() => Result.Text != "");
				Assert.StartsWith("Download finished : Success : ", Result.Text);
			}
			// Once this request's line is last in the log, the download lines before it can be
			// read.
			Click("_systemInfoButton");
			WaitFor(() => Log.Lines.Last().StartsWith("diagnostic SystemInfo"));
			Assert.Equal(new[] { "download start", end, FirmwareInfo, "download start", end, FirmwareInfo },
				LinesFrom("download start").Take(6));
			// The six lines plus the SystemInfo line make seven, so neither download logged its
			// end twice.
			Assert.Equal(7, LinesFrom("download start").Length);
		}

		[Fact]
		public void APanelFirmwareDownloadWithYesFirstDisablesAllPanelDownloads()
		{
			string file = WriteFirmware("HDRPANEL02 4,00,58", 10);
			Connect();
			Download(file);
			WaitFor(() => Result.Text != "");
			Assert.StartsWith("Download finished : Success : ", Result.Text);
			Assert.Equal(new[] { "diagnostic RackPanelControl 0 1023 0 0 0 0 0", "download start", "download end: " + (new FileInfo(file).Length - 11) + " bytes, 11 lines" },
				LinesFrom("diagnostic RackPanelControl").Take(3));
		}

		[Fact]
		public void AFileGoneBeforeTheDownloadEndsItAsFailedAndTheNextOneRuns()
		{
			string file = WriteFirmware("HDRRACK 2.1.0", 10);
			Connect();
			Find<ComboBox>("_firmwareFilenameCombo").Text = file;
			// The combo still names the file, but the file is gone when the click runs.
			File.Move(file, file + ".gone");
			Download(file);
			WaitFor(() => Result.Text != "");
			Assert.StartsWith("Download finished : Failed : ", Result.Text);

			File.Move(file + ".gone", file);
			Result.Text = "";
			// A success after the failure shows the failed download did not block the next one.
			Download(file);
			WaitFor(() => Result.Text != "");
			Assert.StartsWith("Download finished : Success : ", Result.Text);
		}

		[Fact]
		public void ALostConnectionEndsTheDownloadAsFailed()
		{
			Connect();
			Download(WriteFirmware("HDRRACK 2.1.0", 20000));
			Matrix.Stop();
			WaitFor(() => Result.Text != "");
			Assert.StartsWith("Download finished : Failed : ", Result.Text);
			Assert.Equal(ConnectionState.Reconnecting, Form.ConnectionState);
		}
	}
}
