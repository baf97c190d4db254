// Stand-in for the vendor library's terminal emulation (namespace Rebex.TerminalEmulation): a small
// virtual terminal that plays text and the common ANSI escape sequences into a screen, and saves that
// screen as text, html, ansi or a picture. Only the members that the samples call.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;

namespace Rebex.TerminalEmulation
{
	/// <summary>
	/// Formats that <see cref="VirtualTerminal.Save"/> writes.
	/// </summary>
	public enum TerminalCaptureFormat
	{
		Ansi,
		Text,
		Html,
		Bmp,
		Gif,
		Jpeg,
		Png,
		Tiff,
	}

	/// <summary>
	/// The screen size that the remote side asked for.
	/// </summary>
	public class RemoteResizeEventArgs : EventArgs
	{
		public RemoteResizeEventArgs(int columns, int rows)
		{
			Columns = columns;
			Rows = rows;
		}

		public int Columns { get; private set; }

		public int Rows { get; private set; }
	}

	/// <summary>
	/// A terminal without a connection: text written to its <see cref="Screen"/> is shown there.
	/// </summary>
	public class VirtualTerminal
	{
		// pixels a character cell takes in a picture
		private const int CellWidth = 8;
		private const int CellHeight = 16;

		// the 16 colours of the ANSI palette, as RGB
		private static readonly int[] Palette =
		{
			0x000000, 0xAA0000, 0x00AA00, 0xAA5500, 0x0000AA, 0xAA00AA, 0x00AAAA, 0xAAAAAA,
			0x555555, 0xFF5555, 0x55FF55, 0xFFFF55, 0x5555FF, 0xFF55FF, 0x55FFFF, 0xFFFFFF,
		};

		public VirtualTerminal(int columns, int rows)
		{
			Options = new TerminalOptions();
			Screen = new TerminalScreen(this, columns, rows);
		}

		public TerminalScreen Screen { get; private set; }

		public TerminalOptions Options { get; set; }

		/// <summary>
		/// Raised when the written text asks for another screen size (ESC [ 8 ; rows ; columns t).
		/// </summary>
		public event EventHandler<RemoteResizeEventArgs> RemoteResize;

		/// <summary>
		/// Changes the screen size, keeping the cells that still fit.
		/// </summary>
		public void SetScreenSize(int columns, int rows)
		{
			Screen.Resize(columns, rows);
		}

		internal void OnRemoteResize(int columns, int rows)
		{
			EventHandler<RemoteResizeEventArgs> handler = RemoteResize;
			if (handler != null)
				handler(this, new RemoteResizeEventArgs(columns, rows));
		}

		/// <summary>
		/// Saves the screen in the given format.
		/// </summary>
		public void Save(string path, TerminalCaptureFormat format)
		{
			TerminalScreen.Cell[][] cells = Screen.Cells;
			StringBuilder sb = new StringBuilder();
			switch (format)
			{
				case TerminalCaptureFormat.Text:
					foreach (TerminalScreen.Cell[] row in cells)
						sb.AppendLine(new string(Array.ConvertAll(row, cell => cell.Char)).TrimEnd());
					break;

				case TerminalCaptureFormat.Html:
					sb.Append("<html><body><pre style=\"font-family:monospace\">");
					foreach (TerminalScreen.Cell[] row in cells)
					{
						for (int start = 0, end; start < row.Length; start = end)
						{
							int colors = Colors(row[start].Attribute);
							StringBuilder text = new StringBuilder();
							for (end = start; end < row.Length && Colors(row[end].Attribute) == colors; end++)
								text.Append(row[end].Char);
							sb.AppendFormat("<span style=\"color:#{0:X6};background-color:#{1:X6}\">{2}</span>",
								Palette[colors & 15], Palette[colors >> 4], WebUtility.HtmlEncode(text.ToString()));
						}
						sb.Append('\n');
					}
					sb.Append("</pre></body></html>\n");
					break;

				case TerminalCaptureFormat.Ansi:
					// the size request first, so that converting the result again gives the same screen
					sb.AppendFormat("\x1b[8;{0};{1}t", cells.Length, Screen.Columns);
					for (int r = 0; r < cells.Length; r++)
					{
						if (r > 0)
							sb.Append("\r\n");
						for (int c = 0; c < cells[r].Length; c++)
						{
							if (c == 0 || cells[r][c].Attribute != cells[r][c - 1].Attribute)
								sb.Append(Sgr(cells[r][c].Attribute));
							sb.Append(cells[r][c].Char);
						}
					}
					break;

				default:
					using (Bitmap bitmap = new Bitmap(Screen.Columns * CellWidth, cells.Length * CellHeight))
					{
						using (Graphics graphics = Graphics.FromImage(bitmap))
							Draw(graphics);
						ImageFormat[] formats = { ImageFormat.Bmp, ImageFormat.Gif, ImageFormat.Jpeg, ImageFormat.Png, ImageFormat.Tiff };
						bitmap.Save(path, formats[format - TerminalCaptureFormat.Bmp]);
					}
					return;
			}
			File.WriteAllText(path, sb.ToString());
		}

