/*
 * View that lays items out along a path described by a PathConfiguration dependency property. The
 * positioning, scaling and z-index functions are copied from that configuration into the view. The
 * view also subscribes to the configuration's change events, so a later replacement of any one
 * function is copied too. While the view is initializing, changes to the property are ignored.
 * EndInitCore does the subscription and the copy once initialization ends, and afterwards
 * OnPathConfigurationChanged moves the subscriptions from the old configuration to the new one.
 */
using System;
using System.Windows;
using Xceed.Silverlight.Utils;

namespace Xceed.Silverlight.ListBox
{
	public sealed class PathView : View
	{
		public PathView()
		{

		}

		public PathConfiguration PathConfiguration
		{
			get
			{
				return (PathConfiguration)GetValue( PathConfigurationProperty );
			}
			set
			{
				SetValue( PathConfigurationProperty, value );
			}
		}

		public static readonly DependencyProperty PathConfigurationProperty =
			DependencyProperty.Register( "PathConfiguration", typeof( PathConfiguration ), typeof( PathView ), new PropertyMetadata( null, OnPathConfigurationChanged ) );

		private static void OnPathConfigurationChanged( object sender, System.Windows.DependencyPropertyChangedEventArgs e )
		{
			PathView pathView = sender as PathView;

			// During initialization EndInitCore performs the subscription, so handling the change
			// here too would subscribe twice.
			if( pathView.IsInitializing )
				return;
			
			PathConfiguration newPathConfiguration = e.NewValue as PathConfiguration;

			// After initialization the configuration cannot be cleared; a null value throws.
			if( newPathConfiguration == null )
				throw new ArgumentNullException( "PathConfiguration cannot be null." );

			PathConfiguration oldPathConfiguration = e.OldValue as PathConfiguration;
			// Handlers are removed from the old configuration so it no longer pushes its functions
			// into this view.
			if( oldPathConfiguration != null )
			{
				oldPathConfiguration.PositioningFunctionChanged -= new EventHandler( pathView.PathConfigurationPositionFunctionChanged );
				oldPathConfiguration.ScalingFunctionChanged -= new EventHandler( pathView.PathConfigurationScalingFunctionChanged );
				oldPathConfiguration.ZIndexFunctionChanged -= new EventHandler( pathView.PathConfigurationZIndexFunctionChanged );
			}

			newPathConfiguration.PositioningFunctionChanged += new EventHandler( pathView.PathConfigurationPositionFunctionChanged );
			newPathConfiguration.ScalingFunctionChanged += new EventHandler( pathView.PathConfigurationScalingFunctionChanged );
			newPathConfiguration.ZIndexFunctionChanged += new EventHandler( pathView.PathConfigurationZIndexFunctionChanged );

			pathView.UpdateFunctionsFromPathConfiguration();
		}

		private void PathConfigurationPositionFunctionChanged( object sender, EventArgs e )
		{
			PathConfiguration pathConfiguration = ( PathConfiguration )sender;

			// Setting PositioningFunction goes through View's setter, which raises
			// PositioningFunctionChanged when the reference differs and the view is not
			// initializing.
			this.PositioningFunction = pathConfiguration.PositioningFunction;
		}

		private void PathConfigurationScalingFunctionChanged( object sender, EventArgs e )
		{
			PathConfiguration pathConfiguration = ( PathConfiguration )sender;

			// ScalingFunction and ZIndexFunction are plain auto-properties, so replacing them
			// raises no event.
			this.ScalingFunction = pathConfiguration.ScalingFunction;
		}

		private void PathConfigurationZIndexFunctionChanged( object sender, EventArgs e )
		{
			PathConfiguration pathConfiguration = ( PathConfiguration )sender;

			this.ZIndexFunction = pathConfiguration.ZIndexFunction;
		}

		private void UpdateFunctionsFromPathConfiguration()
		{
			this.PositioningFunction = this.PathConfiguration.PositioningFunction;
			this.ScalingFunction = this.PathConfiguration.ScalingFunction;
			this.ZIndexFunction = this.PathConfiguration.ZIndexFunction;
		}

		internal override bool BringLastItemToStartingPoint
		{
			get
			{
				// True whenever the start offset is positive: 0.25 gives true, while 0.0 or a
				// negative offset gives false.
				return PathConfiguration.StartOffset > 0.0;
			}
		}

		internal IScalingFunction ScalingFunction
		{
			get;
			set;
		}

		private Xceed.Silverlight.ListBox.PositioningFunction.IZIndexFunction ZIndexFunction
		{
			get;
			set;
		}

		internal Xceed.Silverlight.ListBox.PositioningFunction.IOpacityFunction OpacityFunction
		{
			get;
			set;
		}

		internal override bool AllowStickyHeaders
		{
			get
			{
				// Path views never allow sticky headers, overriding the base value of true.
				return false;
			}
		}

		internal override IScalingFunction GetScalingFunction()
		{
			return ( ScalingFunction );
		}

		internal override Xceed.Silverlight.ListBox.PositioningFunction.IOpacityFunction GetOpacityFunction()
		{
			return ( OpacityFunction );
		}

		internal override Xceed.Silverlight.ListBox.PositioningFunction.IZIndexFunction GetZIndexFunction()
		{
			return ( ZIndexFunction );
		}

		internal override double GetConfigurationDistanceUsedForExtent( ListBoxContainerConfigurationBase configuration )
		{
			// Uses the prepared height as the extent, the same as the base View.
			return configuration.PrepareSize.Height;
		}

		internal override void EndInitCore()
		{
			// A path view cannot finish initializing without a configuration.
			if( this.PathConfiguration == null )
			{
				throw new ListBoxException( "PathConfiguration cannot be null on the PathView." );
			}

			// The base runs first, so any IsActiveViewChanged it raises happens before the
			// functions below are copied.
			base.EndInitCore();

			this.PathConfiguration.PositioningFunctionChanged += new EventHandler( PathConfigurationPositionFunctionChanged );
			this.PathConfiguration.ScalingFunctionChanged += new EventHandler( PathConfigurationScalingFunctionChanged );
			this.PathConfiguration.ZIndexFunctionChanged += new EventHandler( PathConfigurationZIndexFunctionChanged );

			this.UpdateFunctionsFromPathConfiguration();
		}

		private PathGeometryHelper m_pathGeometryHelper = new PathGeometryHelper();
	}
}
