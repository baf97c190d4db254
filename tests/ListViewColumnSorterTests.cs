/*
 * Checks the order that ListViewColumnSorter gives: an item without a tag first, then directories,
 * then files, with each group in name order.
 */
using System.Linq;
using System.Windows.Forms;
using Rebex.Net;
using Rebex.Samples;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ListViewColumnSorterTests
{
	[Fact]
	public void SortsUntaggedFirstThenDirectoriesThenNames()
	{
		ListView list = new ListView();
		// ListView sorts through its native window, so the handle must exist before Sort.
		list.CreateControl();
		list.Items.Add(new ListViewItem("b.txt") { Tag = new SftpItem("b.txt", false) });
		list.Items.Add(new ListViewItem("src") { Tag = new SftpItem("src", true) });
		list.Items.Add(new ListViewItem("a.txt") { Tag = new SftpItem("a.txt", false) });
		list.Items.Add(new ListViewItem(".."));
		list.Items.Add(new ListViewItem("bin") { Tag = new SftpItem("bin", true) });

		list.ListViewItemSorter = new ListViewColumnSorter();
		list.Sort();

		// '..' has no SftpItem tag and still comes first.
		Assert.Equal(new[] { "..", "bin", "src", "a.txt", "b.txt" }, list.Items.Cast<ListViewItem>().Select(item => item.Text));
	}
}
