/*
 * Non-selectable container that shows a group header: it wraps its data path in a GroupDataContext
 * and offers commands that move the parent ListBox to the next or previous group. Both commands
 * are created lazily and cached. Their CanExecute depends on the parent ListBox, the data path and
 * its loaded state, so CanExecuteChanged is raised each time a new data path is assigned and after
 * each navigation, making bound controls query them again.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Xceed.Silverlight.Data;
using Xceed.Silverlight.Utils;

namespace Xceed.Silverlight.ListBox
{
	[ListBoxContainerDataTemplateKey( ItemsProviderType = typeof( GroupedItemsProvider ) )]
	public class ListBoxGroupHeader : ListBoxContainer
	{
		internal override bool IsSelectable
		{
			get
			{
				return false;
			}
		}

		Command m_navigateToNextGroupCommandCache;
		public System.Windows.Input.ICommand NavigateToNextGroupCommand
		{
			get
			{
				if( m_navigateToNextGroupCommandCache ==null )
				{
					m_navigateToNextGroupCommandCache = new Command( OnNavigateToNextGroupExecuted, OnNavigateToNextGroupCanExecute );
				}

				return m_navigateToNextGroupCommandCache;
			}
		}

		Command m_navigateToPreviousGroupCommandCache;
		public System.Windows.Input.ICommand NavigateToPreviousGroupCommand
		{
			get
			{
				if( m_navigateToPreviousGroupCommandCache == null )
				{
					m_navigateToPreviousGroupCommandCache = new Command( OnNavigateToPreviousGroupExecuted, OnNavigateToPreviousGroupCanExecute );
				}

				return m_navigateToPreviousGroupCommandCache;
			}
		}

		public static readonly DependencyProperty GroupValueDataTemplatesProperty =
			DependencyProperty.Register( "GroupValueDataTemplates", typeof( List<GroupValueDataTemplate> ),
												 typeof( ListBoxGroupHeader ), new PropertyMetadata( null ) );

		public List<GroupValueDataTemplate> GroupValueDataTemplates
		{
			get
			{
				return ( List<GroupValueDataTemplate> )this.GetValue( ListBoxGroupHeader.GroupValueDataTemplatesProperty );
			}
			internal set
			{
				this.SetValue( ListBoxGroupHeader.GroupValueDataTemplatesProperty, value );
			}
		}

		public ListBoxGroupHeader()
		{
			this.DefaultStyleKey = typeof( ListBoxGroupHeader );
		}

		/// <summary>
		/// Headers may be recycled even while they hold focus.
		/// </summary>
		internal override bool DefaultRecycleEvenIfFocused
		{
			get
			{
				return true;
			}
		}

		internal override void SetDataContextFromDataPath( DataPath dataPath )
		{
			this.DataContext = new GroupDataContext( dataPath, this.ParentListBox.GroupDescriptions );
			this.Content = this.DataContext; //As any other element, DataContext and Content must be the same

			// Commands already handed out keep their cached instance, so they are told that their
			// state may differ for the new data path; commands never requested are not created
			// here.
			this.RaiseExecuteChangedOnAllNavigationCommand();

			this.ChangeVisualState( true );
		}

		#region Commands implementation

		private bool OnNavigateToPreviousGroupCanExecute( object parameter )
		{
			return this.CanNavigateAcrossGroups();
		}

		private bool OnNavigateToNextGroupCanExecute( object parameter )
		{
			return this.CanNavigateAcrossGroups();
		}

		private void OnNavigateToNextGroupExecuted( object parameter )
		{
			if( this.ParentListBox == null )
			{
				return;
			}

			this.ParentListBox.NavigateToNextGroup( this.DataContext );

			// Only this command is notified after navigating; the other command is refreshed when
			// the header receives a new data path.
			m_navigateToNextGroupCommandCache.RaiseCanExecuteChanged();
		}

		private void OnNavigateToPreviousGroupExecuted( object parameter )
		{
			if( this.ParentListBox == null )
			{
				return;
			}

			this.ParentListBox.NavigateToPreviousGroup( this.DataContext );

			m_navigateToPreviousGroupCommandCache.RaiseCanExecuteChanged();
		}

		private void RaiseExecuteChangedOnAllNavigationCommand()
		{
			if( m_navigateToNextGroupCommandCache != null )
			{
				m_navigateToNextGroupCommandCache.RaiseCanExecuteChanged();
			}
			if( m_navigateToPreviousGroupCommandCache != null )
			{
				m_navigateToPreviousGroupCommandCache.RaiseCanExecuteChanged();
			}
		}

		private bool CanNavigateAcrossGroups()
		{
			if( this.ParentListBox == null )
			{
				return false;
			}

			if( this.DataPath == null )
			{
				return false;
			}

			// Navigation needs at least one group description and a loaded last child in the data
			// path; with no parent ListBox or no data path it is disabled.
			return( this.ParentListBox.GroupDescriptions.Count > 0 && this.DataPath.LastChild.IsLoaded );
		}

		#endregion
	}
}
