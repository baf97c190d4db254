/*
 * Exercises the terminal sample end to end. A loopback listener acts as host for MainForm, and the
 * screen is read back as text. The Options dialog is driven through its named controls and checked
 * for writing values on OK and keeping them on Cancel. RoundBuffer is traced through wrap-around,
 * stream copies and its error cases.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Rebex.Samples;
using Rebex.TerminalEmulation;
using Xunit;

public class TerminalTests
{
	[Fact]
	public void ShowsWhatTheHostSends()
	{
		// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		using (MainForm form = new MainForm())
		{
			form.Show();
			// Controls are found by the Name that InitializeComponent gave them.
			ToolStrip toolStrip = (ToolStrip)form.Controls["toolStrip"];
			toolStrip.Items["txtHost"].Text = "127.0.0.1";
			toolStrip.Items["txtPort"].Text = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
			((ToolStripButton)toolStrip.Items["btnConnect"]).PerformClick();

			// The click connected synchronously, so the connection is already waiting to be
			// accepted.
			using (TcpClient host = listener.AcceptTcpClient())
			{
				// A green SGR, then 'héllo' with 'é' as two UTF-8 bytes; the text capture drops
				// colours, so only the characters show.
				byte[] text = Encoding.UTF8.GetBytes("\x1b[32mh\u00e9llo\r\n");
				host.GetStream().Write(text, 0, text.Length);

				VirtualTerminal terminal = ((TerminalControl)form.Controls["terminal"]).Terminal;
				string screen = Path.GetTempFileName();
				DateTime deadline = DateTime.Now.AddSeconds(10);
				do
				{
					// DoEvents lets the form's timer tick, which is what moves the bytes onto the
					// screen; the loop gives up after 10 seconds.
					Application.DoEvents();
					terminal.Save(screen, TerminalCaptureFormat.Text);
				}
				while (!File.ReadAllText(screen).StartsWith("h\u00e9llo") && DateTime.Now < deadline);
				Assert.StartsWith("h\u00e9llo", File.ReadAllText(screen));
			}
		}
		listener.Stop();
	}

	[Fact]
	public void OptionsOkWritesValuesAndCancelKeepsThem()
	{
		foreach (string button in new[] { "btnOk", "btnCancel" })
		{
			// A fresh options object each round, so Cancel is checked against the defaults: xterm,
			// UTF-8 (code page 65001), wrap Enabled, backspace wrap Disabled, all flags false.
			TerminalOptions options = new TerminalOptions();
			using (Options dialog = new Options(options))
			{
				dialog.Show();
				dialog.Controls["txtTerminalName"].Text = "vt100";
				ComboBox encoding = (ComboBox)dialog.Controls["cbEncoding"];
				for (int i = 0; i < encoding.Items.Count; i++)
				{
					// Selects the us-ascii entry, code page 20127.
					if (encoding.Items[i].ToString().StartsWith("us-ascii "))
						encoding.SelectedIndex = i;
				}
				((ComboBox)dialog.Controls["cbAutoWrapMode"]).SelectedItem = AutoWrapMode.Disabled;
				((ComboBox)dialog.Controls["cbBackspaceWrapMode"]).SelectedItem = AutoWrapMode.Enabled;
				((CheckBox)dialog.Controls["cbForceNonDestructiveBackspace"]).Checked = true;
				((CheckBox)dialog.Controls["cbIgnoreSubstituteCharacter"]).Checked = true;
				((CheckBox)dialog.Controls["cbImplicitCarriageReturnInLinefeed"]).Checked = true;
				((Button)dialog.Controls[button]).PerformClick();
			}

			bool ok = button == "btnOk";
			Assert.Equal(ok ? "vt100" : "xterm", options.TerminalName);
			Assert.Equal(ok ? 20127 : 65001, options.Encoding.CodePage);
			Assert.Equal(ok ? AutoWrapMode.Disabled : AutoWrapMode.Enabled, options.AutoWrapMode);
			Assert.Equal(ok ? AutoWrapMode.Enabled : AutoWrapMode.Disabled, options.BackspaceWrapMode);
			Assert.Equal(ok, options.ForceNondestructiveBackspace);
			Assert.Equal(ok, options.IgnoreSubstituteCharacter);
			Assert.Equal(ok, options.ImplicitCarriageReturnInLinefeed);
		}

		// an encoding that the list does not show is kept on OK
		TerminalOptions none = new TerminalOptions();
		none.Encoding = null;
		using (Options dialog = new Options(none))
		{
			dialog.Show();
			((Button)dialog.Controls["btnOk"]).PerformClick();
		}
		Assert.Null(none.Encoding);
	}

	/// <summary>
	/// A stream that, like a socket, must not be asked for nothing: an empty read would wait for more data.
	/// </summary>
	private class SocketLikeStream : MemoryStream
	{
		public SocketLikeStream(byte[] data)
			: base(data)
		{
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// Fails the test if a zero-length read is ever requested.
			Assert.NotEqual(0, count);
			return base.Read(buffer, offset, count);
		}
	}

	[Fact]
	public void RoundBufferWrapsAround()
	{
		// Capacity 8.
		RoundBuffer buffer = new RoundBuffer(8);

		// Write and Read across the end
		buffer.Write(new byte[] { 1, 2, 3, 4, 5, 6 }, 0, 6);
		// Consumes 1 to 4, leaving 5 and 6.
		Assert.Equal(4, buffer.Read(new byte[4], 0, 4));
		// Offset 1 skips the 0 and adds 7 to 11, giving 7 stored bytes and 1 free; the indexer
		// counts from the oldest byte, so [0] is 5 and [4] is 9.
		buffer.Write(new byte[] { 0, 7, 8, 9, 10, 11 }, 1, 5);
		Assert.Equal(7, buffer.Length);
		Assert.Equal(1, buffer.Remaining);
		Assert.Equal(5, buffer[0]);
		Assert.Equal(9, buffer[4]);
		byte[] read = new byte[8];
		// Only 7 bytes are stored, so asking for 8 returns 7, placed from offset 1.
		Assert.Equal(7, buffer.Read(read, 1, 8));
		Assert.Equal(new byte[] { 0, 5, 6, 7, 8, 9, 10, 11 }, read);
		// An empty buffer reads 0.
		Assert.Equal(0, buffer.Read(read, 0, 8));

		// CopyFrom: the tail exactly, then across the end
		Assert.Equal(2, buffer.CopyFrom(new SocketLikeStream(new byte[] { 21, 22 }), 2));
		Assert.Equal(5, buffer.CopyFrom(new SocketLikeStream(new byte[] { 23, 24, 25, 26, 27 }), 5));
		read = new byte[7];
		// The 2 + 5 copied bytes come out in the order they were copied.
		Assert.Equal(7, buffer.Read(read, 0, 8));
		Assert.Equal(new byte[] { 21, 22, 23, 24, 25, 26, 27 }, read);

		// errors
		Assert.Throws<InvalidOperationException>(() => buffer[0]);
		buffer.Write(new byte[6], 0, 6);
		Assert.Throws<InvalidOperationException>(() => buffer[-1]);
		Assert.Throws<InvalidOperationException>(() => buffer[6]);
		// 6 stored bytes leave 2 free, so writing or copying 3 throws.
		Assert.Throws<InvalidOperationException>(() => buffer.Write(new byte[3], 0, 3));
		Assert.Throws<InvalidOperationException>(() => buffer.CopyFrom(new MemoryStream(new byte[3]), 3));
	}
}
