/*
 * Sorts list view rows by the SftpItem kept in each row's Tag, comparing first by item type
 * ascending and then by name through the base comparers.
 */
using System.Collections;
using Rebex.IO;
using Rebex.Net;
using System.Windows.Forms;

namespace Rebex.Samples {
	/// <summary>
	/// Implements the sorting of the <see cref="ListViewItem"/>s of a particular column.
	/// </summary>
	public class ListViewColumnSorter : MultiComparer, IComparer {
		/// <summary>
		/// Constructor.
		/// </summary>
		public ListViewColumnSorter()
			: base(new IComparer[] { 
					new FileSystemItemComparer(FileSystemItemComparerType.Type, SortingOrder.Ascending),
					new FileSystemItemComparer(FileSystemItemComparerType.Name),
				}) {
		}
		int IComparer.Compare(object x, object y) 
		{ 
			ListViewItem lv_x = (ListViewItem)x;
			ListViewItem lv_y = (ListViewItem)y;
			// A Tag that is neither null nor an SftpItem throws InvalidCastException here.
			SftpItem sftp_item_x = (SftpItem)lv_x.Tag;
			SftpItem sftp_item_y = (SftpItem)lv_y.Tag;
			// Rows without an item sort before all others, and two such rows compare equal.
			if (sftp_item_x == null)
				return (sftp_item_y == null) ? 0 : -1;
			else
				if (sftp_item_y == null)
					return 1;
			return base.Compare(sftp_item_x, sftp_item_y);
		}
	}
}
