/*
 * Configuration for plain ListBoxItem containers: it creates new ListBoxItem instances, clones
 * itself through the copy constructor and reports the Item configuration type.
 */
using System.Windows;
using Xceed.Silverlight.Data;

namespace Xceed.Silverlight.ListBox
{
	public class ListBoxItemConfiguration : ListBoxContainerConfiguration<ListBoxItem>
	{
		//empty constructor
		public ListBoxItemConfiguration()
		{
		}

		//copy constructor
		protected ListBoxItemConfiguration( ListBoxItemConfiguration template )
			: base( template )
		{
		}

		/// <summary>
		/// Sealed and always false, so no derived configuration can make items sticky.
		/// </summary>
		public sealed override bool CanStick
		{
			get
			{
				return false;
			}
		}

		protected override ListBoxItem CreateContainerCore()
		{
			return new ListBoxItem();
		}

		protected internal override ListBoxContainerConfigurationBase CreateInstance()
		{
			return new ListBoxItemConfiguration( this );
		}

		internal override ConfigurationType GetConfigurationType()
		{
			return ConfigurationType.Item;
		}
	}
}
