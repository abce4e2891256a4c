/*
 * Lays out ListBox containers by handing almost every layout, scrolling and animation decision to
 * the View that is active on the parent ListBox. The active View is held in the ActiveView
 * attached property, written on both the ListBox and the panel. GetActiveViewOnListBox reads it
 * from the ListBox and, when it is unset, seeds it from the ViewCollection's own ActiveView.
 * Members that need an orientation cast the active View to IOrientedViewManager or IOrientedView
 * and fall back to the PanelBase behaviour when the cast fails. Editing Views refreshes the
 * ListBox, and changing the active View on a loaded ListBox clears the container configuration
 * cache and starts a view-changed transition.
 */
namespace Xceed.Silverlight.ListBox
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Collections.Specialized;
  using System.Diagnostics;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media;
  using Xceed.Silverlight.ListBox.PositioningFunction;

  public sealed class MultiViewPanel : PanelBase
  {
    #region Attached properties

    /// <summary>
    /// Setting this on a ListBox forwards the old and new View to that ListBox's MultiViewPanel.
    /// Setting it on any other object, or on a ListBox whose panel is of another type, does nothing
    /// further.
    /// </summary>
    public static readonly DependencyProperty ActiveViewProperty = DependencyProperty.RegisterAttached( "ActiveView", typeof( View ), typeof( MultiViewPanel ), new PropertyMetadata( null, new PropertyChangedCallback( OnActiveViewAttachedPropertyChanged ) ) );

    public static View GetActiveView( DependencyObject obj )
    {
      return ( View )obj.GetValue( ActiveViewProperty );
    }

    public static void SetActiveView( DependencyObject obj, View value )
    {
      obj.SetValue( ActiveViewProperty, value );
    }

    private static void OnActiveViewAttachedPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ListBox listBox = sender as ListBox;
      if( listBox == null )
        return;

      MultiViewPanel panel = listBox.Panel as MultiViewPanel;
      if( panel == null )
        return;

      panel.OnActiveViewOnListBoxChanged( e.OldValue as View, e.NewValue as View );
    }


    /// <summary>
    /// No SetPanelViews accessor is defined; the value is assigned in OnParentListBoxChanged as a
    /// read-only wrapper over the panel's Views.
    /// </summary>
    public static readonly DependencyProperty PanelViewsProperty = DependencyProperty.RegisterAttached( "PanelViews", typeof( ReadOnlyObservableCollection<View> ), typeof( MultiViewPanel ), new PropertyMetadata( null ) );

    public static ReadOnlyObservableCollection<View> GetPanelViews( DependencyObject obj )
    {
      return ( ReadOnlyObservableCollection<View> )obj.GetValue( PanelViewsProperty );
    }

    #endregion

    #region Internal properties

    /// <summary>
    /// The panel has no positioning function of its own and always reads the active View's, so
    /// assigning one throws NotSupportedException.
    /// </summary>
    internal override PositioningFunctionBase PositioningFunction
    {
      get
      {
        View activeView = this.GetActiveViewOnListBox();
        return activeView.PositioningFunction;
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    internal override bool BringLastItemToStartingPoint
    {
      get
      {
        View activeView = this.GetActiveViewOnListBox();

        if( activeView == null )
          return false;

        return activeView.BringLastItemToStartingPoint;
      }
    }

    #endregion

    #region Public properties

    /// <summary>
    /// The collection is created on first access together with its two event handlers, so whichever
    /// caller touches Views first (EndInitCore included) wires the events once.
    /// </summary>
    public ObservableCollection<View> Views
    {
      get
      {
        if( m_views == null )
        {
          m_views = new ViewCollection();
          m_views.CollectionChanged += new NotifyCollectionChangedEventHandler( OnViewsCollectionChanged );
          m_views.ActiveViewChanged += new EventHandler( this.OnViewsActiveViewChanged );
        }

        return m_views;
      }
    }

    /// <summary>
    /// Ignored while the panel has no ListBox.
    /// </summary>
    private void OnViewsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      ListBox listBox = this.ParentListBox;
      if( listBox == null )
        return;

      // A change in the Views is considered a reset.
      // The ItemConfigurations might all need to be recalculated.
      listBox.Refresh();
    }

    /// <summary>
    /// Copies the collection's new ActiveView onto the panel and then the ListBox; only the ListBox
    /// write reaches OnActiveViewAttachedPropertyChanged. While there is no ListBox nothing is
    /// written, and GetActiveViewOnListBox picks the value up later.
    /// </summary>
    private void OnViewsActiveViewChanged( object sender, EventArgs e )
    {
      ListBox listBox = this.ParentListBox;
      if( listBox == null )
        return;

      SetActiveView( this, m_views.ActiveView );
      SetActiveView( listBox, m_views.ActiveView );
    }

    #endregion

    #region ItemOffset Property

    /// <summary>
    /// Like most members below, this delegates to the active View when it implements
    /// IOrientedViewManager and otherwise uses the PanelBase value.
    /// </summary>
    internal override double ItemOffset
    {
      get
      {
        IOrientedViewManager orientedViewManager = this.GetActiveViewOnListBox() as IOrientedViewManager;
        if( orientedViewManager != null )
        {
          return orientedViewManager.ItemsOffset( this );
        }

        return base.ItemOffset;
      }
    }

    #endregion

    #region ItemsInViewport Property

    internal override double ItemsInViewport
    {
      get
      {
        IOrientedViewManager orientedViewManager = this.GetActiveViewOnListBox() as IOrientedViewManager;
        if( orientedViewManager != null )
        {
          return orientedViewManager.ItemsInViewport( this );
        }

        return base.ItemsInViewport;
      }
    }

    #endregion

    internal override bool AllowStickyHeaders
    {
      get
      {
        View activeView = this.GetActiveViewOnListBox();

        if( activeView == null )
          return false;

        return activeView.AllowStickyHeaders;
      }
    }

    internal override bool IsContainerOutOfViewportSupported
    {
      get
      {
        // There is no support for the case when containers are displaced off the viewport
        // (and kept loaded) because a PathView is displaying its items.
        var pathView = this.GetActiveViewOnListBox() as PathView;

        if( pathView != null )
          return false;

        return base.IsContainerOutOfViewportSupported;
      }
    }

    internal override void ForceItemOffset( double offset )
    {
      IOrientedViewManager orientedViewManager = this.GetActiveViewOnListBox() as IOrientedViewManager;
      if( orientedViewManager != null )
      {
        orientedViewManager.ForceItemOffset( this, offset );
      }
      else
      {
        base.ForceItemOffset( offset );
      }
    }


    /// <summary>
    /// Moves the attached properties from the old ListBox to the new one. The old ListBox loses its
    /// ActiveView and PanelViews values, and the new one receives a fresh read-only wrapper over
    /// Views. ActiveView is not set here; GetActiveViewOnListBox fills it on first use.
    /// </summary>
    internal override void OnParentListBoxChanged( PanelBase panel, DependencyPropertyChangedEventArgs e )
    {
      base.OnParentListBoxChanged( panel, e );

      ListBox oldListBox = e.OldValue as ListBox;
      ListBox newListBox = e.NewValue as ListBox;
      MultiViewPanel multiViewPanel = panel as MultiViewPanel;

      if( oldListBox != null )
      {
        oldListBox.ClearValue( MultiViewPanel.ActiveViewProperty );
        oldListBox.ClearValue( MultiViewPanel.PanelViewsProperty );
      }

      multiViewPanel.ClearValue( MultiViewPanel.PanelViewsProperty );

      if( newListBox != null )
      {
        newListBox.SetValue( MultiViewPanel.PanelViewsProperty, new ReadOnlyObservableCollection<View>( multiViewPanel.Views ) );
      }
    }

    /// <summary>
    /// These getters, like PositioningFunction, call GetActiveViewOnListBox, which throws
    /// ListBoxInternalException when there is no ListBox or no View can be found.
    /// </summary>
    internal override IScalingFunction GetScalingFunction()
    {
      View activeView = this.GetActiveViewOnListBox();
      return activeView.GetScalingFunction();
    }

    internal override IOpacityFunction GetOpacityFunction()
    {
      View activeView = this.GetActiveViewOnListBox();
      return activeView.GetOpacityFunction();
    }

    internal override IZIndexFunction GetZIndexFunction()
    {
      View activeView = this.GetActiveViewOnListBox();
      return activeView.GetZIndexFunction();
    }


    #region Initialization

    internal override void EndInitCore()
    {
      // We need to initialize the panel even if the collection of views is empty 
      // because we need its associated containers
      IList views = this.Views;
      if( views.Count == 0 )
      {
        // We don't need to keep a reference to that new StackView (we will rely on ActiveView 
        // later).
        views.Add( new StackView() );
      }

      // Base initialization runs only after Views holds at least one View.
      base.EndInitCore();
    }

    #endregion

    #region Size calculation

    /// <summary>
    /// While layout is inhibited nothing is arranged: the ArrangeOverrideInhibited flag records the
    /// skipped pass and finalSize is returned unchanged.
    /// </summary>
    protected override Size ArrangeOverride( Size finalSize )
    {
      if( this.LayoutManager.IsLayoutInhibited )
      {
        this.ArrangeOverrideInhibited = true;
        return finalSize;
      }

      Point startPosition = new Point();

      IOrientedViewManager orientedViewManager = this.GetActiveViewOnListBox() as IOrientedViewManager;
      // Without an oriented manager, each container is placed at (0,0) with its desired size.
      if( orientedViewManager == null )
      {
        // we arrange all children
        foreach( ListBoxContainer container in this.Children )
        {
          container.Arrange( new Rect( startPosition,
            new Size( container.DesiredSize.Width, container.DesiredSize.Height ) ) );
        }
      }
      else
      {
        orientedViewManager.ArrangeElement( this, finalSize );
      }

      // clip
      RectangleGeometry rg = this.Clip as RectangleGeometry;
      if( rg == null )
        rg = new RectangleGeometry();

      rg.Rect = new Rect( startPosition, finalSize );
      this.Clip = rg;

      return finalSize;
    }

    internal override double GetConfigurationDistanceUsedForExtent( ListBoxContainerConfigurationBase configuration )
    {
      View activeView = this.GetActiveViewOnListBox();
      return activeView.GetConfigurationDistanceUsedForExtent( configuration );
    }

    #endregion 

    #region Scrolling

    /// <summary>
    /// An oriented View receives the new scroll index as its offset. The animation settings then
    /// get the overflow on the axis across the scrolling direction: a horizontal View passes
    /// ExtentHeight minus ViewportHeight, e.g. 600 - 400 = 200.
    /// </summary>
    internal override void OnScrollManagerActualScrollIndexChanged( object sender, EventArgs e )
    {
      IOrientedViewManager orientedViewManager = this.GetActiveViewOnListBox() as IOrientedViewManager;
      if( orientedViewManager == null )
      {
        base.OnScrollManagerActualScrollIndexChanged( sender, e );
        return;
      }

      orientedViewManager.SetOffset( this, this.ScrollManager.ActualScrollIndex );

      if( orientedViewManager.Orientation == Orientation.Horizontal )
        this.ScrollManager.UpdateAnimationSettings( this.ExtentHeight - this.ViewportHeight );
      else
        this.ScrollManager.UpdateAnimationSettings( this.ExtentWidth - this.ViewportWidth );
    }

    #endregion

    internal override double GetAverageContainerSize()
    {
      IOrientedViewManager orientedViewManager = this.GetActiveViewOnListBox() as IOrientedViewManager;
      if( orientedViewManager == null )
      {
        return base.GetAverageContainerSize();
      }

      return orientedViewManager.GetAverageContainerSize( this );
    }

    /// <summary>
    /// Before a ListBox exists or is loaded, only the new View's PositioningFunctionChanged is
    /// hooked, so a function built later still reaches this panel. IsActiveView is not set, and no
    /// cache clear or transition happens in that case.
    /// </summary>
    internal void OnActiveViewOnListBoxChanged( View oldView, View newView )
    {
      ListBox parentListBox = this.ParentListBox;
      if( ( parentListBox == null ) || ( !parentListBox.IsLoaded ) )
      {
        if( newView != null )
        {
          // This will provide support to the View to update its 
          // corresponding PositioningFunction when it will be built.
          newView.PositioningFunctionChanged += new EventHandler( OnActiveViewPositioningFunctionChanged );
        }

        return;
      }

      Debug.Assert( parentListBox.IsLoaded, "MultiViewPanel.OnActiveViewOnListBoxChanged: the ListBox should be loaded." );

      if( newView != null )
      {
        newView.IsActiveView = true;
      }

      if( oldView != null )
      {
        // Removing with a new delegate instance works because delegates compare equal by target
        // and method.
        oldView.PositioningFunctionChanged -= new EventHandler( this.OnActiveViewPositioningFunctionChanged );
      }

      if( newView != null )
      {
        newView.PositioningFunctionChanged += new EventHandler( this.OnActiveViewPositioningFunctionChanged );
      }

      // Cached configurations are dropped so the next layout computes them for the new View. A
      // transition starts only when there was a previous View to change from.
      parentListBox.ClearContainerConfigurationCache();
      if( oldView != null )
      {
        this.StartViewChangedTransition();
      }
    }

    /// <summary>
    /// The flag makes a call that arrives while a transition is being launched return at once. When
    /// LaunchTransition returns false, the viewport content is updated directly, so the new View
    /// still takes effect without animation.
    /// </summary>
    internal void StartViewChangedTransition()
    {
      if( m_isProcessingViewChangedTransition )
        return;

      m_isProcessingViewChangedTransition = true;

      var viewportSize = this.ViewportSizeInPixels;
      // Try to launch a ListBoxTransition (will be considered a configuration update)
      if( ( this.LayoutManager.LaunchTransition( new ViewChangingTransitionAnimation( this.ParentListBox.AnimationSettings ), viewportSize, null ) ) == false )
      {
        this.LayoutManager.UpdateViewportContent( viewportSize );
      }

      m_isProcessingViewChangedTransition = false;
    }

    /// <summary>
    /// For a PathView, each container's target offset moves up and left by half its scaled size, so
    /// the computed point lands at the container's centre. For example, offset (200,100) with size
    /// 100x40 at scale 0.5 becomes (175,90). The View is read from the panel's own ActiveView
    /// value, not the ListBox's.
    /// </summary>
    internal override void AdjustContainerTargetPosition( ListBoxContainer container )
    {
      var pathView = MultiViewPanel.GetActiveView( this ) as PathView;
      if( pathView != null )
      {
        var currentOffset = container.AbsoluteOffset;
        var size = container.Configuration.CachedSize;
        var scale = container.AbsoluteScaleFactor;

        container.AbsoluteOffset = new Point( currentOffset.X - 0.5d * size.Width * scale, currentOffset.Y - 0.5d * size.Height * scale );
      }

      base.AdjustContainerTargetPosition( container );
    }


    #region ScrollOffset property

    internal override void SetHorizontalOffsetCore( double offset )
    {
      IOrientedViewManager orientedViewManager = this.GetActiveViewOnListBox() as IOrientedViewManager;
      if( orientedViewManager == null )
      {
        base.SetHorizontalOffsetCore( offset );
      }
      else
      {
        orientedViewManager.SetHorizontalOffset( this, offset );
      }
    }

    internal override void SetVerticalOffsetCore( double offset )
    {
      IOrientedViewManager orientedViewManager = this.GetActiveViewOnListBox() as IOrientedViewManager;
      if( orientedViewManager == null )
      {
        base.SetVerticalOffsetCore( offset );
      }
      else
      {
        orientedViewManager.SetVerticalOffset( this, offset );
      }
    }

    #endregion

    internal override void ProcessMouseWheel( MouseWheelEventArgs e )
    {
      IOrientedViewManager orientedViewManager = this.GetActiveViewOnListBox() as IOrientedViewManager;
      if( orientedViewManager == null )
      {
        base.ProcessMouseWheel( e );
      }
      else
      {
        orientedViewManager.ProcessMouseWheel( this, e );
      }
    }

    internal override ContainerLayoutMode GetPositioningContainerLayoutMode()
    {
      View activeView = this.GetActiveViewOnListBox();
      return activeView.PositioningContainerLayoutMode;
    }

    /// <summary>
    /// The check is for IOrientedView rather than IOrientedViewManager, so a View only needs an
    /// orientation to set the scrolling direction.
    /// </summary>
    internal override Orientation GetScrollingOrientation()
    {
      IOrientedView orientedView = this.GetActiveViewOnListBox() as IOrientedView;
      if( orientedView != null )
      {
        return orientedView.Orientation;
      }

      return base.GetScrollingOrientation();
    }

    /// <summary>
    /// Both item transition animations start from the base animation and, for oriented Views, take
    /// the manager's ScrollOrientation.
    /// </summary>
    internal override AddingItemTransitionAnimation CreateAddingItemTransitionAnimation()
    {
      AddingItemTransitionAnimation transitionAnimation = base.CreateAddingItemTransitionAnimation();
      IOrientedViewManager orientedViewManager = this.GetActiveViewOnListBox() as IOrientedViewManager;
      if( orientedViewManager != null )
      {
        transitionAnimation.Orientation = orientedViewManager.ScrollOrientation;
        return transitionAnimation;
      }

      return transitionAnimation;

    }

    internal override RemovingItemTransitionAnimation CreateRemovingItemTransitionAnimation()
    {
      RemovingItemTransitionAnimation transitionAnimation = base.CreateRemovingItemTransitionAnimation();
      IOrientedViewManager orientedViewManager = this.GetActiveViewOnListBox() as IOrientedViewManager;
      if( orientedViewManager != null )
      {
        transitionAnimation.Orientation = orientedViewManager.ScrollOrientation;
      }

      return transitionAnimation;
    }

    /// <summary>
    /// Oriented Views get a direction-specific scrolling animation. Any other View falls back to
    /// the generic loading animation, and the down variant works the same way.
    /// </summary>
    internal override TransitionAnimation CreateScrollingUpTransitionAnimation()
    {
      TransitionAnimation transitionAnimation = null;
      IOrientedViewManager orientedViewManager = this.GetActiveViewOnListBox() as IOrientedViewManager;
      if( orientedViewManager != null )
      {
        transitionAnimation = new ScrollingUpTransitionAnimation( this.ParentListBox.AnimationSettings ) { Orientation = orientedViewManager.ScrollOrientation };
      }
      else
      {
        transitionAnimation = new LoadingTransitionAnimation( this.ParentListBox.AnimationSettings );
      }
      return transitionAnimation;
    }

    internal override TransitionAnimation CreateScrollingDownTransitionAnimation()
    {
      TransitionAnimation transitionAnimation = null;
      IOrientedViewManager orientedViewManager = this.GetActiveViewOnListBox() as IOrientedViewManager;
      if( orientedViewManager != null )
      {
        transitionAnimation = new ScrollingDownTransitionAnimation( this.ParentListBox.AnimationSettings ) { Orientation = orientedViewManager.ScrollOrientation };
      }
      else
      {
        transitionAnimation = new LoadingTransitionAnimation( this.ParentListBox.AnimationSettings );
      }
      return transitionAnimation;
    }


    /// <summary>
    /// The ListBox's ActiveView is tried first. Otherwise the ViewCollection's ActiveView is used
    /// and written to both ListBox and panel, so later calls find it directly. The ListBox write
    /// raises OnActiveViewOnListBoxChanged with a null old View, so no transition starts. The
    /// method throws rather than returning null, so callers use the result unchecked.
    /// </summary>
    internal View GetActiveViewOnListBox()
    {
      ListBox parentListBox = this.ParentListBox;
      if( parentListBox == null )
      {
        throw new ListBoxInternalException( "No ListBox associated with a MultiViewPanel." );
      }

      View activeView = MultiViewPanel.GetActiveView( parentListBox );
      if( activeView == null )
      {
        var defaultView = ( ( ViewCollection )this.Views ).ActiveView;
        MultiViewPanel.SetActiveView( parentListBox, defaultView );
        MultiViewPanel.SetActiveView( this, defaultView );

        activeView = defaultView;
      }

      if( activeView == null )
      {
        throw new ListBoxInternalException( "No active View was found on the ListBox." );
      }

      return activeView;
    }

    /// <summary>
    /// A positioning-function change on the active View launches a view-changed transition, but
    /// only once the panel is initialized.
    /// </summary>
    private void OnActiveViewPositioningFunctionChanged( object sender, EventArgs e )
    {
      if( this.IsInitialized )
      {
        this.LayoutManager.LaunchViewChangedTransition();
      }
    }

    #region Private fields

    /// <summary>
    /// Created lazily by Views; typed as ViewCollection for its ActiveView and ActiveViewChanged
    /// members.
    /// </summary>
    private ViewCollection m_views;
    /// <summary>
    /// True only while StartViewChangedTransition is launching, so that nested calls are ignored.
    /// </summary>
    private bool m_isProcessingViewChangedTransition;

    #endregion
  }
}
