/*
 * Hosts the items panel of a ListBox and forwards all scrolling to it.
 * InitializeAndLoadItemsPanelTemplate finds the owning ListBox, takes its ItemsPanel or, failing
 * that, a default vertical StackPanel template parsed from XAML, then instantiates the panel and
 * sets it as Content. Every IScrollInfo member delegates to the panel cached at that point, so the
 * load must run before a ScrollViewer or any other caller uses the presenter as IScrollInfo.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using Windows = System.Windows; //Resolve conflict between Xceed.Silverlight.ListBox.Window and System.Windows.Window

namespace Xceed.Silverlight.ListBox
{
	/// <summary>
	/// DataTemplate subclass so that a panel can be declared in XAML and produced with LoadContent.
	/// </summary>
	public sealed class ItemsPanelTemplate : DataTemplate
	{
		public ItemsPanelTemplate()
		{
		}
	}

	/// <summary>
	/// Describes where the items are to be presented in a ListBox. 
	/// </summary>
	public sealed class ItemsPresenter : ContentControl, IScrollInfo
	{
		private PanelBase m_panel;
		private IScrollInfo m_panelIScrollInfo;
		/// <summary>
		/// Fallback template parsed when no ListBox ItemsPanel is found; its root is a StackPanel
		/// with vertical orientation.
		/// </summary>
		private static string DefaultItemsPanelTemplateString =
@"<sllb:ItemsPanelTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" xmlns:sllb=""clr-namespace:Xceed.Silverlight.ListBox;assembly=Xceed.Silverlight.ListBox.v1.4""><sllb:StackPanel Orientation=""Vertical""/></sllb:ItemsPanelTemplate>";

		public ItemsPresenter()
		{
			// The presenter itself is not a tab stop; TabNavigation Once lets Tab enter its
			// children a single time before leaving.
			IsTabStop = false;
			TabNavigation = KeyboardNavigationMode.Once;
		}

		internal void InitializeAndLoadItemsPanelTemplate()
		{
			//To find the ListBox parent, walk up the Visual tree until the root of ItemsPresenter Style template is reached. 
			//This is expected to be the listbox, but with other template overriden, it could be something else.
			Windows.FrameworkElement currentScope = this.Parent as Windows.FrameworkElement;

			// Climbs the Parent chain to the top element of the template. The loop stops at an
			// element whose Parent is null, or leaves null when some Parent is not a
			// FrameworkElement, which leads to the exception below.
			while( currentScope != null )
			{
				if( currentScope.Parent == null )
				{
					break;
				}

				currentScope = currentScope.Parent as Windows.FrameworkElement;
			}

			if( currentScope == null )
			{
				throw new ListBoxInternalException( "The ItemsPresenter has no parent." );
			}

			// The visual parent of the template root is the control that applied the template;
			// when it is not a ListBox, the default panel is used.
			var listBoxParent = System.Windows.Media.VisualTreeHelper.GetParent( currentScope ) as ListBox;

			ItemsPanelTemplate itemsPanelTemplate = null;
			if( listBoxParent != null )
			{
				itemsPanelTemplate = listBoxParent.ItemsPanel;
			}

			if( itemsPanelTemplate == null )
			{
				// Parsed anew on each call that needs the default.
				itemsPanelTemplate = XamlReader.Load( DefaultItemsPanelTemplateString ) as ItemsPanelTemplate;
			}

			// A root that does not derive from PanelBase gives null here and is rejected.
			m_panel = itemsPanelTemplate.LoadContent() as PanelBase;

			if( m_panel == null )
			{
				throw new ListBoxException( "The ItemsPanelTemplate root element must be a class derived from PanelBase." );
			}

			// Kept as IScrollInfo so that the explicit members below call the panel's interface
			// implementation.
			m_panelIScrollInfo = m_panel;

			this.Content = m_panel;
		}

		#region IScrollInfo Members

		bool IScrollInfo.CanHorizontallyScroll
		{
			get
			{
				return m_panelIScrollInfo.CanHorizontallyScroll;
			}
			set
			{
				m_panelIScrollInfo.CanHorizontallyScroll = value;
			}
		}

		bool IScrollInfo.CanVerticallyScroll
		{
			get
			{
				return m_panelIScrollInfo.CanVerticallyScroll;
			}
			set
			{
				m_panelIScrollInfo.CanVerticallyScroll = value;
			}
		}

		double IScrollInfo.ExtentHeight
		{
			get
			{
				return m_panelIScrollInfo.ExtentHeight;
			}
		}

		double IScrollInfo.ExtentWidth
		{
			get
			{
				return m_panelIScrollInfo.ExtentWidth;
			}
		}

		double IScrollInfo.HorizontalOffset
		{
			get
			{
				return m_panelIScrollInfo.HorizontalOffset;
			}
		}

		void IScrollInfo.LineDown()
		{
			m_panelIScrollInfo.LineDown();
		}

		void IScrollInfo.LineLeft()
		{
			m_panelIScrollInfo.LineLeft();
		}

		void IScrollInfo.LineRight()
		{
			m_panelIScrollInfo.LineRight();
		}

		void IScrollInfo.LineUp()
		{
			m_panelIScrollInfo.LineUp();
		}

		Rect IScrollInfo.MakeVisible( UIElement visual, Rect rectangle )
		{
			return m_panelIScrollInfo.MakeVisible( visual, rectangle );
		}

		void IScrollInfo.MouseWheelDown()
		{
			m_panelIScrollInfo.MouseWheelDown();
		}

		void IScrollInfo.MouseWheelLeft()
		{
			m_panelIScrollInfo.MouseWheelLeft();
		}

		void IScrollInfo.MouseWheelRight()
		{
			m_panelIScrollInfo.MouseWheelRight();
		}

		void IScrollInfo.MouseWheelUp()
		{
			m_panelIScrollInfo.MouseWheelUp();
		}

		void IScrollInfo.PageDown()
		{
			m_panelIScrollInfo.PageDown();
		}

		void IScrollInfo.PageLeft()
		{
			m_panelIScrollInfo.PageLeft();
		}

		void IScrollInfo.PageRight()
		{
			m_panelIScrollInfo.PageRight();
		}

		void IScrollInfo.PageUp()
		{
			m_panelIScrollInfo.PageUp();
		}

		ScrollViewer IScrollInfo.ScrollOwner
		{
			get
			{
				return m_panelIScrollInfo.ScrollOwner;
			}
			set
			{
				m_panelIScrollInfo.ScrollOwner = value;
			}
		}

		void IScrollInfo.SetHorizontalOffset( double offset )
		{
			m_panelIScrollInfo.SetHorizontalOffset( offset );
		}

		void IScrollInfo.SetVerticalOffset( double offset )
		{
			m_panelIScrollInfo.SetVerticalOffset( offset );
		}

		double IScrollInfo.VerticalOffset
		{
			get
			{
				return m_panelIScrollInfo.VerticalOffset;
			}
		}

		double IScrollInfo.ViewportHeight
		{
			get
			{
				return m_panelIScrollInfo.ViewportHeight;
			}
		}

		double IScrollInfo.ViewportWidth
		{
			get
			{
				return m_panelIScrollInfo.ViewportWidth;
			}
		}

		#endregion

	}
}
