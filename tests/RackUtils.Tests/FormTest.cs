using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using StandIn;
using Xunit;

// The tests share the stand-ins' fixed ports, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RackUtils.Tests
{
	/// <summary>
	/// The program's main window, shown and driven as a user does, with the stand-in's
	/// configuration server (on the sample configuration) and matrix in this process.
	/// </summary>
	public abstract class FormTest : IDisposable
	{
		protected const string FirmwareInfo = "diagnostic FirmwareInfo 1 0 0 0 0 0 0";
		protected readonly MatrixLog Log = new MatrixLog();
		protected readonly RackUtils Form;
		protected MatrixStandIn Matrix;
		protected ConfigurationServer Server;
		protected string Answered;

		protected FormTest()
		{
			// As under a debugger: a control touched off its own thread throws.
			Control.CheckForIllegalCrossThreadCalls = true;
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			Server = new ConfigurationServer("sample.xml");
			Server.Start(ConfigurationServer.Port);
			Matrix = new MatrixStandIn(Log, MatrixStandIn.HciPort);
			Form = new RackUtils();
			Form.Show();
			Application.DoEvents();
		}

		public void Dispose()
		{
			// The form disconnects only an open link; one still being tried again stops here.
			Form.Hci.Disconnect();
			Form.Dispose();
			Matrix.Stop();
			if (Server != null)
				Server.Stop();
		}

		protected T Find<T>(string name) where T : Control
		{
			return (T)Form.Controls.Find(name, true).Single();
		}

		protected void Click(string button)
		{
			Find<Button>(button).PerformClick();
			Application.DoEvents();
		}

		protected void ShowTab(TabPage page)
		{
			Find<TabControl>("_tabControl").SelectedTab = page;
			Application.DoEvents();
		}

		protected void SelectMatrix(string label)
		{
			ListBox matrices = Find<ListBox>("_matricesListBox");
			matrices.SelectedItem = matrices.Items.Cast<MatrixHolder>().Single(m => m.ToString() == label);
		}

		protected void Connect(string matrix = "Matrix A", ConnectionState state = ConnectionState.Connected)
		{
			SelectMatrix(matrix);
			Click("_connectButton");
			WaitFor(() => Form.ConnectionState == state);
		}

		/// <summary>
		/// The matrix's lines from the first one that starts with the given text.
		/// </summary>
		protected string[] LinesFrom(string first)
		{
			return Log.Lines.SkipWhile(l => !l.StartsWith(first)).ToArray();
		}

		protected static void WaitFor(Func<bool> condition)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>
		/// Clicks the button of that text on the next dialog this thread shows, keeping its title.
		/// </summary>
		protected void Answer(string button)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form dialog in Application.OpenForms)
					foreach (Button b in dialog.Controls.OfType<Button>())
						if (dialog != Form && b.Text.Replace("&", "") == button)
						{
							timer.Dispose();
							Answered = dialog.Text;
							b.PerformClick();
							return;
						}
			};
			timer.Start();
		}

		/// <summary>
		/// An S-record file: the header record, then data records, with CR LF line ends.
		/// </summary>
		protected static string WriteFirmware(string header, int dataRecords)
		{
			byte[] record = Encoding.ASCII.GetBytes("\0\0" + header);
			int sum = record.Length + 1 + record.Sum(b => b);
			StringBuilder text = new StringBuilder("S0" + (record.Length + 1).ToString("X2")
				+ BitConverter.ToString(record).Replace("-", "") + ((byte)~sum).ToString("X2") + "\r\n");
			for (int i = 0; i < dataRecords; i++)
				text.Append("S1130000000102030405060708090A0B0C0D0E0FD0\r\n");
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".4k");
			File.WriteAllText(path, text.ToString());
			return path;
		}
	}

	public class MatrixLog : TextWriter
	{
		private readonly List<string> _lines = new List<string>();

		public override Encoding Encoding
		{
			get { return Encoding.ASCII; }
		}

		public override void WriteLine(string value)
		{
			lock (_lines)
				_lines.Add(value);
		}

		public string[] Lines
		{
			get { lock (_lines) return _lines.ToArray(); }
		}
	}
}
