using System;
using System.IO;
using Rebex.TerminalEmulation;

namespace Rebex.Samples
{
	/// <summary>
	/// Exit code contract: 0 after a successful save, 1 for wrong argument count, invalid
	/// arguments, or any exception while reading, writing or saving.
	/// </summary>
	public class AnsiConvertor
	{
		// Default number of columns 'the captured terminal' will have. 
		private const int DEFAULT_TERMINAL_COLUMNS = 80;

		// Default number of rows 'the captured terminal' will have.
		private const int DEFAULT_TERMINAL_ROWS = 25;

		/// <summary>
		/// Main entry point of the program.
		/// </summary>
		/// <param name="args">Accepts 3 or 5 parameters:
		/// 
		/// #1: sourcePath: path to the source ANSI text file
		/// #2: destPath: path to the file to convert the ANSI source file ('another' format) to
		/// #3: format: into which format to convert the ANSI source file {bmp, html, gif, jpeg, png, text, tiff, ansi} 
		///	#4: optional parameter, terminal columns (if the parameter is not specified explicitly, it will be taken from the source file if available 
		///		if the resolution is not stored within the source file, the default of 80 columns will be used)
		///	#5: optional parameter, terminal rows (if the parameter is not specified explicitly, it will be taken from the source file if available 
		///		if the resolution is not stored within the source file, the default of 25 rows will be used)
		///	</param>
		[STAThread]
		public static int Main(string[] args)
		{
			// must at least specify 3 mandatory parameters, can also specify 2 optional, total 5
			if (args.Length != 3 && args.Length != 5)
			{
				ShowHelp();
				return 1;
			}

			// parse arguments
			ProgramArguments arguments = GetProgramArguments(args);
			// GetProgramArguments has already printed the reason, so only the exit code is
			// returned here.
			if (arguments == null)
				return 1;

			// set up the terminal emulator
			VirtualTerminal terminal = new VirtualTerminal(arguments.Columns, arguments.Rows);
			// Only when the size was not given on the command line is the screen allowed to follow
			// a resize carried in the file; with 5 arguments an explicit size is never overridden
			// by the file.
			if (args.Length == 3)
			{
				// resolution was not spcified explicitly, so if the terminal emulator sets the screen resolution (based on the source file), use it
				// once ANSI file is loaded, we need to adjust the screen resolution
				terminal.RemoteResize += new EventHandler<RemoteResizeEventArgs>(terminal_RemoteResize);
			}

			// load the ANSI file and write it into the terminal
			try
			{
				using (StreamReader sr = new StreamReader(arguments.SourcePath))
				{
					string content = sr.ReadToEnd();
					// The whole file is read into one string and written in a single call, so any
					// resize sequence is handled while writing, before Save captures the screen.
					terminal.Screen.Write(content);
				}
				
				// save the screen as the desired file format
				terminal.Save(arguments.OutputPath, arguments.CaptureFormat);
				Console.WriteLine("Successfully converted.");
			}
			catch (Exception ex)
			{
				// The full exception, including stack trace, is printed rather than just its
				// message.
				Console.WriteLine("Exception occured: {0}", ex);
				return 1;
			}

			return 0;
		}

		/// <summary>
		/// If number of columns theterminal emulator sets from the ANSI file differs, we need to adjust it to use it.
		/// </summary>
		private static void terminal_RemoteResize(object sender, RemoteResizeEventArgs e)
		{
			// The handler is attached only to the one terminal created in Main, so the sender is
			// expected to be that VirtualTerminal; the null check just skips anything else.
			VirtualTerminal terminal = sender as VirtualTerminal;
			if (terminal != null)
				terminal.SetScreenSize(e.Columns, e.Rows);
		}

		/// <summary>
		/// Prints help regarding application parameters
		/// </summary>
		private static void ShowHelp()
		{
			Console.WriteLine("---------------------------------------------------------------------------------");
			Console.WriteLine("Rebex ANSI Convertor - converts ANSI text file to the file of 'another' format");
			Console.WriteLine("---------------------------------------------------------------------------------");
			Console.WriteLine("Formats available: Ansi, Text, Html, Bmp, Jpeg, Png, Gif, Tiff.");
			Console.WriteLine();
			Console.WriteLine("Syntax: AnsiConvertor sourcePath outputPath format [terminalColumns terminalRows]");
			Console.WriteLine("If terminalColumns and terminalRows are not specified explicitly, it will be taken");
			Console.WriteLine("from the source file if available. If terminal resolution is not stored within the file,");
			Console.WriteLine("the default values will be used ({0} for terminalColumns and {1} for terminalRows).", DEFAULT_TERMINAL_COLUMNS, DEFAULT_TERMINAL_ROWS);
			Console.WriteLine();
			Console.WriteLine("Example: AnsiConvertor ansiFile.ans imageFile.png png 80 25");
			Console.WriteLine("Example: AnsiConvertor ansiFile.ans imageFile.png png");
		}

