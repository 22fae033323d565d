/*
 * A left mouse click on this user control reverses the direction of the "SamplingTime" sort on a
 * collection view source held in the resources of the child control named userControl01, then
 * refreshes that view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.ComponentModel;
namespace Garrovel.DataRecorder
{
	public partial class FileIndexControl : UserControl
	{
		public FileIndexControl()
		{
			this.InitializeComponent();
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{

		}
		public void OnClosed()
		{

		}

		private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (this.FindName("userControl01") is UserControl)
			{
				var contentControl = this.FindName("userControl01") as UserControl;
				if (contentControl.FindResource("cvsViewSource") is CollectionViewSource)
				{
					var cvs = contentControl.FindResource("cvsViewSource") as CollectionViewSource;
					string sortby = "SamplingTime";
					// If no SamplingTime sort is present, the sort is left as it is and the view
					// is only refreshed.
					foreach (var item in cvs.SortDescriptions)
					{
						if (item.PropertyName == sortby)
						{
							// Clearing drops every other sort key as well, so SamplingTime becomes
							// the only sort.
							cvs.SortDescriptions.Clear();//do to remove the sort function;
							// Descending becomes Ascending; Ascending becomes Descending.
							cvs.SortDescriptions.Add(new SortDescription { PropertyName = sortby, Direction = (item.Direction == ListSortDirection.Descending) ? ListSortDirection.Ascending : ListSortDirection.Descending });
							// Leaving the loop straight away stops the foreach from continuing
							// over the collection it has just changed.
							break;
						}
					}
					cvs.View.Refresh();
				}
			}
		}
	}
}
