using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Silverlight.Data;

namespace Xceed.Silverlight.ListBox
{
	/// <summary>
	/// Items are used with both flat and grouped providers, so both keys are declared.
	/// </summary>
	[ListBoxContainerDataTemplateKey( ItemsProviderType = typeof( ListItemsProvider ) )]
	[ListBoxContainerDataTemplateKey( ItemsProviderType = typeof( GroupedItemsProvider ) )]
	public class ListBoxItem : ListBoxContainer
	{
		public ListBoxItem()
			: base()
		{
			this.DefaultStyleKey = typeof( ListBoxItem );
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Set the TabNavigation to the default value (Local) if it hasn't been set in the template
			if( this.ReadLocalValue( TabNavigationProperty ) == DependencyProperty.UnsetValue )
			{
				// Local keeps Tab cycling inside the item, and only applies when neither the
				// template nor the user set a value.
				this.TabNavigation = KeyboardNavigationMode.Local;//on item: only tab move Within item (or if it has tab inside).
			}
		}

		internal override void SetDataContextFromDataPath( DataPath dataPath )
		{
			// The item shows the data at the end of the path, not the path itself.
			this.DataContext = dataPath.LastChild.Data;
			this.Content = this.DataContext; //As any other element, DataContext and Content must be the same
		}
	}
}