		/// <summary>
		/// Draws each cell: its background filled, its character in its colour.
		/// </summary>
		internal void Draw(Graphics graphics)
		{
			TerminalScreen.Cell[][] cells = Screen.Cells;
			using (Font font = new Font(FontFamily.GenericMonospace, 12f, GraphicsUnit.Pixel))
			using (SolidBrush brush = new SolidBrush(Color.Black))
			{
				for (int r = 0; r < cells.Length; r++)
				{
					for (int c = 0; c < cells[r].Length; c++)
					{
						int colors = Colors(cells[r][c].Attribute);
						brush.Color = Color.FromArgb(255, Color.FromArgb(Palette[colors >> 4]));
						graphics.FillRectangle(brush, c * CellWidth, r * CellHeight, CellWidth, CellHeight);
						brush.Color = Color.FromArgb(255, Color.FromArgb(Palette[colors & 15]));
						if (cells[r][c].Char != ' ')
							graphics.DrawString(cells[r][c].Char.ToString(), font, brush, c * CellWidth, r * CellHeight + 1, StringFormat.GenericTypographic);
					}
				}
			}
		}

		/// <summary>
		/// Palette indexes that a cell attribute shows: the foreground in the low four bits, the background in the next four.
		/// </summary>
		private static int Colors(int attribute)
		{
			int fore = attribute & TerminalScreen.ColorMask;
			int back = attribute >> TerminalScreen.BackgroundShift & TerminalScreen.ColorMask;
			if (fore == TerminalScreen.DefaultColor)
				fore = 7;
			if (back == TerminalScreen.DefaultColor)
				back = 0;
			if ((attribute & TerminalScreen.Bold) != 0 && fore < 8)
				fore += 8;
			return ((attribute & TerminalScreen.Reverse) != 0) ? (back | fore << 4) : (fore | back << 4);
		}

		/// <summary>
		/// The SGR sequence that sets a cell attribute from the reset state.
		/// </summary>
		private static string Sgr(int attribute)
		{
			StringBuilder sgr = new StringBuilder("\x1b[0");
			if ((attribute & TerminalScreen.Bold) != 0)
				sgr.Append(";1");
			if ((attribute & TerminalScreen.Reverse) != 0)
				sgr.Append(";7");
			for (int baseCode = 30; baseCode <= 40; baseCode += 10)
			{
				int color = attribute >> (baseCode == 30 ? 0 : TerminalScreen.BackgroundShift) & TerminalScreen.ColorMask;
				if (color != TerminalScreen.DefaultColor)
					sgr.Append(';').Append(color < 8 ? baseCode + color : baseCode + 52 + color);
			}
			return sgr.Append('m').ToString();
		}
	}

	/// <summary>
	/// The screen of a <see cref="VirtualTerminal"/>: a grid of character cells and a cursor.
	/// </summary>
	public class TerminalScreen
	{
		// A cell attribute holds the foreground colour in bits 0-4, the background colour in bits 5-9
		// (palette index 0-15, or DefaultColor), then the Bold and Reverse flags.
		internal const int ColorMask = 31;
		internal const int BackgroundShift = 5;
		internal const int DefaultColor = 16;
		internal const int Bold = 1 << 10;
		internal const int Reverse = 1 << 11;
		private const int DefaultAttribute = DefaultColor | DefaultColor << BackgroundShift;

