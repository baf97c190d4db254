/*
 * Calls the converter's Main directly and checks its exit code. A good run returns 0 and writes a
 * picture or text file sized by the source's size request or by the column and row arguments. Each
 * kind of bad argument returns 1 and prints its own console message.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Rebex.Samples;
using Xunit;

public class AnsiConvertorTests
{
	/// <summary>
	/// Writes the content to a new temporary file and returns its path, for use as the converter's
	/// input.
	/// </summary>
	private static string Source(string content)
	{
		string path = Path.GetTempFileName();
		File.WriteAllText(path, content);
		return path;
	}

	[Fact]
	public void ConvertsToPictureOfRequestedOrGivenSize()
	{
		// ESC [ 8;10;40 t asks for 10 rows of 40 columns; 44 and 31 give a blue background and a
		// red foreground to the 25 digits.
		string source = Source("\x1b[8;10;40t\x1b[44;31m0123456789012345678901234");
		string output = Path.GetTempFileName();

		Assert.Equal(0, AnsiConvertor.Main(new[] { source, output, "png" }));
		using (Bitmap bitmap = new Bitmap(output))
		{
			// 40 columns at 8 pixels and 10 rows at 16 pixels give a 320 by 160 picture.
			Assert.Equal(new Size(40 * 8, 10 * 16), bitmap.Size);
			Assert.Equal(0x0000AA, bitmap.GetPixel(0, 0).ToArgb() & 0xFFFFFF);
			Assert.Contains(Enumerable.Range(0, 8 * 16), i => (bitmap.GetPixel(i % 8, i / 8).ToArgb() & 0xFFFFFF) == 0xAA0000);
			// The top-right pixel lies in column 39, past the 25 written digits, so it keeps the
			// default black background.
			Assert.Equal(0x000000, bitmap.GetPixel(40 * 8 - 1, 0).ToArgb() & 0xFFFFFF);
		}

		// The given 20 columns and 3 rows win over the source's request: 25 digits wrap after 20,
		// and the unused third row comes out empty.
		Assert.Equal(0, AnsiConvertor.Main(new[] { source, output, "text", "20", "3" }));
		Assert.Equal(new[] { "01234567890123456789", "01234", "" }, File.ReadAllLines(output));
	}

	[Fact]
	public void RejectsWrongArguments()
	{
		string source = Source("text");
		string[][] cases =
		{
			new[] { source, "out" },
			new[] { source + ".missing", "out", "text" },
			new[] { source, "out", "doc" },
			new[] { source, "out", "text", "0", "25" },
			new[] { source, "out", "text", "80", "abc" },
		};
		// Each message lines up by index with its case above.
		string[] messages = { "Syntax:", "doesn't exist", "Unrecognized output format (doc)", "TerminalColumns must be positive number, but was (0)", "TerminalRows must be positive number, but was (abc)" };

		// Console output is captured per case and restored in finally, so a failed assertion
		// doesn't leave the console redirected.
		TextWriter console = Console.Out;
		try
		{
			for (int i = 0; i < cases.Length; i++)
			{
				StringWriter output = new StringWriter();
				Console.SetOut(output);
				Assert.Equal(1, AnsiConvertor.Main(cases[i]));
				Assert.Contains(messages[i], output.ToString());
			}
		}
		finally
		{
			Console.SetOut(console);
		}
	}
}
