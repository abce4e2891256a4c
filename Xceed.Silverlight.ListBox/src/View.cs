/*
 * Base for list box views, holding shared view state: whether the view is active, the positioning
 * function and the container layout mode. It also provides virtual hooks that derived views
 * override for scaling, opacity and z-index functions, sticky headers and extent.
 * ISupportInitialize nesting is tracked with a counter, and while it is above zero, changes to
 * IsActiveView and PositioningFunction raise no events. When the outermost EndInit brings the
 * counter to zero, EndInitCore runs and raises IsActiveViewChanged once if the view is active.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using Xceed.Silverlight.ListBox.PositioningFunction;

namespace Xceed.Silverlight.ListBox
{
	/// <summary>
	/// Abstract base class for all the available views.
	/// </summary>
	public abstract class View : ContainerConfigurationsBase, ISupportInitialize
	{
		#region IsActiveView Public Property

		/// <summary>
		/// Gets or sets whether the view is the active view.
		/// </summary>
		public bool IsActiveView
		{
			get
			{
				return (bool)this.GetValue( View.IsActiveViewProperty );
			}

			set
			{
				this.SetValue( View.IsActiveViewProperty, value );
			}
		}

		public static readonly DependencyProperty IsActiveViewProperty =
			DependencyProperty.Register( "IsActiveView", typeof( bool ), typeof( View ), new PropertyMetadata( false, OnIsActiveViewChanged ) );

		private static void OnIsActiveViewChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			View view = sender as View;
			if( view == null )
				return;

			// Changes during initialization are not announced; EndInitCore announces the final
			// value instead.
			if( view.IsInitializing )
				return;

			view.RaiseIsActiveViewChanged();
		}

		private void RaiseIsActiveViewChanged()
		{
			if( IsActiveViewChanged != null )
			{
				IsActiveViewChanged( this, EventArgs.Empty );
			}
		}

		#endregion

		#region IsActiveViewChanged Public Event

		internal event EventHandler IsActiveViewChanged;

		#endregion

		#region GetScalingFunction Virtual Method

		/// <summary>
		/// Derived views override these getters; the base returns null.
		/// </summary>
		internal virtual IScalingFunction GetScalingFunction()
		{
			return null;
		}

		#endregion

		#region GetOpacityFunction Virtual Method

		internal virtual IOpacityFunction GetOpacityFunction()
		{
			return null;
		}

		#endregion

		#region GetZIndexFunction Virtual Method

		internal virtual IZIndexFunction GetZIndexFunction()
		{
			return null;
		}

		#endregion

		#region PositioningFunction Internal Property

		internal PositioningFunctionBase PositioningFunction
		{
			get
			{
				return m_positioningFunction;
			}
			set
			{
				// Comparison is by reference, so reassigning the same instance raises nothing.
				if( m_positioningFunction != value )
				{
					m_positioningFunction = value;

					// Changes made during initialization are not announced, and EndInitCore does
					// not raise this event later.
					if( !this.IsInitializing )
					{
						this.RaisePositioningFunctionChanged();
					}
				}
			}
		}

		internal event EventHandler PositioningFunctionChanged;

		internal void RaisePositioningFunctionChanged()
		{
			if( this.PositioningFunctionChanged != null )
			{
				this.PositioningFunctionChanged( this, EventArgs.Empty );
			}
		}

		#endregion

		#region BringLastItemToStartingPoint Internal Virtual Property

		internal virtual bool BringLastItemToStartingPoint
		{
			get
			{
				return false;
			}
		}

		#endregion

		internal ContainerLayoutMode PositioningContainerLayoutMode
		{
			get
			{
				return m_positioningContainerLayoutMode;
			}
			set
			{
				// Assigning the current value returns early; any new value other than Default is
				// accepted, and the field starts as Floating.
				if( value != m_positioningContainerLayoutMode )
				{
					if( value == ContainerLayoutMode.Default )
					{
						throw new InvalidOperationException( "An attempt was made to set the View's PositioningContainerLayoutMode to ContainerLayoutMode.Default." );
					}

					m_positioningContainerLayoutMode = value;
				}
			}
		}

		#region AllowStickyHeaders Internal Virtual Method

		internal virtual bool AllowStickyHeaders
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region GetConfigurationDistanceUsedForExtent Virtual Method

		internal virtual double GetConfigurationDistanceUsedForExtent( ListBoxContainerConfigurationBase configuration )
		{
			// The extent along the layout uses the prepared height of the configuration.
			return configuration.PrepareSize.Height;
		}

		#endregion

		#region ISupportInitialize Members

		void System.ComponentModel.ISupportInitialize.BeginInit()
		{
			// BeginInitCore runs on every BeginInit, including nested ones, but EndInitCore runs
			// only on the outermost EndInit. BeginInit, BeginInit, EndInit leaves the count at 1,
			// and the second EndInit brings it to 0 and runs EndInitCore.
			m_initializingCount++;
			this.BeginInitCore();
		}

		void System.ComponentModel.ISupportInitialize.EndInit()
		{
			m_initializingCount--;

			if( m_initializingCount == 0 )
			{
				this.EndInitCore();
			}
		}

		#endregion

		#region IsInitializing Protected Property

		internal bool IsInitializing
		{
			get
			{
				return m_initializingCount > 0;
			}
		}

		#endregion

		#region BeginInitCore Internal Virtual Method

		internal virtual void BeginInitCore()
		{

		}

		#endregion

		#region EndInitCore Internal Virtual Method

		internal virtual void EndInitCore()
		{
			if( this.IsActiveView )
			{
				this.RaiseIsActiveViewChanged();
			}
		}

		#endregion

		#region Private Fields

		private PositioningFunctionBase m_positioningFunction;
		private int m_initializingCount;
		private ContainerLayoutMode m_positioningContainerLayoutMode = ContainerLayoutMode.Floating;

		#endregion
	}
}
