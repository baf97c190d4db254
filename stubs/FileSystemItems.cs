// Stand-in for the vendor library's file system item types and comparers (namespace Rebex.IO),
// holding only the members that the 002 part calls.
using System.Collections;

namespace Rebex.IO
{
	/// <summary>
	/// What a <see cref="FileSystemItemComparer"/> compares.
	/// </summary>
	public enum FileSystemItemComparerType
	{
		Name,
		Type,
	}

	/// <summary>
	/// Direction of a comparison.
	/// </summary>
	public enum SortingOrder
	{
		Ascending,
		Descending,
	}

	/// <summary>
	/// A file or a directory, known by its name.
	/// </summary>
	public abstract class FileSystemItem
	{
		protected FileSystemItem(string name, bool isDirectory)
		{
			Name = name;
			IsDirectory = isDirectory;
		}

		public string Name { get; private set; }

		public bool IsDirectory { get; private set; }
	}

	/// <summary>
	/// Compares two <see cref="FileSystemItem"/>s by their type (directories first) or by their name (ordinal).
	/// </summary>
	public class FileSystemItemComparer : IComparer
	{
		public FileSystemItemComparer(FileSystemItemComparerType type, SortingOrder order = SortingOrder.Ascending)
		{
			_type = type;
			_order = order;
		}

		public int Compare(object x, object y)
		{
			FileSystemItem a = (FileSystemItem)x;
			FileSystemItem b = (FileSystemItem)y;
			int result = (_type == FileSystemItemComparerType.Type)
				? b.IsDirectory.CompareTo(a.IsDirectory)
				: string.CompareOrdinal(a.Name, b.Name);
			return (_order == SortingOrder.Descending) ? -result : result;
		}

		private readonly FileSystemItemComparerType _type;
		private readonly SortingOrder _order;
	}

	/// <summary>
	/// Compares by its comparers in order; the first that tells the items apart decides.
	/// </summary>
	public class MultiComparer : IComparer
	{
		public MultiComparer(IComparer[] comparers)
		{
			_comparers = comparers;
		}

		public int Compare(object x, object y)
		{
			foreach (IComparer comparer in _comparers)
			{
				int result = comparer.Compare(x, y);
				if (result != 0)
					return result;
			}
			return 0;
		}

		private readonly IComparer[] _comparers;
	}
}
