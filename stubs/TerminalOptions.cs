// Stand-in for the vendor library's terminal options (namespace Rebex.TerminalEmulation): the settings
// that the Options dialog edits and that VirtualTerminal's screen honours as it writes.
using System.Text;

namespace Rebex.TerminalEmulation
{
	/// <summary>
	/// Whether the cursor wraps to the next or the previous row at the screen's edge.
	/// </summary>
	public enum AutoWrapMode
	{
		Disabled,
		Enabled,
	}

	/// <summary>
	/// Settings of a terminal emulator.
	/// </summary>
	public class TerminalOptions
	{
		public TerminalOptions()
		{
			TerminalName = "xterm";
			Encoding = Encoding.UTF8;
			AutoWrapMode = AutoWrapMode.Enabled;
			BackspaceWrapMode = AutoWrapMode.Disabled;
		}

		/// <summary>
		/// Name of the terminal type, kept for the caller.
		/// </summary>
		public string TerminalName { get; set; }

		/// <summary>
		/// Encoding of the text that passes between the terminal and the remote side.
		/// </summary>
		public Encoding Encoding { get; set; }

		/// <summary>
		/// Enabled: text wraps at the right margin; Disabled: it overwrites the last column.
		/// </summary>
		public AutoWrapMode AutoWrapMode { get; set; }

		/// <summary>
		/// Enabled: backspace at the first column goes to the last column of the row above.
		/// </summary>
		public AutoWrapMode BackspaceWrapMode { get; set; }

		/// <summary>
		/// Backspace moves the cursor without erasing the cell it moves onto.
		/// </summary>
		public bool ForceNondestructiveBackspace { get; set; }

		/// <summary>
		/// The substitute character (0x1A) is skipped instead of shown as '?'.
		/// </summary>
		public bool IgnoreSubstituteCharacter { get; set; }

		/// <summary>
		/// A line feed returns the cursor to the first column as well.
		/// </summary>
		public bool ImplicitCarriageReturnInLinefeed { get; set; }
	}
}
