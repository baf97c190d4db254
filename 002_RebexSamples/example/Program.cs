using System;
using System.Windows.Forms;
using Rebex.Net;

namespace Rebex.Samples
{
	/// <summary>
	/// Sorts a file list with <see cref="ListViewColumnSorter"/> and prints it.
	/// </summary>
	public class Program
	{
		public static void Main()
		{
			ListView list = new ListView();
			// the list sorts its items once its window exists
			list.CreateControl();
			list.Items.Add(new ListViewItem("readme.txt") { Tag = new SftpItem("readme.txt", false) });
			list.Items.Add(new ListViewItem("src") { Tag = new SftpItem("src", true) });
			list.Items.Add(new ListViewItem(".."));
			list.Items.Add(new ListViewItem("build.sh") { Tag = new SftpItem("build.sh", false) });
			list.Items.Add(new ListViewItem("docs") { Tag = new SftpItem("docs", true) });

			list.ListViewItemSorter = new ListViewColumnSorter();
			list.Sort();

			foreach (ListViewItem item in list.Items)
				Console.WriteLine(item.Text);
		}
	}
}
