/*
 * Places ListBox containers along a path described by a PathConfiguration. The configuration's
 * positioning, scaling and z-index functions are copied onto the panel, and each one is copied
 * again when the configuration raises its matching change event. The property callback ignores
 * changes made while the panel is initializing. EndInitCore then requires a configuration,
 * subscribes to it and copies the functions. Containers float and are centred on their path point,
 * sticky headers and off-viewport containers are not supported, and both scroll directions use the
 * loading animation.
 */
namespace Xceed.Silverlight.ListBox
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using Xceed.Silverlight.ListBox.PositioningFunction;

  public sealed class PathPanel : PanelBase
  {
    #region PathConfiguration Property

    public PathConfiguration PathConfiguration
    {
      get
      {
        return ( PathConfiguration )this.GetValue( PathPanel.PathConfigurationProperty );
      }
      set
      {
        this.SetValue( PathPanel.PathConfigurationProperty, value );
      }
    }

    public static readonly DependencyProperty PathConfigurationProperty = DependencyProperty.Register( "PathConfiguration", typeof( PathConfiguration ), typeof( PathPanel ), new PropertyMetadata( null, new PropertyChangedCallback( OnPathConfigurationChanged ) ) );

    /// <summary>
    /// After initialization, a null configuration throws. Otherwise the handlers move from the old
    /// configuration to the new one before all three functions are copied, so only the current
    /// configuration can update the panel.
    /// </summary>
    private static void OnPathConfigurationChanged( object sender, DependencyPropertyChangedEventArgs e )
    {
      PathPanel panel = sender as PathPanel;
      if( panel.IsInitializing )
        return;

      PathConfiguration newConfig = e.NewValue as PathConfiguration;
      if( newConfig == null )
        throw new ArgumentNullException( "PathConfiguration cannot be null." );

      // Listen on new PathConfiguration change
      PathConfiguration oldConfig = e.OldValue as PathConfiguration;
      if ( oldConfig != null )
      {
        oldConfig.PositioningFunctionChanged -= panel.PathConfigurationPositionFunctionChanged;
        oldConfig.ScalingFunctionChanged -= panel.PathConfigurationScalingFunctionChanged;
        oldConfig.ZIndexFunctionChanged -= panel.PathConfigurationZIndexFunctionChanged;
      }

      newConfig.PositioningFunctionChanged += panel.PathConfigurationPositionFunctionChanged;
      newConfig.ScalingFunctionChanged += panel.PathConfigurationScalingFunctionChanged;
      newConfig.ZIndexFunctionChanged += panel.PathConfigurationZIndexFunctionChanged;

      panel.UpdateFunctionsFromPathConfiguration();
    }

    /// <summary>
    /// Each handler copies only the one function that changed, taken from the sender.
    /// </summary>
    private void PathConfigurationPositionFunctionChanged( object sender, EventArgs e )
    {
      PathConfiguration config = ( PathConfiguration )sender;
      this.PositioningFunction = config.PositioningFunction;
    }

    private void PathConfigurationScalingFunctionChanged( object sender, EventArgs e )
    {
      PathConfiguration config = ( PathConfiguration )sender;
      this.ScalingFunction = config.ScalingFunction;
    }

    private void PathConfigurationZIndexFunctionChanged( object sender, EventArgs e )
    {
      PathConfiguration config = ( PathConfiguration )sender;
      this.ZIndexFunction = config.ZIndexFunction;
    }

    private void UpdateFunctionsFromPathConfiguration()
    {
      this.PositioningFunction = this.PathConfiguration.PositioningFunction;
      this.ScalingFunction = this.PathConfiguration.ScalingFunction;
      this.ZIndexFunction = this.PathConfiguration.ZIndexFunction;
    }

    private IScalingFunction ScalingFunction
    {
      get;
      set;
    }

    private IZIndexFunction ZIndexFunction
    {
      get;
      set;
    }

    #endregion

    /// <summary>
    /// Any positive StartOffset, such as 0.2, yields true; 0 or a negative value yields false.
    /// </summary>
    internal override bool BringLastItemToStartingPoint
    {
      get
      {
        return this.PathConfiguration.StartOffset > 0;
      }
    }

    internal override bool AllowStickyHeaders
    {
      get { return false; }
    }

    internal override bool IsContainerOutOfViewportSupported
    {
      get
      {
        // No support for off-screen containers when a PathPanel is used.
        return false;
      }
    }

    internal override ContainerLayoutMode GetPositioningContainerLayoutMode()
    {
      return ContainerLayoutMode.Floating;
    }

    internal override IScalingFunction GetScalingFunction()
    {
      return this.ScalingFunction;
    }

    internal override IZIndexFunction GetZIndexFunction()
    {
      return this.ZIndexFunction;
    }

    internal override TransitionAnimation CreateScrollingUpTransitionAnimation()
    {
      return new LoadingTransitionAnimation( this.ParentListBox.AnimationSettings );
    }

    internal override TransitionAnimation CreateScrollingDownTransitionAnimation()
    {
      return new LoadingTransitionAnimation( this.ParentListBox.AnimationSettings );
    }

    /// <summary>
    /// Shifts every container by half its scaled size so its centre sits on the computed point. For
    /// example, size 80x60 at scale 1 moves offset (100,100) to (60,70).
    /// </summary>
    internal override void AdjustContainerTargetPosition( ListBoxContainer container )
    {
      var currentOffset = container.AbsoluteOffset;
      var size = container.Configuration.CachedSize;
      var scale = container.AbsoluteScaleFactor;

      container.AbsoluteOffset = new Point( currentOffset.X - 0.5d * size.Width * scale, currentOffset.Y - 0.5d * size.Height * scale );

      base.AdjustContainerTargetPosition( container );
    }

    /// <summary>
    /// Subscription happens here, after base.EndInitCore, because the property callback returns
    /// early during initialization and never subscribed.
    /// </summary>
    internal override void EndInitCore()
    {
      if( this.PathConfiguration == null )
        throw new ListBoxException( "PathConfiguration cannot be null on the PathView." );

      base.EndInitCore();

      // Listen on new PathConfiguration change
      this.PathConfiguration.PositioningFunctionChanged += this.PathConfigurationPositionFunctionChanged;
      this.PathConfiguration.ScalingFunctionChanged += this.PathConfigurationScalingFunctionChanged;
      this.PathConfiguration.ZIndexFunctionChanged += this.PathConfigurationZIndexFunctionChanged;

      this.UpdateFunctionsFromPathConfiguration();
    }
  }
}
