using System;
using System.Text;

namespace Rebex.Samples
{
	/// <summary>
	/// Offers the encodings that System.Text has, by name.
	/// </summary>
	public static class EncodingTools
	{
		/// <summary>
		/// Names of all encodings that <see cref="GetEncoding"/> takes.
		/// </summary>
		public static string[] GetEncodingNames()
		{
			return Array.ConvertAll(Encoding.GetEncodings(), info => info.Name);
		}

		/// <summary>
		/// The encoding of the given name.
		/// </summary>
		public static Encoding GetEncoding(string name)
		{
			return Encoding.GetEncoding(name);
		}
	}
}