		/// <summary>
		/// Parses and converts raw application parameters to ProgramArguments.
		/// </summary>
		private static ProgramArguments GetProgramArguments(string[] args)
		{
			ProgramArguments argObject = new ProgramArguments();

			// source file
			argObject.SourcePath = args[0];

			// output file
			argObject.OutputPath = args[1];

			// check if input file exists
			if (!File.Exists(argObject.SourcePath))
			{
				Console.WriteLine("Specified input file ({0}) doesn't exist.", argObject.SourcePath);
				return null;
			}

			// set up capture format from the format parameter
			switch (args[2].ToLower())
			{
				case "bmp":
					argObject.CaptureFormat = TerminalCaptureFormat.Bmp;
					break;
				
				case "gif":
					argObject.CaptureFormat = TerminalCaptureFormat.Gif;
					break;
				
				case "htm":
				case "html":
					argObject.CaptureFormat = TerminalCaptureFormat.Html;
					break;
				
				case "jpg":
				case "jpeg":
					argObject.CaptureFormat = TerminalCaptureFormat.Jpeg;
					break;
				
				case "png":
					argObject.CaptureFormat = TerminalCaptureFormat.Png;
					break;
				
				case "txt":
				case "text":
					argObject.CaptureFormat = TerminalCaptureFormat.Text;
					break;
				
				case "tif":
				case "tiff":
					argObject.CaptureFormat = TerminalCaptureFormat.Tiff;
					break;
				
				case "ans":
				case "ansi":
					argObject.CaptureFormat = TerminalCaptureFormat.Ansi;
					break;
				
				// An unknown format prints the full help first, then the offending value, and
				// returns null so Main exits with 1.
				default:
					ShowHelp();
					Console.WriteLine();
					Console.WriteLine("Unrecognized output format ({0}).", args[2]);
					return null;
			}

			// if columns and rows are specified explicitly, use them, else use defaults (they will be adjusted once the source file loads)
			if (args.Length == 5)
			{
				// columns
				try
				{
					// int.Parse throws on non-numeric or out-of-range text such as "abc" or
					// "99999999999"; the catch maps that to 0 so the single positive check below
					// reports every bad value, e.g. "abc", "0" or "-5".
					argObject.Columns = int.Parse(args[3]);
				}
				catch
				{
					argObject.Columns = 0;
				}
				if (argObject.Columns <= 0)
				{
					Console.WriteLine("TerminalColumns must be positive number, but was ({0}).", args[3]);
					return null;
				}

				// rows
				try
				{
					// Same rule as columns: anything that is not a positive int is rejected with
					// its original text echoed.
					argObject.Rows = int.Parse(args[4]);
				}
				catch
				{
					argObject.Rows = 0;
				}
				if (argObject.Rows <= 0)
				{
					Console.WriteLine("TerminalRows must be positive number, but was ({0}).", args[4]);
					return null;
				}
			}
			else
			{
				// use defaults
				argObject.Columns = DEFAULT_TERMINAL_COLUMNS;
				// Defaults 80x25 are only a starting size; the RemoteResize handler may replace
				// them once the file is written.
				argObject.Rows = DEFAULT_TERMINAL_ROWS;
			}

			return argObject;
		}

        /// <summary>
        /// Plain holder for parsed arguments; Columns and Rows are always positive once
        /// GetProgramArguments returns a non-null instance.
        /// </summary>
        private class ProgramArguments
        {
            public string SourcePath
            {
                get { return sourcePath; }
                set { sourcePath = value; }
            }

            public string OutputPath
            {
                get { return outputPath; }
                set { outputPath = value; }
            }

            public TerminalCaptureFormat CaptureFormat
            {
                get { return captureFormat; }
                set { captureFormat = value; }
            }

            public int Columns
            {
                get { return columns; }
                set { columns = value; }
            }

            public int Rows
            {
                get { return rows; }
                set { rows = value; }
            }

            private string sourcePath;

            private string outputPath;

            private TerminalCaptureFormat captureFormat;

            private int columns;

            private int rows;
        }
	}
}