		internal struct Cell
		{
			public char Char;
			public int Attribute;
		}

		private enum ParserState
		{
			Text,
			Escape,
			Csi,
			Osc,
		}

		internal TerminalScreen(VirtualTerminal terminal, int columns, int rows)
		{
			_terminal = terminal;
			Resize(columns, rows);
		}

		internal Cell[][] Cells { get; private set; }

		internal int Columns { get; private set; }

		/// <summary>
		/// Raised after each <see cref="Write"/>.
		/// </summary>
		internal event EventHandler Changed;

		/// <summary>
		/// Plays text into the screen; an escape sequence may be split between calls.
		/// </summary>
		public void Write(string text)
		{
			TerminalOptions options = _terminal.Options;
			foreach (char c in text)
			{
				switch (_state)
				{
					case ParserState.Escape:
						if (c == '[')
						{
							_state = ParserState.Csi;
							_sequence.Length = 0;
						}
						else if (c == ']')
							_state = ParserState.Osc;
						// intermediate bytes (space to '/') go on, any other ends the sequence
						else if (c < ' ' || c > '/')
							_state = ParserState.Text;
						continue;

					case ParserState.Csi:
						if (c >= '@' && c <= '~')
						{
							_state = ParserState.Text;
							Execute(c, _sequence.ToString());
						}
						else
							_sequence.Append(c);
						continue;

					case ParserState.Osc:
						if (c == '\a')
							_state = ParserState.Text;
						else if (c == '\x1b')
							_state = ParserState.Escape;
						continue;
				}

				switch (c)
				{
					case '\x1b':
						_state = ParserState.Escape;
						break;
					case '\r':
						_column = 0;
						break;
					case '\n':
						LineFeed();
						if (options.ImplicitCarriageReturnInLinefeed)
							_column = 0;
						break;
					case '\b':
						if (_column > 0)
							_column--;
						else if (options.BackspaceWrapMode == AutoWrapMode.Enabled && _row > 0)
						{
							_row--;
							_column = Columns - 1;
						}
						else
							break;
						if (!options.ForceNondestructiveBackspace)
							Erase(_row, _column, _column + 1);
						break;
					case '\t':
						_column = Math.Min(Columns - 1, (_column / 8 + 1) * 8);
						break;
					case '\x1a':
						if (!options.IgnoreSubstituteCharacter)
							Print('?', options);
						break;
					default:
						if (c >= ' ' && c != '\x7f')
							Print(c, options);
						break;
				}
			}

			EventHandler changed = Changed;
			if (changed != null)
				changed(this, EventArgs.Empty);
		}

		/// <summary>
		/// Changes the size, keeping the cells that still fit.
		/// </summary>
		internal void Resize(int columns, int rows)
		{
			Cell[][] cells = new Cell[rows][];
			for (int r = 0; r < rows; r++)
			{
				cells[r] = new Cell[columns];
				for (int c = 0; c < columns; c++)
				{
					bool kept = Cells != null && r < Cells.Length && c < Columns;
					cells[r][c] = kept ? Cells[r][c] : new Cell { Char = ' ', Attribute = DefaultAttribute };
				}
			}
			Cells = cells;
			Columns = columns;
			_row = Math.Min(_row, rows - 1);
			_column = Math.Min(_column, columns);
		}

		private void Print(char c, TerminalOptions options)
		{
			// the column past the last one means a character was written at the right margin
			if (_column >= Columns)
			{
				if (options.AutoWrapMode == AutoWrapMode.Enabled)
				{
					_column = 0;
					LineFeed();
				}
				else
					_column = Columns - 1;
			}
			Cells[_row][_column] = new Cell { Char = c, Attribute = _attribute };
			_column++;
		}

