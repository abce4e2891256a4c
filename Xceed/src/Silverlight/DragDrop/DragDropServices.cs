/*
 * Holds the settings used when an element is dragged, each as a dependency property so it can be
 * bound or styled: adorner and sibling templates, can-drop and no-drop cursors with their
 * templates, fade durations and three boolean switches. Both element templates default to one
 * shared parsed template. That template shows an Image bound to the attached
 * DraggedElementImageSource of its templated parent. Fade durations are nullable and fall back to
 * 250 ms through the internal getters. DropEventArgs carries a non-null DragDropContext that is
 * fixed at construction.
 */
using System.Windows;
using System.Windows.Controls;
using System;

namespace Xceed.Silverlight.DragDrop
{
	public class DraggedElementConfiguration : System.Windows.DependencyObject
	{
		public static readonly DependencyProperty ElementTemplateProperty =
			DependencyProperty.Register( "ElementTemplate", typeof( DataTemplate ), typeof( DraggedElementConfiguration ), new PropertyMetadata( DefaultElementTemplate ) );

		public static readonly DependencyProperty DisplaySiblingElementsProperty =
			DependencyProperty.Register( "DisplaySiblingElements", typeof( bool ), typeof( DraggedElementConfiguration ), new PropertyMetadata( true ) );

		public static readonly DependencyProperty PositionAdornerRelativeToElementProperty =
			DependencyProperty.Register( "PositionAdornerRelativeToElement", typeof( bool ), typeof( DraggedElementConfiguration ), new PropertyMetadata( true ) );

		public static readonly DependencyProperty SiblingElementTemplateProperty =
			DependencyProperty.Register( "SiblingElementTemplate", typeof( DataTemplate ), typeof( DraggedElementConfiguration ), new PropertyMetadata( DefaultElementTemplate ) );

		public static readonly DependencyProperty CanDropCursorProperty =
			DependencyProperty.Register( "CanDropCursor", typeof( DragDropCursor ), typeof( DraggedElementConfiguration ), new PropertyMetadata( DragDropCursor.Arrow ) );

		/// <summary>
		/// CanDropCursor defaults to Arrow and NoDropCursor to No. DragDropManager.UpdateCursor
		/// turns No into a hidden system cursor plus a popup, and shows its own built-in template
		/// there when no template is supplied.
		/// </summary>
		public static readonly DependencyProperty NoDropCursorProperty =
			DependencyProperty.Register( "NoDropCursor", typeof( DragDropCursor ), typeof( DraggedElementConfiguration ), new PropertyMetadata( DragDropCursor.No ) );

		public static readonly DependencyProperty CanDropCursorTemplateProperty =
			DependencyProperty.Register( "CanDropCursorTemplate", typeof( DataTemplate ), typeof( DraggedElementConfiguration ), new PropertyMetadata( null ) );

		/// <summary>
		/// Null by default. DragDropManager asks the context for a custom cursor template only when
		/// the cursor is Custom, so for No it passes none and uses its built-in template.
		/// </summary>
		public static readonly DependencyProperty NoDropCursorTemplateProperty =
			DependencyProperty.Register( "NoDropCursorTemplate", typeof( DataTemplate ), typeof( DraggedElementConfiguration ), new PropertyMetadata( null ) );

		/// <summary>
		/// Null means unset; the fade getters below then return 250 ms instead.
		/// </summary>
		public static readonly DependencyProperty ElementFadeInDurationProperty =
			DependencyProperty.Register( "ElementFadeInDuration", typeof( TimeSpan? ), typeof( DraggedElementConfiguration ), new PropertyMetadata( null ) );

		public static readonly DependencyProperty ElementFadeOutDurationProperty =
			DependencyProperty.Register( "ElementFadeOutDuration", typeof( TimeSpan? ), typeof( DraggedElementConfiguration ), new PropertyMetadata( null ) );

		//A 'DataTemplate' has somewhat of a problem. When XamlParse is called t 'mix' many DataTemplates, it usually fails in the case where 2 datatemplates should be fused.
		//Since most of the datatempaltes would contain 'images', we keep a static cache version.
		private static DataTemplate DefaultElementTemplateCache;
		/// <summary>
		/// Parses the default template once and caches it. The ElementTemplate and
		/// SiblingElementTemplate metadata both read it during static initialization, so they share
		/// one instance. The cache field must keep no initializer: the DependencyProperty
		/// initializers above run first in textual order and fill it, and an explicit assignment to
		/// null would then clear it and force a second parse.
		/// </summary>
		private static DataTemplate DefaultElementTemplate
		{
			get
			{
				if( DraggedElementConfiguration.DefaultElementTemplateCache == null )
				{
					//New code, using an attached property to get around mix problem with default color.
					string defaultTemplate
						= @"<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' xmlns:xcdragdrop='http://schemas.xceed.com/silverlight/xaml/controls' >"
						+ @"<Image Source='{Binding RelativeSource={RelativeSource TemplatedParent}, Path=(xcdragdrop:DragDropAdornerManager.DraggedElementImageSource)}'/>"
						+ "</DataTemplate>";

					// The "as" cast leaves the cache null if the parsed root is not a
					// DataTemplate, in which case every later access parses again.
					DraggedElementConfiguration.DefaultElementTemplateCache = Compatibility.CompatibilityUtils.XamlParse( defaultTemplate ) as DataTemplate;
				}


				return DraggedElementConfiguration.DefaultElementTemplateCache;
			}
		}

