// Stand-in for the vendor library's SFTP item (namespace Rebex.Net): a plain item that a caller creates.
using Rebex.IO;

namespace Rebex.Net
{
	/// <summary>
	/// A file or a directory on an SFTP server.
	/// </summary>
	public class SftpItem : FileSystemItem
	{
		public SftpItem(string name, bool isDirectory)
			: base(name, isDirectory)
		{
		}
	}
}
