// Stand-in for the vendor library's terminal control (namespace Rebex.TerminalEmulation): a control that
// shows a VirtualTerminal's screen, drawn as its picture capture is, and repaints after each write.
using System.Drawing;
using System.Windows.Forms;

namespace Rebex.TerminalEmulation
{
	/// <summary>
	/// Shows the screen of its <see cref="Terminal"/>.
	/// </summary>
	public class TerminalControl : Control
	{
		public TerminalControl()
		{
			Terminal = new VirtualTerminal(80, 25);
			Terminal.Screen.Changed += delegate { Invalidate(); };
			BackColor = Color.Black;
			DoubleBuffered = true;
		}

		public VirtualTerminal Terminal { get; private set; }

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			base.OnMouseDown(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Terminal.Draw(e.Graphics);
		}
	}
}
