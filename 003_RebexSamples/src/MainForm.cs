/*
 * Runs a polling terminal over TCP. Connect opens the connection and starts a 20 ms timer. On each
 * tick, received bytes move through a ring buffer and a decoder onto the terminal screen, while
 * key presses are encoded and written back on the same stream. The decoder follows the terminal's
 * encoding option and is renewed whenever the options dialog closes.
 */
using Rebex.TerminalEmulation;
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace Rebex.Samples
{
	/// <summary>
	/// Terminal window: connects to a host over TCP, shows what it sends and sends what is typed.
	/// </summary>
	public class MainForm : Form
	{
		/// <summary>
		/// Creates a new instance of the <see cref="MainForm"/>.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Generated code.
		/// <summary>
		/// Designer made code.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.lblHost = new System.Windows.Forms.ToolStripLabel();
			this.txtHost = new System.Windows.Forms.ToolStripTextBox();
			this.lblPort = new System.Windows.Forms.ToolStripLabel();
			this.txtPort = new System.Windows.Forms.ToolStripTextBox();
			this.btnConnect = new System.Windows.Forms.ToolStripButton();
			this.btnOptions = new System.Windows.Forms.ToolStripButton();
			this.terminal = new Rebex.TerminalEmulation.TerminalControl();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip
			// 
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.lblHost,
				this.txtHost,
				this.lblPort,
				this.txtPort,
				this.btnConnect,
				this.btnOptions});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.TabIndex = 1;
			// 
			// lblHost
			// 
			this.lblHost.Name = "lblHost";
			this.lblHost.Text = "Host:";
			// 
			// txtHost
			// 
			this.txtHost.Name = "txtHost";
			this.txtHost.Text = "localhost";
			// 
			// lblPort
			// 
			this.lblPort.Name = "lblPort";
			this.lblPort.Text = "Port:";
			// 
			// txtPort
			// 
			this.txtPort.Name = "txtPort";
			this.txtPort.Text = "23";
			// 
			// btnConnect
			// 
			this.btnConnect.Name = "btnConnect";
			this.btnConnect.Text = "Connect";
			this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
			// 
			// btnOptions
			// 
			this.btnOptions.Name = "btnOptions";
			this.btnOptions.Text = "Options...";
			this.btnOptions.Click += new System.EventHandler(this.btnOptions_Click);
			// 
			// terminal
			// 
			this.terminal.Dock = System.Windows.Forms.DockStyle.Fill;
			this.terminal.Name = "terminal";
			this.terminal.TabIndex = 0;
			this.terminal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.terminal_KeyPress);
			// 
			// timer
			// 
			this.timer.Interval = 20;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(640, 425);
			this.Controls.Add(this.terminal);
			this.Controls.Add(this.toolStrip);
			this.Name = "MainForm";
			this.Text = "Terminal";
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}


		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripLabel lblHost;
		private System.Windows.Forms.ToolStripTextBox txtHost;
		private System.Windows.Forms.ToolStripLabel lblPort;
		private System.Windows.Forms.ToolStripTextBox txtPort;
		private System.Windows.Forms.ToolStripButton btnConnect;
		private System.Windows.Forms.ToolStripButton btnOptions;
		private Rebex.TerminalEmulation.TerminalControl terminal;
		private System.Windows.Forms.Timer timer;

		#endregion


		private void btnConnect_Click(object sender, EventArgs e)
		{
			try
			{
				// int.Parse throws on a non-numeric port, and the TcpClient constructor throws if
				// the host can't be reached; both land in the catch, so a failed first attempt
				// leaves the timer stopped and key presses ignored.
				_client = new TcpClient(txtHost.Text, int.Parse(txtPort.Text));
				_stream = _client.GetStream();
				_decoder = terminal.Terminal.Options.Encoding.GetDecoder();
				// The timer starts only after the stream and decoder exist, because timer_Tick
				// uses both.
				timer.Start();
				terminal.Focus();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text);
			}
		}


		private void btnOptions_Click(object sender, EventArgs e)
		{
			// The dialog writes into the terminal's own options, so the next output follows them.
			using (Options options = new Options(terminal.Terminal.Options))
				options.ShowDialog(this);
			// A fresh decoder matches a possibly changed encoding; any bytes of a half-received
			// character held by the old decoder are dropped with it.
			_decoder = terminal.Terminal.Options.Encoding.GetDecoder();
		}


		private void timer_Tick(object sender, EventArgs e)
		{
			// Asks for no more than the socket already holds and the ring buffer has room for, so
			// the stream read doesn't wait for data that hasn't arrived.
			_buffer.CopyFrom(_stream, Math.Min(_client.Available, _buffer.Remaining));
			// At most 4096 bytes are taken per tick; anything more stays in the ring buffer for
			// the next tick.
			int count = _buffer.Read(_bytes, 0, _bytes.Length);
			if (count == 0)
				return;

			// The decoder keeps the bytes of a character that is split between two reads.
			char[] chars = new char[_decoder.GetCharCount(_bytes, 0, count)];
			_decoder.GetChars(_bytes, 0, count, chars, 0);
			terminal.Terminal.Screen.Write(new string(chars));
		}


		private void terminal_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (_stream == null)
				return;
			// Each typed character is encoded with the terminal's current encoding, so 'é' goes
			// out as two bytes under the default UTF-8.
			byte[] bytes = terminal.Terminal.Options.Encoding.GetBytes(new char[] { e.KeyChar });
			_stream.Write(bytes, 0, bytes.Length);
		}


		/// <summary>
		/// Holds received bytes between the socket and the decoder: 64 * 1024 = 65536 bytes.
		/// </summary>
		private readonly RoundBuffer _buffer = new RoundBuffer(64 * 1024);
		private readonly byte[] _bytes = new byte[4096];
		private TcpClient _client;
		private Stream _stream;
		private Decoder _decoder;
	}
}