		public DataTemplate ElementTemplate
		{
			get
			{
				return (DataTemplate)this.GetValue( DraggedElementConfiguration.ElementTemplateProperty );
			}

			set
			{
				this.SetValue( DraggedElementConfiguration.ElementTemplateProperty, value );
			}
		}

		/// <summary>
		/// Defaults to true, as do PositionAdornerRelativeToElement and
		/// ApplyDraggedElementRenderTransform.
		/// </summary>
		public bool DisplaySiblingElements
		{
			get
			{
				return (bool)this.GetValue( DraggedElementConfiguration.DisplaySiblingElementsProperty );
			}

			set
			{
				this.SetValue( DraggedElementConfiguration.DisplaySiblingElementsProperty, value );
			}
		}

		public bool PositionAdornerRelativeToElement
		{
			get
			{
				return (bool)this.GetValue( DraggedElementConfiguration.PositionAdornerRelativeToElementProperty );
			}

			set
			{
				this.SetValue( DraggedElementConfiguration.PositionAdornerRelativeToElementProperty, value );
			}
		}

		public DataTemplate SiblingElementTemplate
		{
			get
			{
				return (DataTemplate)this.GetValue( DraggedElementConfiguration.SiblingElementTemplateProperty );
			}

			set
			{
				this.SetValue( DraggedElementConfiguration.SiblingElementTemplateProperty, value );
			}
		}

		public DragDropCursor CanDropCursor
		{
			get
			{
				return (DragDropCursor)this.GetValue( DraggedElementConfiguration.CanDropCursorProperty );
			}

			set
			{
				this.SetValue( DraggedElementConfiguration.CanDropCursorProperty, value );
			}
		}

		public DragDropCursor NoDropCursor
		{
			get
			{
				return (DragDropCursor)this.GetValue( DraggedElementConfiguration.NoDropCursorProperty );
			}

			set
			{
				this.SetValue( DraggedElementConfiguration.NoDropCursorProperty, value );
			}
		}

		public DataTemplate CanDropCursorTemplate
		{
			get
			{
				return (DataTemplate)this.GetValue( DraggedElementConfiguration.CanDropCursorTemplateProperty );
			}

			set
			{
				this.SetValue( DraggedElementConfiguration.CanDropCursorTemplateProperty, value );
			}
		}

		public DataTemplate NoDropCursorTemplate
		{
			get
			{
				return (DataTemplate)this.GetValue( DraggedElementConfiguration.NoDropCursorTemplateProperty );
			}

			set
			{
				this.SetValue( DraggedElementConfiguration.NoDropCursorTemplateProperty, value );
			}
		}

		public TimeSpan? ElementFadeInDuration
		{
			get
			{
				return (TimeSpan?)this.GetValue( DraggedElementConfiguration.ElementFadeInDurationProperty );
			}
			set
			{
				this.SetValue( DraggedElementConfiguration.ElementFadeInDurationProperty, value );
			}
		}

		public TimeSpan? ElementFadeOutDuration
		{
			get
			{
				return (TimeSpan?)this.GetValue( DraggedElementConfiguration.ElementFadeOutDurationProperty );
			}
			set
			{
				this.SetValue( DraggedElementConfiguration.ElementFadeOutDurationProperty, value );
			}
		}

		public static readonly DependencyProperty ApplyDraggedElementRenderTransformProperty =
			DependencyProperty.Register( "ApplyDraggedElementRenderTransform", typeof( bool ), typeof( DraggedElementConfiguration ), new PropertyMetadata( true ) );

		public bool ApplyDraggedElementRenderTransform
		{
			get
			{
				return (bool)this.GetValue( DraggedElementConfiguration.ApplyDraggedElementRenderTransformProperty );
			}

			set
			{
				this.SetValue( DraggedElementConfiguration.ApplyDraggedElementRenderTransformProperty, value );
			}
		}

		/// <summary>
		/// Only null yields the 250 ms default; any set value is returned as is, including
		/// TimeSpan.Zero. Example: unset gives 00:00:00.250, while a value of 1 s gives 1 s.
		/// </summary>
		internal TimeSpan GetDraggedElementFadeInDuration()
		{
			if( this.ElementFadeInDuration.HasValue )
				return this.ElementFadeInDuration.Value;
			else
				return TimeSpan.FromMilliseconds( 250 );
		}

		/// <summary>
		/// Uses the same fallback as the fade-in getter: null gives 250 ms, and a set value is
		/// returned unchanged.
		/// </summary>
		internal TimeSpan GetDraggedElementFadeOutDuration()
		{
			if( this.ElementFadeOutDuration.HasValue )
				return this.ElementFadeOutDuration.Value;
			else
				return TimeSpan.FromMilliseconds( 250 );
		}
	}

	public sealed class DropEventArgs : EventArgs
	{
		/// <summary>
		/// Rejects a null context with ArgumentNullException, so DragContext is never null; its
		/// private setter leaves this constructor as the only place it is set.
		/// </summary>
		public DropEventArgs( DragDropContext dragContext )
		{
			if( dragContext == null )
				throw new ArgumentNullException( "dragContext" );

			this.DragContext = dragContext;
		}

		public DragDropContext DragContext
		{
			get;
			private set;
		}
	}
}
