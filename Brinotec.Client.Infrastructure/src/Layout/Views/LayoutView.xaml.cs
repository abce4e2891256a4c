/*
 * Shared, MEF-exported view whose injected view model serves as its DataContext. Picking a
 * division in a list pushes the chosen Institution into the view model and closes the dropdown.
 * The list selection is then cleared. When a navigation list loads, it is narrowed to the items
 * marked visible.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Client.Infrastructure.Layout.ViewModels;
using Brinotec.Common;

namespace Brinotec.Client.Infrastructure.Layout.Views
{
	[Export("LayoutView")]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public partial class LayoutView : UserControl
	{
		public LayoutView()
		{
			InitializeComponent();
		}

		[Import]
		public LayoutViewModel ViewModel
		{
			get { return DataContext as LayoutViewModel; }
			set { DataContext = value; }
		}

		private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Clearing the selection below raises this handler again with no added items, and this
			// guard ignores that second call.
			if (e.AddedItems != null && e.AddedItems.Count > 0)
			{
				var division = e.AddedItems[0] as Institution;
				if (division != ViewModel.SelectedDivision)
				{
					ViewModel.SelectedDivision = division;
          
					// close dropdown
					if (DivisionDropDown != null) 
					{
						DivisionDropDown.IsOpen = false;
					}
				}

				var listbox = sender as ListBox;
				if (listbox != null)
				{
					// Clearing the selection lets the same division be clicked again and still
					// raise SelectionChanged.
					listbox.SelectedValue = null;
				}
			}
		}

		private void ListBox_Loaded(object sender, RoutedEventArgs e)
		{
			var list = sender as ListBox;
			if (list != null)
			{
				// Takes a snapshot of the original items before ItemsSource is replaced, so the
				// filter below reads from that snapshot.
				var newItems = list.ItemsSource.Cast<IModuleNavigationItem>().ToList();

				list.ItemsSource = newItems.Where(x => x.IsVisible);
			}
		}
	}
}