		private void LineFeed()
		{
			if (_row < Cells.Length - 1)
			{
				_row++;
				return;
			}
			// scroll up: the top row is reused at the bottom
			Cell[] top = Cells[0];
			Array.Copy(Cells, 1, Cells, 0, Cells.Length - 1);
			Cells[Cells.Length - 1] = top;
			Erase(_row, 0, Columns);
		}

		private void Erase(int row, int from, int to)
		{
			for (int c = from; c < Math.Min(to, Columns); c++)
				Cells[row][c] = new Cell { Char = ' ', Attribute = _attribute };
		}

		/// <summary>
		/// Carries out a CSI sequence; private ones (ESC [ ? ...) and unknown ones are skipped.
		/// </summary>
		private void Execute(char command, string sequence)
		{
			if (sequence.Length > 0 && sequence[0] >= '<' && sequence[0] <= '?')
				return;
			string[] parts = sequence.Split(';');
			int[] p = new int[parts.Length];
			for (int i = 0; i < parts.Length; i++)
				int.TryParse(parts[i], out p[i]);
			int count = Math.Max(1, p[0]);

			switch (command)
			{
				case 'A':
					_row = Math.Max(0, _row - count);
					break;
				case 'B':
					_row = Math.Min(Cells.Length - 1, _row + count);
					break;
				case 'C':
					_column = Math.Min(Columns - 1, _column + count);
					break;
				case 'D':
					_column = Math.Max(0, Math.Min(_column, Columns - 1) - count);
					break;
				case 'H':
				case 'f':
					_row = Math.Min(Cells.Length, count) - 1;
					_column = Math.Min(Columns, (p.Length > 1) ? Math.Max(1, p[1]) : 1) - 1;
					break;
				case 'J':
					for (int r = 0; r < Cells.Length; r++)
					{
						if (p[0] == 2 || p[0] == 3 || (p[0] == 0 && r > _row) || (p[0] == 1 && r < _row))
							Erase(r, 0, Columns);
					}
					if (p[0] < 2)
						EraseLine(p[0]);
					break;
				case 'K':
					EraseLine(p[0]);
					break;
				case 's':
					_savedRow = _row;
					_savedColumn = _column;
					break;
				case 'u':
					_row = Math.Min(_savedRow, Cells.Length - 1);
					_column = Math.Min(_savedColumn, Columns);
					break;
				case 'm':
					foreach (int code in p)
						SelectGraphicRendition(code);
					break;
				case 't':
					if (p[0] == 8 && p.Length == 3 && p[1] > 0 && p[2] > 0)
						_terminal.OnRemoteResize(p[2], p[1]);
					break;
			}
		}

		private void EraseLine(int mode)
		{
			Erase(_row, (mode == 0) ? _column : 0, (mode == 1) ? _column + 1 : Columns);
		}

		private void SelectGraphicRendition(int code)
		{
			const int background = ColorMask << BackgroundShift;
			if (code == 0)
				_attribute = DefaultAttribute;
			else if (code == 1)
				_attribute |= Bold;
			else if (code == 7)
				_attribute |= Reverse;
			else if (code == 22)
				_attribute &= ~Bold;
			else if (code == 27)
				_attribute &= ~Reverse;
			else if ((code >= 30 && code <= 37) || (code >= 90 && code <= 97))
				_attribute = _attribute & ~ColorMask | code % 10 + ((code >= 90) ? 8 : 0);
			else if (code == 39)
				_attribute = _attribute & ~ColorMask | DefaultColor;
			else if ((code >= 40 && code <= 47) || (code >= 100 && code <= 107))
				_attribute = _attribute & ~background | (code % 10 + ((code >= 100) ? 8 : 0)) << BackgroundShift;
			else if (code == 49)
				_attribute = _attribute & ~background | DefaultColor << BackgroundShift;
		}

		private readonly VirtualTerminal _terminal;
		private readonly StringBuilder _sequence = new StringBuilder();
		private ParserState _state;
		private int _row;
		private int _column;
		private int _savedRow;
		private int _savedColumn;
		private int _attribute = DefaultAttribute;
	}
}
