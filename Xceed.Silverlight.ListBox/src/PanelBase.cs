/*
 * Hosts and virtualizes the containers of a ListBox and acts as the ScrollViewer's scroll info,
 * with offsets counted in items along the scrolling axis rather than in pixels, while a data
 * source enumerator tracks the item at the top of the view. On each measure the layout manager
 * walks that enumerator forward and backward from the current item, asks the positioning function
 * where each container goes and records the results as container descriptions. It then reuses,
 * adopts or creates a container per description and sends the rest to per-type recycle queues, or
 * to a waiting list while they cannot be recycled yet. Keyboard, wheel and scroll bar input become
 * animated ScrollManager moves whose index changes come back through SetVerticalOffsetCore and
 * rebuild the view. The selection and focus manager completes focus and selection on the
 * dispatcher once scrolling or loading has settled, and data changes from the enumerator start
 * add, remove, loading, replace or reset handling.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Xceed.Silverlight.Controls;
using Xceed.Silverlight.Data;
using Xceed.Silverlight.Utils;
using System.Windows.Controls.Primitives;
using Xceed.Silverlight.ListBox.PositioningFunction;
using Xceed.Silverlight.ListBox.Utils;
using System.Collections;
using Xceed.Silverlight.Compatibility;

namespace Xceed.Silverlight.ListBox {
  /// <summary>
  /// Provides a standard panel for containing ListBoxContainers.
  /// </summary>
  public abstract partial class PanelBase : Panel, IScrollInfo, ISupportInitialize, IWeakEventListener {

    /// <summary>
    /// Template part names searched in the scroll owner's visual tree to find whether a scroll bar
    /// thumb is being dragged; deferral checks are only ever made for the vertical pair.
    /// </summary>
    private static readonly string HorizontalScrollBarPartName = "HorizontalScrollBar";
    private static readonly string HorizontalThumbPartName = "HorizontalThumb";
    private static readonly string VerticalScrollBarPartName = "VerticalScrollBar";
    private static readonly string VerticalThumbPartName = "VerticalThumb";

    /// <summary>
    /// Offsets are measured in items, so a line step is one item and a wheel notch moves as many
    /// items as the system's wheel scroll lines setting, for example 3 lines give 3 items.
    /// </summary>
    private static double LineSize = 1;
    private static double WheelSize = SystemParameters.WheelScrollLines * LineSize;
    private static Point EmptyPoint = new Point( 0, 0 );
    /// <summary>
    /// Coordinate at which recycled containers are parked;
    /// ForceScrollToBringContainerIntoViewAndProcessNavigation compares a container's translation
    /// with OutOfViewOffset to tell a parked container from a laid-out one.
    /// </summary>
    private static double OutOfViewOffset = -9999;
    private static Point OutOfViewPoint = new Point( -9999, -9999 );
    /// <summary>
    /// Recycled containers are made fully transparent in addition to being moved out of view.
    /// </summary>
    private static double DefaultContainerOpacity = 0;

    /// <summary>
    /// Offsets requested while the vertical thumb is dragged in continuous scrolling mode are held
    /// here and applied without animation when the scroll owner loses mouse capture.
    /// </summary>
    private double? m_deferredHorizontalOffset = null;
    private double? m_deferredVerticalOffset = null;

    private Size m_extent;
    private Size m_viewport;
    private Point m_offset;
    private ScrollViewer m_scrollOwner;
    private int m_iSupportInitializeCount;
    /// <summary>
    /// Sum of the viewport proportions of the items laid out in the last pass, without the headers
    /// inserted at group breaks; PageUp and PageDown use it as the page size and the positioning
    /// function uses it to correct the viewport.
    /// </summary>
    private double m_itemsInViewport;
    /// <summary>
    /// Set by keyboard navigation and line or page operations so each offset change of the
    /// resulting scroll refreshes the scroll bars; cleared when the ScrollManager reports the
    /// scroll completed.
    /// </summary>
    private bool m_forceInvalidateIScrollInfo;
    /// <summary>
    /// True while OnNavigationScrollManagerScrollCompleted is subscribed, so
    /// StartScrollingAnimation subscribes it at most once per scroll.
    /// </summary>
    private bool m_scrollManagerCompletedRegistered;
    private PositioningFunctionBase m_positioningFunction;
    /// <summary>
    /// Requests a viewport rebuild on the next measure even when extent and sizes are unchanged;
    /// set by Refresh and when a measured child changes its configuration's cached size.
    /// </summary>
    private bool m_forceRefresh;
    /// <summary>
    /// Containers that were due for recycling but not yet eligible, such as focused ones or ones
    /// kept while a transition runs; ProcessRecyclingWaitingList retries them.
    /// </summary>
    private HashSet<ListBoxContainer> m_recyclingWaitingList = new HashSet<ListBoxContainer>();
    private Size m_viewportSizeInPixels = Size.Empty;
    private Size m_actualContainerSize = new Size( 0, 0 );
    /// <summary>
    /// Containers measured once per kind to estimate the configuration's cached size;
    /// ComputeEstimatedSizeForConfig skips measuring while one is stored and Refresh clears both.
    /// </summary>
    private ListBoxContainer m_referenceContainerForItem = null;
    private ListBoxContainer m_referenceContainerForGroup = null;
    /// <summary>
    /// Queues of recycled containers keyed by ConfigurationType, so a container is handed back only
    /// to a configuration of the same type.
    /// </summary>
    private Dictionary<object, Queue<ListBoxContainer>> m_recycleBins = new Dictionary<object, Queue<ListBoxContainer>>();
    /// <summary>
    /// Focused or current path recorded when a navigation scroll starts, compared on completion to
    /// see whether focus moved meanwhile.
    /// </summary>
    private DataPath m_scrollStartSelectedDataPath;

    /// <summary>
    /// The managers receive this panel and read its fields directly, so they share its offsets,
    /// children, recycle queues and waiting list.
    /// </summary>
    internal PanelBase()
      : base() {
      this.ScrollManager = new ScrollManager( this );
      this.ScrollManager.ActualScrollIndexChanged += OnScrollManagerActualScrollIndexChanged;
      this.ScrollManager.ScrollCompleted += OnScrollManagerScrollCompleted;

      this.EnumeratorHelper = new EnumeratorHelper();
      this.EnumeratorHelper.MoveCompleted += OnEnumeratorMoveCompleted;

      this.LayoutManager = new PanelLayoutManager( this );
      this.SelectionAndFocusManager = new PanelSelectionAndFocusManager( this );
    }

    /// <summary>
    /// Read from an attached property set by the owning ListBox; null until the panel is attached,
    /// and most layout paths assume it is set.
    /// </summary>
    internal ListBox ParentListBox {
      get {
        return this.GetValue( ListBox.ParentListBoxProperty ) as ListBox;
      }
    }

    internal virtual void OnParentListBoxChanged( PanelBase panel, DependencyPropertyChangedEventArgs e ) {
    }

    #region Properties

    internal PanelLayoutManager LayoutManager {
      get;
      private set;
    }

    internal PanelSelectionAndFocusManager SelectionAndFocusManager {
      get;
      private set;
    }

    internal abstract ContainerLayoutMode GetPositioningContainerLayoutMode();

    /// <summary>
    /// Changing the function after initialization replays the layout through a view-changing
    /// transition; before that, the first measure's loading transition picks up the new function.
    /// </summary>
    internal virtual PositioningFunctionBase PositioningFunction {
      get {
        return m_positioningFunction;
      }
      set {
        if( m_positioningFunction != value ) {
          m_positioningFunction = value;
          // Only update the layout if the control has been initialized.
          // 
          if( this.IsInitialized ) {
            this.LayoutManager.LaunchViewChangedTransition();
          }
        }
      }
    }

    private int InjectedGroupHeaderCount {
      get;
      set;
    }

    /// <summary>
    /// Set when MeasureOverride returns early because layout is inhibited; the deferral scope
    /// checks it when it closes to invalidate measure again.
    /// </summary>
    internal bool MeasureOverrideInhibited {
      get;
      set;
    }

    internal bool ArrangeOverrideInhibited {
      get;
      set;
    }

    internal ScrollManager ScrollManager {
      get;
      private set;
    }

    /// <summary>
    /// Subclasses can return false so IsContainerOutOfViewport treats every container as in view.
    /// </summary>
    internal virtual bool IsContainerOutOfViewportSupported {
      get {
        return true;
      }
    }

    internal Key LastNavigationKey {
      get;
      set;
    }

    internal EnumeratorHelper EnumeratorHelper {
      get;
      private set;
    }

    /// <summary>
    /// Subclasses return false to disable the floating group header even when the header
    /// configuration is sticky.
    /// </summary>
    internal virtual bool AllowStickyHeaders {
      get {
        return true;
      }
    }

    #endregion

    #region TemplateWizardOverridableProperties

    /// <summary>
    /// Hooks for subclasses; a null function makes LayoutContainer use opacity 1, scale 1 and no
    /// explicit z-index.
    /// </summary>
    internal virtual IOpacityFunction GetOpacityFunction() {
      return null;
    }

    internal virtual IScalingFunction GetScalingFunction() {
      return null;
    }

    internal virtual IZIndexFunction GetZIndexFunction() {
      return null;
    }

    /// <summary>
    /// Distance one container of this configuration covers along the scrolling axis; its height by
    /// default.
    /// </summary>
    internal virtual double GetConfigurationDistanceUsedForExtent( ListBoxContainerConfigurationBase configuration ) {
      return configuration.PrepareSize.Height;
    }

    /// <summary>
    /// Applies an item offset without animation; by default it is the vertical offset.
    /// </summary>
    internal virtual void ForceItemOffset( double offset ) {
      ForceVerticalOffset( offset );
    }

    internal virtual bool BringLastItemToStartingPoint {
      get {
        return false;
      }
    }

    internal virtual double ItemOffset {
      get {
        return this.VerticalOffset;
      }
    }

    /// <summary>
    /// Counts every container description of the last layout, including group headers and partly
    /// visible or out-of-view entries.
    /// </summary>
    internal virtual double ItemsInViewport {
      get {
        return this.LayoutManager.ContainerDescriptions.Count;
      }
    }

    internal virtual Orientation GetScrollingOrientation() {
      return Orientation.Vertical;
    }

    #endregion

    #region Initialization

    /// <summary>
    /// False until the first UpdateViewportContent call, which starts the loading transition
    /// instead of laying out directly.
    /// </summary>
    internal bool IsInitialized {
      get;
      private set;
    }

    /// <summary>
    /// The flag is set before launching because the transition calls UpdateViewportContent, which
    /// would otherwise call Initialize again.
    /// </summary>
    private void Initialize( Size viewportSize ) {
      this.IsInitialized = true;
      this.LayoutManager.LaunchLoadingTransition( viewportSize );
    }

    #endregion

    #region Layout

    internal Size ActualContainerSize {
      get {
        return m_actualContainerSize;
      }
      set {
        if( value != m_actualContainerSize ) {
          m_actualContainerSize = value;
        }
      }
    }

    /// <summary>
    /// Pixel size from the last measure; each change is forwarded to the positioning function so
    /// its effective viewport stays in sync.
    /// </summary>
    internal Size ViewportSizeInPixels {
      get {
        return m_viewportSizeInPixels;
      }
      set {
        if( m_viewportSizeInPixels != value ) {
          m_viewportSizeInPixels = value;
          UpdatePositionningFunction();
        }
      }
    }

    private void UpdatePositionningFunction() {
      if( this.PositioningFunction != null ) {
        this.PositioningFunction.UpdateEffectiveViewportSizeInPixels( this.ViewportSizeInPixels );
      }
    }

    /// <summary>
    /// Measures every child with the full available size, then updates extent and viewport and
    /// rebuilds the visible content when scroll info or a cached container size changed.
    /// </summary>
    protected override Size MeasureOverride( Size availableSize ) {
      // Outside a design tool an unbounded size is rejected with an exception; inside one,
      // fallback sizes of 640 by 480 pixels let the panel still render.
      bool isInDesignMode = CompatibilityUtils.IsInDesignTool || Xceed.Utils.Licensing.DesignerProperties.GetIsInDesignMode();
      // If the available width is infinity or NaN, we want our parent to remeasure us with a valid size.
      // We take care of inhibiting the reset of the DesiredSize that will occur before a remeasure.
      if( double.IsInfinity( availableSize.Width ) || double.IsNaN( availableSize.Width ) ) {
        if( !isInDesignMode ) {
          throw new InvalidOperationException( "An attempt was made to use the ListBox in an unconstrained environment (e.g., StackPanel without set values for the Width and Height properties)." );
        }
        availableSize.Width = 640;
      }

      if( double.IsInfinity( availableSize.Height ) || double.IsNaN( availableSize.Height ) ) {
        if( !isInDesignMode ) {
          throw new InvalidOperationException( "An attempt was made to use the ListBox in an unconstrained environment (e.g., StackPanel without set values for the Width and Height properties)." );
        }
        availableSize.Height = 480;
      }

      // While a DeferUpdateViewport scope is open the pass is skipped and flagged, and the scope
      // requests a new measure when it closes.
      if( this.LayoutManager.IsLayoutInhibited ) {
        this.MeasureOverrideInhibited = true;
        return availableSize;
      }

      // A child whose measured size changes its configuration's cached size forces a rebuild
      // below, because that cached size places every container of the configuration.
      foreach( ListBoxContainer container in this.Children ) {
        container.Measure( availableSize );

        if( ( container.Configuration != null )
            && container.Configuration.UpdateCachedSize( container ) ) {
          m_forceRefresh = true;
        }
      }

      // The previous size is kept so the helper can detect a change of the pixel size along the
      // scrolling axis.
      Size oldViewportSizeInPixels = this.ViewportSizeInPixels;
      this.ViewportSizeInPixels = availableSize;

      bool shouldInvalidateScrollInfo = PanelBase.ShouldUpdateIScrollInfoFromMeasureOverrideHelper( this, availableSize, oldViewportSizeInPixels, this.GetScrollingOrientation() );
      if( shouldInvalidateScrollInfo || m_forceRefresh ) {
        // During an animated scroll the scroll bars are left alone here; ScrollCompleted refreshes
        // them at the end.
        if( !this.ScrollManager.IsScrollManagerActive ) {
          this.InvalidateScrollInfo();
        }
        this.LayoutManager.UpdateViewportContent( availableSize );
      }

      m_forceRefresh = false;
      return availableSize;
    }

    /// <summary>
    /// Each child is arranged at the panel's origin with its desired size; where a container shows
    /// up is carried by its own offset, scale and rotation applied through its layout transform.
    /// </summary>
    protected override Size ArrangeOverride( Size finalSize ) {
      if( this.LayoutManager.IsLayoutInhibited ) {
        this.ArrangeOverrideInhibited = true;
        return finalSize;
      }

      foreach( ListBoxContainer container in this.Children ) {
        container.Arrange( new Rect( new Point( 0, 0 ), new Size( container.DesiredSize.Width, container.DesiredSize.Height ) ) );
      }

      // The clip geometry is reused across passes and sized to the panel, so containers parked at
      // negative coordinates or reaching past the edges are not drawn outside it.
      RectangleGeometry clipArea = this.Clip as RectangleGeometry;
      if( clipArea == null ) {
        clipArea = new RectangleGeometry();
      }
      clipArea.Rect = new Rect( EmptyPoint, finalSize );
      this.Clip = clipArea;
      return finalSize;
    }

    /// <summary>
    /// Measures one reference container for the path's kind, group header when the last child is a
    /// GroupDataItem and item otherwise, so the configuration's cached size reflects real content.
    /// Measuring happens only while no reference is stored for that kind, which after Refresh means
    /// the first path laid out. A path already mapped lends its own container; otherwise a recycled
    /// or new container is prepared, measured and recycled straight back out of view even if
    /// focused.
    /// </summary>
    internal void ComputeEstimatedSizeForConfig( DataPath datapath, Size viewport ) {
      ListBox parentListBox = this.ParentListBox;
      ListBoxContainerConfigurationBase itemConfig = parentListBox.GetContainerFactory( ConfigurationType.Item );
      ListBoxContainerConfigurationBase headerConfig = parentListBox.GetContainerFactory( ConfigurationType.GroupHeader );

      ListBoxContainerConfigurationBase targetConfig;
      ListBoxContainer referenceContainer;
      bool dataPathIsGroupHeader = datapath.LastChild is GroupDataItem;
      bool referenceContainerIsMapped = false;

      if( dataPathIsGroupHeader ) {
        targetConfig = headerConfig;
        referenceContainer = m_referenceContainerForGroup;
      } else {
        targetConfig = itemConfig;
        referenceContainer = m_referenceContainerForItem;
      }

      if( referenceContainer == null ) {
        // Maybe the data path is already mapped to a container.
        if( this.LayoutManager.DataPathToContainerMapping.TryGetValue( datapath, out referenceContainer ) ) {
          referenceContainerIsMapped = true;
        }

        // Data path is not mapped to a container, then we are using a temporary 'yet-to-be-used-for-anything-else' container to layout it and make it compute its size for future average item size computations.
        if( referenceContainer == null ) {
          referenceContainer = this.GetAvailableContainer( targetConfig, 0 );
        }

        parentListBox.PrepareContainerForItem( referenceContainer, datapath );
        referenceContainer.Measure( viewport );
        targetConfig.UpdateCachedSize( referenceContainer );

        // A borrowed mapped container stays in place; only a temporary one goes back to its
        // recycle queue.
        if( !referenceContainerIsMapped ) {
          referenceContainer.RecycleEvenIfFocused = true;
          this.RecycleContainerAndLayoutOutOfView( referenceContainer );
        }
      }

      if( dataPathIsGroupHeader ) {
        m_referenceContainerForGroup = referenceContainer;
      } else {
        m_referenceContainerForItem = referenceContainer;
      }
    }

    /// <summary>
    /// Averages the cached heights of the item and group header configurations, for example 30 and
    /// 20 give 25; a missing configuration counts as 0, so 30 alone gives 15. The value feeds
    /// ScrollManager.AverageItemSize after each layout.
    /// </summary>
    internal virtual double GetAverageContainerSize() {
      ListBoxContainerConfigurationBase itemConfiguration = this.ParentListBox.GetContainerFactory( ConfigurationType.Item );
      ListBoxContainerConfigurationBase groupHeaderConfiguration = this.ParentListBox.GetContainerFactory( ConfigurationType.GroupHeader );

      Size itemSize = new Size();
      Size groupHeaderSize = new Size();

      if( itemConfiguration != null ) {
        itemSize = itemConfiguration.CachedSize;
      }

      if( groupHeaderConfiguration != null ) {
        groupHeaderSize = groupHeaderConfiguration.CachedSize;
      }

      return ( itemSize.Height + groupHeaderSize.Height ) / 2;
    }

    #endregion

    #region Containers

    /// <summary>
    /// Prefers a container from the recycle queue of the configuration's type; otherwise a new one
    /// is created and added, appended to Children for a positive z-order and inserted at the start
    /// for 0 or less.
    /// </summary>
    internal ListBoxContainer GetAvailableContainer( ListBoxContainerConfigurationBase configuration, int zOrder ) {
      ListBoxContainer recycledContainer = this.DequeueRecycledContainer( configuration );
      if( recycledContainer != null ) {
        return recycledContainer;
      }

      ListBoxContainer newContainer = this.CreateNewContainer( configuration, zOrder );
      return newContainer;
    }

    internal virtual void AdjustContainerTargetPosition( ListBoxContainer container ) {
    }

    /// <summary>
    /// A path ending in a GroupDataItem uses the group header configuration; any other path uses
    /// the item configuration.
    /// </summary>
    private ListBoxContainerConfigurationBase GetContainerConfigurationFromDataPath( DataPath dataPath, ListBoxContainerConfigurationBase itemConfiguration, ListBoxContainerConfigurationBase groupHeaderConfiguration ) {
      if( dataPath == null ) {
        throw new ArgumentNullException( "DataPath shouldn't be null here.", "dataPath" );
      }

      if( dataPath.LastChild is GroupDataItem ) {
        return groupHeaderConfiguration;
      }

      return itemConfiguration;
    }

    /// <summary>
    /// Marks every mapped container for preparation again; passing false leaves the sticky header
    /// out.
    /// </summary>
    private void InvalidateContainerPreparation() {
      IEnumerable<ListBoxContainer> layoutedContainers = this.LayoutManager.GetLayoutedContainers( false );

      foreach( ListBoxContainer container in layoutedContainers ) {
        container.InvalidatePrepare();
      }
    }

    /// <summary>
    /// The new container joins every running transition before it is added, so transitions started
    /// earlier also animate it.
    /// </summary>
    private ListBoxContainer CreateNewContainer( ListBoxContainerConfigurationBase configuration, int zOrder ) {
      ListBoxContainer newContainer = configuration.CreateContainer();
      this.LayoutManager.AddNewContainerToCurrentTransitions( newContainer );

      this.AddContainerToPanel( newContainer, zOrder );

      return newContainer;
    }

    #endregion

    #region Recycling waiting list

    private void AddContainerToRecyclingWaitingList( ListBoxContainer container ) {
      m_recyclingWaitingList.Add( container );
    }

    private void RemoveContainerFromRecyclingWaitingList( ListBoxContainer container ) {
      m_recyclingWaitingList.Remove( container );
    }

    /// <summary>
    /// Works on a copy because recycling removes containers from the set, and containers still not
    /// eligible are added back to it.
    /// </summary>
    private void ProcessRecyclingWaitingList() {
      var recyclingWaitingList = m_recyclingWaitingList.ToList();

      foreach( ListBoxContainer container in recyclingWaitingList ) {
        this.RecycleContainerAndLayoutOutOfView( container );
      }
    }

    #endregion

    #region Recycle queues

    /// <summary>
    /// A container that is not eligible yet is parked in the waiting list and left as it is. An
    /// eligible one leaves that list, loses its animations, returns to its recycle queue without
    /// its mapping, has its content cleared by the ListBox and is reset to a transparent,
    /// unrotated, unscaled state at OutOfViewPoint.
    /// </summary>
    private void RecycleContainerAndLayoutOutOfView( ListBoxContainer container ) {
      if( !container.GetIsElligibleForRecycling() ) {
        this.AddContainerToRecyclingWaitingList( container );

        return;
      }

      this.RemoveContainerFromRecyclingWaitingList( container );
      container.RemoveAllAnimations();

      this.RecycleContainer( container );
      this.ParentListBox.ClearContainerForItem( container );

      container.AbsoluteOpacity = DefaultContainerOpacity;
      container.AbsoluteOffset = OutOfViewPoint;
      container.AbsoluteRotationAngle = 0;
      container.AbsoluteScaleFactor = 1;
      container.UpdateLayoutTransform();
      container.OnRecycledAndLayoutedOutOfView();
    }

    /// <summary>
    /// The container is collapsed and queued under its configuration's type; the mapping keyed by
    /// its current DataPath is removed only when the container is one of the mapping's values.
    /// </summary>
    private void RecycleContainer( ListBoxContainer container ) {
      Queue<ListBoxContainer> recycleQueue = null;
      ConfigurationType configurationType = container.Configuration.ConfigurationType;

      if( !m_recycleBins.TryGetValue( configurationType, out recycleQueue ) ) {
        recycleQueue = new Queue<ListBoxContainer>();
        m_recycleBins[ configurationType ] = recycleQueue;
      }

      container.Visibility = Visibility.Collapsed;
      recycleQueue.Enqueue( container );

      if( this.LayoutManager.DataPathToContainerMapping.ContainsValue( container ) ) {
        this.LayoutManager.RemoveDataPathToContainerMapping( container.DataPath );
      }
    }

    /// <summary>
    /// Returns null when the type has no queue or fewer than two containers, so after any dequeue
    /// at least one recycled container stays queued for that type; a dequeued container is made
    /// visible again.
    /// </summary>
    private ListBoxContainer DequeueRecycledContainer( ListBoxContainerConfigurationBase configuration ) {
      Queue<ListBoxContainer> recycleQueue = null;
      ConfigurationType configurationType = configuration.ConfigurationType;

      if( !m_recycleBins.TryGetValue( configurationType, out recycleQueue ) ) {
        return null;
      }

      if( recycleQueue.Count < 2 ) {
        return null;
      }

      ListBoxContainer recycledContainer = recycleQueue.Dequeue();
      recycledContainer.Visibility = Visibility.Visible;

      return recycledContainer;
    }

    /// <summary>
    /// Forgets every recycled and waiting container; ResetPanel calls this right after clearing
    /// Children.
    /// </summary>
    private void ClearRecycleQueues() {
      foreach( Queue<ListBoxContainer> recycleQueue in m_recycleBins.Values ) {
        recycleQueue.Clear();
      }

      m_recycleBins.Clear();
      m_recyclingWaitingList.Clear();
    }

    #endregion

    #region Data operations

    /// <summary>
    /// Returns 0 when the first path is null or empty, minus the first depth when the second is,
    /// the level of the first difference minus the first depth when they differ within that depth,
    /// and otherwise the second depth minus one minus the first depth. For two depth-2 paths a
    /// different group at level 0 gives 0 − 2 = −2, while the same group with a different item at
    /// level 1 gives 1 − 2 = −1; IsDataPathAGroupBreak counts only results below −1 as a break.
    /// </summary>
    private static int CompareDataPaths( DataPath firstDataPath, DataPath secondDataPath ) {
      if( ( firstDataPath == null ) || ( firstDataPath.Depth == 0 ) ) {
        return 0;
      }
      if( ( secondDataPath == null ) || ( secondDataPath.Depth == 0 ) ) {
        return -firstDataPath.Depth;
      }

      int firstDepth = firstDataPath.Depth;
      int secondDepth = secondDataPath.Depth - 1;
      int level = 0;

      while( level != firstDepth ) {
        if( !( firstDataPath[ level ].Equals( secondDataPath[ level ] ) ) ) {
          return level - firstDepth;
        }
        level++;
      }

      return secondDepth - level;
    }

    internal void InitializeDataSourceEnumerator( DataSourceEnumeratorWrapper dataSourceEnumerator ) {
      this.EnumeratorHelper.DataEnumerator = dataSourceEnumerator;
    }

    /// <summary>
    /// Clears both reference containers so cached sizes are measured again, marks mapped containers
    /// for preparation and requests a measure that rebuilds the viewport even if nothing else
    /// changed.
    /// </summary>
    internal void Refresh() {
      m_forceRefresh = true;
      m_referenceContainerForItem = null;
      m_referenceContainerForGroup = null;

      this.InvalidateContainerPreparation();
      this.InvalidateMeasure();
    }

    /// <summary>
    /// Handles one change from the data source enumerator. Except for Replace the enumerator is
    /// first moved by zero, and in every case its position is re-synchronized, which may change the
    /// current path; for Replace that change decides whether the whole viewport is rebuilt. Add and
    /// Remove produce a transition that is launched at the end, and Reset empties the panel.
    /// </summary>
    internal void OnDataEnumerator_DataChanged( object sender, DataChangedEventArgs e ) {
      if( e.Action != DataChangedAction.Replace ) {
        this.EnumeratorHelper.Move( 0 );
      }

      DataPath previousCurrentDataPath = this.EnumeratorHelper.CurrentDataPath;

      // e.UpdateItems could be true if we did a replace while parsing an XML file asynchronously.
      this.EnumeratorHelper.EnsureDataSourceEnumeratorPosition();
      // The current path counts as changed when it went from non-null to null, from null to
      // non-null, or no longer equals the previous path.
      bool currentDataPathChanged = this.EnumeratorHelper.CurrentDataPath == null ? previousCurrentDataPath != null : !this.EnumeratorHelper.CurrentDataPath.Equals( previousCurrentDataPath );

      TransitionAnimation transition = null;

      if( e.Action == DataChangedAction.Add ) {
        transition = this.CreateAddingItemTransitionAnimation();
      }
      else if( e.Action == DataChangedAction.Remove ) {
        // A focused container of the removed path would not be recycled normally, so it is flagged
        // to be recycled anyway and parked in the waiting list.
        DataPath itemToRemove = e.OldItem as DataPath;

        ListBoxContainer containerToRemove = this.LayoutManager.GetContainerFromPath( itemToRemove );
        if( ( containerToRemove != null ) && FocusHelper.HasFocus( containerToRemove ) ) {
          containerToRemove.RecycleEvenIfFocused = true;

          this.AddContainerToRecyclingWaitingList( containerToRemove );
        }

        // The removed path is dropped as the enumerator's current path and as the pending
        // select-and-focus target before the current path is refreshed.
        if( ( itemToRemove != null ) && object.Equals( itemToRemove, this.EnumeratorHelper.CurrentDataPath ) ) {
          this.EnumeratorHelper.InvalidateCurrentDataPath();
        }

        if( this.SelectionAndFocusManager.IsSelectedDataPath( itemToRemove ) ) {
          this.SelectionAndFocusManager.ClearDataPathToSelectAndFocus();
        }

        this.EnumeratorHelper.RefreshCurrentDataPath();

        // When the removal leaves the enumerator before the first or after the last item, a
        // loading transition rebuilds the view instead of animating a removal.
        if( ( e.NewCurrentPosition != SourcePosition.BeforeFirst ) && ( e.NewCurrentPosition != SourcePosition.AfterLast ) ) {
          transition = this.CreateRemovingItemTransitionAnimation();
        }
        else {
          transition = new LoadingTransitionAnimation( this.ParentListBox.AnimationSettings );
        }
      }
      else if( e.Action == DataChangedAction.Replace ) {
        // A full rebuild is used when the change asks items to be updated, or when an asynchronous
        // source moved the current path while no transition runs; otherwise only the containers of
        // the replaced paths are remapped.
        if( e.UpdateItems || ( currentDataPathChanged && this.ParentListBox.IsAsyncDataSource && !this.LayoutManager.GetHasRunningTransitionAnimations() ) ) {
          this.LayoutManager.UpdateViewportContent( this.ViewportSizeInPixels );
        }
        else {
          ProcessItemsReplace( e.LoadedItems );
        }

        // Completes a pending selection or focus whose target may just have been loaded.
        this.SelectionAndFocusManager.SelectAndFocusDataPath();
      }
      else if( e.Action == DataChangedAction.Reset ) {
        this.ResetPanel();
      }

      // The enumerator is aligned with the position reported by the change before a transition
      // lays out the viewport from it.
      if( e.NewCurrentPosition != null ) {
        this.EnumeratorHelper.EnsurePositionFromSourcePosition( e.NewCurrentPosition );
      }

      if( transition != null ) {
        this.LayoutManager.LaunchTransition( transition, this.ViewportSizeInPixels, null );
      }
    }

    /// <summary>
    /// Recomputes IsSelected for each child whose path is loaded from the selection range covering
    /// it; non-selectable containers get no range and end unselected, while children with a missing
    /// or unloaded path keep their previous state.
    /// </summary>
    internal void UpdateSelectionPropertiesOnContainers() {
      ListBox parentListBox = this.ParentListBox;
      if( parentListBox == null ) {
        return;
      }

      IList<SelectionRange> selectedRanges = parentListBox.SelectedRanges;
      DataSourceWrapper dataSourceWrapper = parentListBox.DataSourceWrapper;
      UIElementCollection children = this.Children;
      int count = children.Count;

      for( int i = 0; i < count; i++ ) {
        ListBoxContainer container = children[ i ] as ListBoxContainer;
        DataPath dataPath = container.DataPath;

        if( ( dataPath != null ) && dataPath.LastChild.IsLoaded ) {
          SelectionRange selectionRange = null;

          if( container.IsSelectable ) {
            selectionRange = SelectionHelper.FindSelectionRangeForPath( dataSourceWrapper.DataHelper, dataPath, selectedRanges );
          }

          bool isSelected = ( selectionRange != null ) && ( selectionRange.SelectionType == SelectionType.Selection );
          container.SelectionRange = selectionRange;
          container.SetIsSelectedInternal( isSelected );
        }
      }
    }

    #endregion

    #region Scroll

    /// <summary>
    /// Keeps the fractional part of the current offset and replaces its whole part with the
    /// enumerator's index, for example index 7 with offset 3.25 gives 7.25; skipped while the
    /// ScrollManager animates, since the animation drives the offset then.
    /// </summary>
    private void UpdateIScrollInfoOffsetFromDataSourceEnumeratorIndex( long index ) {
      if( this.ScrollManager.IsScrollManagerActive ) {
        return;
      }

      double newOffset = index + ( this.ItemOffset % 1 );
      this.ForceItemOffset( newOffset );
    }

    /// <summary>
    /// Ends the forced refresh started by navigation and refreshes the scroll bars once with the
    /// final offset.
    /// </summary>
    private void OnScrollManagerScrollCompleted( object sender, ScrollCompletedEventArgs e ) {
      m_forceInvalidateIScrollInfo = false;
      this.InvalidateScrollInfo();
    }

    private void OnEnumeratorMoveCompleted( object sender, MoveCompletedEventArgs e ) {
      this.UpdateIScrollInfoOffsetFromDataSourceEnumeratorIndex( e.Index );
    }

    private void ProcessItemsReplace( IEnumerable<Tuple<object, object>> loadedItems ) {
      foreach( var item in loadedItems ) {
        this.ProcessItemReplace( item.Item1 as DataPath, item.Item2 as DataPath );
      }
    }

    /// <summary>
    /// Swaps an old path for its replacement wherever it is held: the enumerator's current path,
    /// the sticky header's group, the pending selection target and the container mapping. Paths
    /// match by depth and by identity of their last child rather than by full equality, since the
    /// ancestors of the replacement can differ. When the focused container already shows the new
    /// path, it takes over the old container's placement and the old container is recycled.
    /// </summary>
    private void ProcessItemReplace( DataPath oldDataPath, DataPath newDataPath ) {
      if( ( this.EnumeratorHelper.CurrentDataPath != null ) && ( this.EnumeratorHelper.CurrentDataPath.Depth == oldDataPath.Depth ) && ( this.EnumeratorHelper.CurrentDataPath.LastChild == oldDataPath.LastChild ) ) {
        this.EnumeratorHelper.CurrentDataPath = newDataPath;
      }

      ListBoxContainer stickyHeader = this.LayoutManager.StickyHeader;
      if( stickyHeader != null ) {
        if( ( stickyHeader.DataPath.Depth == oldDataPath.Depth ) && ( stickyHeader.DataPath.LastChild == oldDataPath.LastChild ) ) {
          // The sticky header shows the parent group, so it is prepared again with the
          // replacement's ancestor at depth max(1, depth − 1).
          DataPath parentNewDataPath = newDataPath.CreateAncestorPath( Math.Max( 1, newDataPath.Depth - 1 ) );
          this.ParentListBox.PrepareContainerForItem( stickyHeader, parentNewDataPath );
        }
      }

      if( this.SelectionAndFocusManager.IsSelectedDataPath( oldDataPath ) ) {
        this.SelectionAndFocusManager.SetSelectedDataPath( newDataPath );
      }

      ListBoxContainer oldContainer = null;
      DataPath oldMappedDataPath = null;

      // Same loop as GetContainerFromPath() but comparing just the lastChild instead of comparing the whole DataPath.
      foreach( KeyValuePair<DataPath, ListBoxContainer> mappedDataPath in this.LayoutManager.DataPathToContainerMapping ) {
        DataPath currentMappedDataPath = mappedDataPath.Key;

        if( ( currentMappedDataPath.Depth == oldDataPath.Depth ) && ( currentMappedDataPath.LastChild == oldDataPath.LastChild ) ) {
          oldMappedDataPath = currentMappedDataPath;
          oldContainer = mappedDataPath.Value;
          break;
        }
      }

      // Nothing in the loaded item is currently shown.
      if( oldMappedDataPath == null ) {
        return;
      }

      // The description keeps its slot but now refers to the new path, so later lookups by path
      // find it.
      ContainerDescription containerDescription = this.LayoutManager.ContainerDescriptions[ oldMappedDataPath ];
      if( containerDescription != null ) {
        containerDescription.DataPath = newDataPath;
      }

      ListBoxContainer focusedContainer = this.SelectionAndFocusManager.FindFocusedContainer();
      DataPath focusedDataPath = null;
      bool oldContainerIsFocused = false;
      if( focusedContainer != null ) {
        focusedDataPath = focusedContainer.DataPath;
      }

      if( ( focusedDataPath != null ) && focusedDataPath.Equals( newDataPath ) ) {
        oldContainerIsFocused = true;
      }

      // The same container is prepared with the new path and keeps its placement; its mapping is
      // moved only when the old key was still mapped.
      if( !oldContainerIsFocused ) {
        if( this.LayoutManager.RemoveDataPathToContainerMapping( oldMappedDataPath ) ) {
          this.ParentListBox.PrepareContainerForItem( oldContainer, newDataPath );
          this.LayoutManager.AddDataPathToContainerMapping( newDataPath, oldContainer );
        }
      }
      else {
        this.LayoutManager.RemoveDataPathToContainerMapping( oldMappedDataPath );

        // Use the data about the old container to move the new container from the logical position to the target positon.
        focusedContainer.AbsoluteOpacity = oldContainer.AbsoluteOpacity;
        focusedContainer.AbsoluteScaleFactor = oldContainer.AbsoluteScaleFactor;
        focusedContainer.AbsoluteRotationAngle = oldContainer.AbsoluteRotationAngle;
        focusedContainer.MaximumHeight = oldContainer.MaximumHeight;
        focusedContainer.MaximumWidth = oldContainer.MaximumWidth;
        focusedContainer.AbsoluteOffset = oldContainer.AbsoluteOffset;
        focusedContainer.ZOrder = oldContainer.ZOrder;

        // The copied placement is applied right away so the focused container shows where the old
        // one was.
        focusedContainer.UpdateLayoutTransform();
        focusedContainer.UpdateSize();

        this.LayoutManager.AddDataPathToContainerMapping( newDataPath, focusedContainer );

        // The focused container is displayed again, so a later pass over the waiting list must not
        // recycle it.
        this.RemoveContainerFromRecyclingWaitingList( focusedContainer );
        this.RecycleContainerAndLayoutOutOfView( oldContainer );
      }
    }

    /// <summary>
    /// Builds the description of the floating header for the group of the first visible item, or
    /// returns null without grouping, without a list or without a visible non-header item. The
    /// positioning function places it relative to the last visible description of that group, it is
    /// drawn above everything with z-index 99999, and it is stored as
    /// ForcedStickyContainerDescription for UpdateStickyHeader.
    /// </summary>
    private ContainerDescription PrepareStickyHeaderDescription( ContainerDescriptionList containerDescriptions ) {
      if( this.ParentListBox.GroupDescriptions.Count() == 0 ) {
        return null;
      }

      if( containerDescriptions == null ) {
        return null;
      }

      ListBox parentListBox = this.ParentListBox;

      ContainerDescription firstContainerDescriptionInEffectiveViewport = this.GetFirstContainerDescriptionOfTheEffectiveViewport( containerDescriptions );

      if( firstContainerDescriptionInEffectiveViewport == null ) {
        return null;
      }

      DataPath firstDataPath = firstContainerDescriptionInEffectiveViewport.DataPath;
      DataPath groupDataPath = firstDataPath.CreateAncestorPath( Math.Max( 1, firstDataPath.Depth - 1 ) );

      ContainerDescription lastContainerDescriptionForAGroup = this.GetLastContainerDescriptionForAGroup( groupDataPath, containerDescriptions );

      ListBoxContainerConfigurationBase itemConfiguration = parentListBox.GetContainerFactory( ConfigurationType.Item );
      ListBoxContainerConfigurationBase groupHeaderConfiguration = parentListBox.GetContainerFactory( ConfigurationType.GroupHeader );

      ContainerDescription stickyHeaderContainerDescription = new ContainerDescription();
      double stickyHeaderRotation = 0;
      stickyHeaderContainerDescription.TargetPosition = this.PositioningFunction.PlaceStickyHeader( lastContainerDescriptionForAGroup.TargetPosition, groupHeaderConfiguration.PrepareSize, out stickyHeaderRotation );
      stickyHeaderContainerDescription.ZIndex = 99999;
      stickyHeaderContainerDescription.Configuration = groupHeaderConfiguration;
      // When the first item is not loaded its group is unknown, so the item path itself is used.
      if( firstDataPath.LastChild.IsLoaded ) {
        stickyHeaderContainerDescription.DataPath = groupDataPath;
      }
      else {
        stickyHeaderContainerDescription.DataPath = firstDataPath;
      }

      stickyHeaderContainerDescription.RotateAngle = stickyHeaderRotation;
      stickyHeaderContainerDescription.ScalingFactor = 1;
      stickyHeaderContainerDescription.OpacityFactor = 1;
      stickyHeaderContainerDescription.ProportionInEffectiveViewport = 1;

      containerDescriptions.ForcedStickyContainerDescription = stickyHeaderContainerDescription;
      return stickyHeaderContainerDescription;
    }

    /// <summary>
    /// Returns the last description in list order that is at least partly in the effective viewport
    /// and whose ancestor at depth max(1, depth − 1) equals the group path, or null when none
    /// matches.
    /// </summary>
    private ContainerDescription GetLastContainerDescriptionForAGroup( DataPath groupDataPath, ContainerDescriptionList containerDescriptions ) {
      DataPath dataPath = null;
      DataPath ancestorPath = null;
      ContainerDescription groupLastContainerDescription = null;

      foreach( ContainerDescription containerDescription in containerDescriptions ) {
        if( containerDescription.ProportionInEffectiveViewport <= 0 ) {
          continue;
        }

        dataPath = containerDescription.DataPath;
        ancestorPath = dataPath.CreateAncestorPath( Math.Max( 1, dataPath.Depth - 1 ) );

        if( ancestorPath.Equals( groupDataPath ) ) {
          groupLastContainerDescription = containerDescription;
        }
      }

      return groupLastContainerDescription;
    }

    /// <summary>
    /// First description that is not a group header and is at least partly inside the effective
    /// viewport.
    /// </summary>
    private ContainerDescription GetFirstContainerDescriptionOfTheEffectiveViewport( ContainerDescriptionList containerDescriptions ) {
      foreach( ContainerDescription containerDescription in containerDescriptions ) {
        if( !( containerDescription.DataPath.LastChild is GroupDataItem ) && ( containerDescription.ProportionInEffectiveViewport > 0 ) ) {

          return containerDescription;
        }
      }

      return null;
    }

    /// <summary>
    /// Peeks at the previous item by stepping the enumerator back one and forward one. Returns
    /// false without grouping, true when there is no previous item, and otherwise whether the
    /// previous and current items are in different groups.
    /// </summary>
    private bool IsCurrentDataPathAGroupBreak() {
      bool hasGroupDescriptions = this.ParentListBox.GroupDescriptions.Count > 0;
      if( !hasGroupDescriptions ) {
        return false;
      }

      DataPath currentCache = this.EnumeratorHelper.CurrentDataPath;
      bool hasFirstLevelPath = false;
      bool hasCurrentPath = false;

      if( this.EnumeratorHelper.Move( -1 ) ) {
        hasCurrentPath = IsDataPathAGroupBreak( this.EnumeratorHelper.CurrentDataPath, currentCache );
      }
      else {
        hasFirstLevelPath = true;
      }

      this.EnumeratorHelper.Move( 1 );

      if( !hasCurrentPath ) {
        return hasFirstLevelPath;
      }

      return true;
    }

    /// <summary>
    /// With grouping, a missing previous path is a break; otherwise CompareDataPaths must report a
    /// difference above the last level.
    /// </summary>
    private bool IsDataPathAGroupBreak( DataPath previousDataPath, DataPath currentDataPath ) {
      if( currentDataPath == null ) {
        return false;
      }

      bool hasGroupDescriptions = this.ParentListBox.GroupDescriptions.Count > 0;
      if( !hasGroupDescriptions ) {
        return false;
      }

      if( previousDataPath == null ) {
        return true;
      }

      return PanelBase.CompareDataPaths( previousDataPath, currentDataPath ) < -1;
    }

    /// <summary>
    /// Asks the positioning function where the container must sit to be fully visible beside the
    /// sticky header in the given direction, and converts the distance from its current position
    /// into items; results close to zero snap to exactly 0.
    /// </summary>
    private double GetScrollOffsetToBeInBringIntoViewPosition( Point originalPosition, Size itemContainerSize, Size groupHeaderContainerSize, Size viewportSizeInPixels, bool forwardScrolling ) {
      Point bringIntoViewPosition = this.PositioningFunction.GetBringIntoViewPositionForContainer( groupHeaderContainerSize, itemContainerSize, viewportSizeInPixels, forwardScrolling );
      double scrollOffsetDifferenceBetweenPositions = this.PositioningFunction.GetScrollOffsetDifferenceBetweenPositions( originalPosition, bringIntoViewPosition, itemContainerSize );

      if( LayoutUtils.AreClose( scrollOffsetDifferenceBetweenPositions, 0 ) ) {
        return 0;
      }

      return scrollOffsetDifferenceBetweenPositions;
    }

    /// <summary>
    /// Each ScrollManager animation step is applied as the vertical offset, and the largest valid
    /// offset, extent minus viewport, is passed back to keep the animation in range.
    /// </summary>
    internal virtual void OnScrollManagerActualScrollIndexChanged( object sender, EventArgs e ) {
      this.SetVerticalOffsetCore( this.ScrollManager.ActualScrollIndex );
      this.ScrollManager.UpdateAnimationSettings( this.ExtentHeight - this.ViewportHeight );
    }
    #endregion

    #region Events

    internal bool ForceInvalidateScrollInfo {
      get {
        return m_forceInvalidateIScrollInfo;
      }
    }

    /// <summary>
    /// The owning ScrollViewer rereads extent, viewport and offsets when its scroll info is
    /// invalidated.
    /// </summary>
    internal void InvalidateScrollInfo() {
      ScrollViewer scrollOwner = this.ScrollOwner;
      if( scrollOwner != null ) {
        scrollOwner.InvalidateScrollInfo();
      }
    }

    /// <summary>
    /// Space changes selection only when the event comes from the focused container, while the
    /// navigation keys record LastNavigationKey and move regardless of the source. Any handled key
    /// turns on the forced scroll-info refresh for the scroll it starts.
    /// </summary>
    internal void ProcessListBoxContainerKeyDown( ListBoxContainer container, KeyEventArgs e ) {
      bool handled = false;

      switch( e.Key ) {
        case Key.Space:
          if( this.SelectionAndFocusManager.FindFocusedContainer() == container ) {
            this.LastNavigationKey = e.Key;
            this.ParentListBox.UpdateSelection( container, SelectionAction.Keyboard );
            handled = true;
          }
          break;
        case Key.End:
          this.LastNavigationKey = e.Key;
          this.HandleKeyEnd();
          handled = true;
          break;
        case Key.Home:
          this.LastNavigationKey = e.Key;
          this.HandleKeyHome();
          handled = true;
          break;
        case Key.PageDown:
          this.LastNavigationKey = e.Key;
          this.HandleKeyPageDown();
          handled = true;
          break;
        case Key.PageUp:
          this.LastNavigationKey = e.Key;
          this.HandleKeyPageUp();
          handled = true;
          break;
        case Key.Down:
          this.LastNavigationKey = e.Key;
          this.HandleKeyDown();
          handled = true;
          break;
        case Key.Up:
          this.LastNavigationKey = e.Key;
          this.HandleKeyUp();
          handled = true;
          break;
        case Key.Left:
          this.LastNavigationKey = e.Key;
          this.HandleKeyLeft();
          handled = true;
          break;
        case Key.Right:
          this.LastNavigationKey = e.Key;
          this.HandleKeyRight();
          handled = true;
          break;
      }

      if( handled ) {
        e.Handled = handled;
        m_forceInvalidateIScrollInfo = true;
        this.InvalidateScrollInfo();
      }
    }

    /// <summary>
    /// A negative delta means the wheel turned toward the user, which scrolls down.
    /// </summary>
    internal virtual void ProcessMouseWheel( MouseWheelEventArgs e ) {
      if( e.Delta < 0 ) {
        this.MouseWheelDown();
      }
      else {
        this.MouseWheelUp();
      }
    }

    /// <summary>
    /// After a click, scrolls a partly visible container fully into view. Clicking the pending
    /// select-and-focus target clears it first. The sticky header and positioning functions without
    /// offset support are left alone, and the direction comes from the description list when no
    /// sticky header is shown, otherwise from the offsets needed to bring the container into view.
    /// </summary>
    internal void ProcessListBoxContainerMouseDown( ListBoxContainer container, MouseButtonEventArgs e, bool bringContainerIntoView ) {
      if( ( container == null ) || ( container.DataPath == null ) ) {
        return;
      }

      if( this.SelectionAndFocusManager.HasSelectedDataPath() && this.SelectionAndFocusManager.IsSelectedDataPath( container.DataPath ) ) {
        this.SelectionAndFocusManager.ClearDataPathToSelectAndFocus();
      }

      if( ( container == this.LayoutManager.StickyHeader ) || !bringContainerIntoView ) {
        return;
      }

      PositioningFunctionBase positioningFunction = this.PositioningFunction;
      if( ( positioningFunction == null ) || !positioningFunction.IsScrollOffsetDifferenceBetweenPositionsSupported ) {
        return;
      }

      bool scrollUp;

      if( !this.AllowStickyHeaders || ( this.LayoutManager.ContainerDescriptions.ForcedStickyContainerDescription == null ) ) {
        int descriptionIndex = this.LayoutManager.ContainerDescriptions.IndexOf( container.DataPath );
        if( descriptionIndex == -1 ) {
          return;
        }

        ContainerDescription description = this.LayoutManager.ContainerDescriptions[ descriptionIndex ];
        // A fully visible container needs no scroll.
        if( description.ProportionInEffectiveViewport >= 1 ) {
          return;
        }

        // The container scrolls up into view when it is the first description or the one before it
        // is out of view; otherwise it is cut at the bottom and scrolls down.
        scrollUp = ( descriptionIndex <= 0 )
                || ( this.LayoutManager.ContainerDescriptions.Count <= 0 )
                || ( this.LayoutManager.ContainerDescriptions[ descriptionIndex - 1 ].ProportionInEffectiveViewport <= 0 );
      }
      else {
        // Offsets toward both bring-into-view positions are compared; for example forward 1.5 and
        // backward −0.5 have signs two apart and add up to 2 items, so the container is left where
        // it is.
        Size stickyHeaderSize = new Size( this.LayoutManager.StickyHeader.AbsoluteElementWidth, this.LayoutManager.StickyHeader.AbsoluteElementHeight );
        Point containerPosition = container.AbsoluteOffset;
        Size containerSize = new Size( container.ActualWidth, container.ActualHeight );
        Size viewportSize = this.ViewportSizeInPixels;

        double forwardScrollOffset = this.GetScrollOffsetToBeInBringIntoViewPosition( containerPosition, containerSize, stickyHeaderSize, viewportSize, true );
        double backwardScrollOffset = this.GetScrollOffsetToBeInBringIntoViewPosition( containerPosition, containerSize, stickyHeaderSize, viewportSize, false );

        // The container is larger than the viewport, it cannot be brought completely into view.
        if( !LayoutUtils.AreClose( forwardScrollOffset, backwardScrollOffset )
            && ( Math.Abs( Math.Sign( forwardScrollOffset ) - Math.Sign( backwardScrollOffset ) ) >= 2 )
            && ( Math.Abs( forwardScrollOffset ) + Math.Abs( backwardScrollOffset ) >= 1 ) ) {
          return;
        }

        // A zero backward offset means the container already sits at its target position.
        if( LayoutUtils.AreClose( backwardScrollOffset, 0 ) ) {
          return;
        }

        // A negative backward offset means the container lies above its target, so the view
        // scrolls up.
        scrollUp = backwardScrollOffset < 0;
      }

      Key navigationKey = scrollUp ? Key.Up : Key.Down;
      NavigationInfo navigationInfo = NavigationInfo.GetNavigationInfoFromKey( navigationKey );

      this.LayoutManager.BringContainerCompletlyIntoView( container, navigationInfo );
    }

    #endregion

    #region Private properties

    internal bool CanHorizontallyScroll {
      get;
      set;
    }

    internal bool CanVerticallyScroll {
      get;
      set;
    }

    /// <summary>
    /// Extent, offsets and viewport are in items along the scrolling axis and in pixels across it,
    /// as set by ShouldUpdateIScrollInfoFromMeasureOverrideHelper.
    /// </summary>
    internal double ExtentHeight {
      get {
        return m_extent.Height;
      }
      set {
        m_extent.Height = value;
      }
    }

    internal double ExtentWidth {
      get {
        return m_extent.Width;
      }
      set {
        m_extent.Width = value;
      }
    }

    internal double HorizontalOffset {
      get {
        return m_offset.X;
      }
      set {
        m_offset.X = value;
      }
    }

    /// <summary>
    /// Replacing the owner moves the weak lost-mouse-capture subscription from the old ScrollViewer
    /// to the new one; deferred thumb offsets are applied when that event arrives.
    /// </summary>
    internal ScrollViewer ScrollOwner {
      get {
        return m_scrollOwner;
      }
      set {
        if( value != m_scrollOwner ) {
          if( m_scrollOwner != null ) {
            LostMouseCaptureManager.RemoveListener( m_scrollOwner, this );
          }

          m_scrollOwner = value;

          if( m_scrollOwner != null ) {
            LostMouseCaptureManager.AddListener( m_scrollOwner, this );
          }
        }
      }
    }

    internal double VerticalOffset {
      get {
        return m_offset.Y;
      }
      set {
        m_offset.Y = value;
      }
    }
    internal double ViewportHeight {
      get {
        return m_viewport.Height;
      }
      set {
        if( m_viewport.Height != value ) {
          m_viewport.Height = value;
        }
      }
    }

    internal double ViewportWidth {
      get {
        return m_viewport.Width;
      }
      set {
        m_viewport.Width = value;
      }
    }

    #endregion

    #region Private methods
    internal virtual AddingItemTransitionAnimation CreateAddingItemTransitionAnimation() {
      return new AddingItemTransitionAnimation( this.ParentListBox.AnimationSettings );
    }

    internal virtual RemovingItemTransitionAnimation CreateRemovingItemTransitionAnimation() {
      return new RemovingItemTransitionAnimation( this.ParentListBox.AnimationSettings );
    }

    internal virtual TransitionAnimation CreateScrollingUpTransitionAnimation() {
      return new ScrollingUpTransitionAnimation( this.ParentListBox.AnimationSettings );
    }

    internal virtual TransitionAnimation CreateScrollingDownTransitionAnimation() {
      return new ScrollingDownTransitionAnimation( this.ParentListBox.AnimationSettings );
    }

    /// <summary>
    /// A positive z-order appends the container to Children; 0 or less inserts it at index 0.
    /// </summary>
    internal void AddContainerToPanel( ListBoxContainer container, int zIndex ) {
      if( zIndex > 0 ) {
        Children.Add( container );
      }
      else {
        Children.Insert( 0, container );
      }
    }

    internal void RemoveContainerFromPanel( ListBoxContainer container ) {
      Children.Remove( container );
    }

    /// <summary>
    /// Empties the panel in order: drop the enumerator, zero viewport and offsets, reset the layout
    /// manager, remove every child, empty the recycle queues and waiting list, drop the pending
    /// selection, then Refresh so the next measure lays out from scratch.
    /// </summary>
    internal void ResetPanel() {
      this.ParentListBox.ClearDataSourceEnumeratorWrapper();

      this.ViewportHeight = 0;
      this.ViewportWidth = 0;
      // Notice that we are settings the values directly rather than calling because we don't want the scroll info to be invalidated.
      this.VerticalOffset = 0;
      this.HorizontalOffset = 0;

      this.LayoutManager.Reset();

      this.Children.Clear();
      this.ClearRecycleQueues();

      this.SelectionAndFocusManager.ClearDataPathToSelectAndFocus();

      this.Refresh();
    }

    /// <summary>
    /// Moves the enumerator to a target path, sets the offset without animation, then launches a
    /// transition whose direction matches where the target lies. Without navigation info the
    /// enumerator lands on the target itself and the item is placed at the bring-into-view position
    /// even if already visible; with navigation info the target also becomes the pending selection,
    /// applied when the transition completes.
    /// </summary>
    internal void JumpToPath( DataPath targetDataPath, NavigationInfo navigationInfo, GroupTarget groupTarget, bool isScrollingSensitive ) {
      TransitionAnimation scrollingAnimation = this.GetScrollingAnimationFromTargetDataPath( targetDataPath, groupTarget );
      bool selectOperation = false;

      if( navigationInfo == null ) {
        // Key.A has no case in the switch below, so the jump offset stays 0.
        navigationInfo = NavigationInfo.GetNavigationInfoFromKey( Key.A );
        // We want to bring the item at the exact position BringIntoViewOffset whether or not it was already in view.
        navigationInfo.ForcedBringIntoView = true;
      }
      else {
        // Subscribing here makes the selection wait until the scrolling transition finishes.
        scrollingAnimation.Completed += OnScrollingAnimationCompleted;
        selectOperation = true;
      }

      // We re calculate the data path in case the one we are jumping to is a GroupDataItem. BringItemIntoView() is called on the first item child even if it's a group dataItem. We need to bring into view the inner item.
      long delta = 0;
      switch( navigationInfo.Key ) {
        case Key.Down:
          delta = 1;
          break;
        case Key.Up:
          delta = -1;
          break;
        case Key.PageDown: {
            // Page keys move by the whole number of descriptions in view, at least one; for
            // example 4.6 becomes 4.
            delta = (int)Math.Max( this.ItemsInViewport, 1 );
            break;
          }
        case Key.PageUp: {
            delta = -(int)Math.Max( this.ItemsInViewport, 1 );
            break;
          }
        // case Key.Left, Key.Right are fine at their initialized value 0.
      }

      Size currentViewport = this.ViewportSizeInPixels;

      DataPath targetPath = targetDataPath;

      // Sets the enumerator to the desired position, which also loads the DataPath associated with it, if required.
      if( this.EnumeratorHelper.JumpMoveAndFetch( targetDataPath, delta ) ) {
        targetPath = this.EnumeratorHelper.CurrentDataPath;
        double newIndex = this.EnumeratorHelper.CurrentIndex;
        PositioningFunctionBase positioningFunction = this.PositioningFunction;

        // The offset is refined only for callers sensitive to scrolling and for positioning
        // functions that can measure offsets between positions; otherwise the enumerator's whole
        // index is used.
        bool isOffsetCachingRequired = isScrollingSensitive && positioningFunction != null && positioningFunction.IsScrollOffsetDifferenceBetweenPositionsSupported;
        if( isOffsetCachingRequired ) {
          // If being brought into view, treeviewItems will be measured and will trigger expansions. We don't want the scroll offset to be incorrect after what we're doing here.
          // Take the correct datapath before measuring.
          DataPath itemDataPath = targetPath.LastChild.IsLoaded ? targetPath : targetDataPath;
          // The direction compares the target with the first fully visible path; a zero or unknown
          // direction counts as backward.
          bool forwardScrolling = this.GetTargetDataPathDirectionFromCurrentPosition( itemDataPath, groupTarget ).GetValueOrDefault() > 0;

          Size stickyHeaderSize = this.LayoutManager.GetStickyHeaderSize();
          Size itemContainerSize = this.ParentListBox.GetContainerFactory( ConfigurationType.Item ).PrepareSize;

          // A layout pass is simulated with the item placed first at fraction 0, to learn how far
          // it is from the bring-into-view position.
          positioningFunction.UpdateEffectiveViewportSizeInPixels( currentViewport );
          positioningFunction.PrepareLayoutPass( 0, itemContainerSize, stickyHeaderSize );

          Point newContainerPosition;
          double proportionInside;
          int containerZIndex;
          double containerRotation;
          positioningFunction.PlaceContainerForward( itemContainerSize, false, out newContainerPosition, out proportionInside, out containerZIndex, out containerRotation );

          double scrollOffsetToBeInBringIntoViewPosition = this.GetScrollOffsetToBeInBringIntoViewPosition( newContainerPosition, itemContainerSize, stickyHeaderSize, currentViewport, forwardScrolling );

          if( !LayoutUtils.AreClose( scrollOffsetToBeInBringIntoViewPosition, 0 ) ) {
            // The enumerator moves by whole items and the remaining fraction is added to the
            // offset. For example, 2.3 moves it by 2 and adds 0.3.
            long enumeratorMoveValue = (long)Math.Floor( scrollOffsetToBeInBringIntoViewPosition );
            // A negative offset such as −1.4 gives a floor of −2, and 0.6 is added back to the
            // index.
            this.EnumeratorHelper.Move( enumeratorMoveValue, forceMove: true );
            newIndex = this.EnumeratorHelper.CurrentIndex + scrollOffsetToBeInBringIntoViewPosition - enumeratorMoveValue;
          }
        }

        // The index becomes the panel offset directly, and the transition launched below lays out
        // the viewport from it.
        this.ForceItemOffset( newIndex );
      }

      if( selectOperation ) {
        this.SelectionAndFocusManager.SetSelectedDataPath( targetPath );
      }
      this.LayoutManager.LaunchTransition( scrollingAnimation, currentViewport, null );
    }

    /// <summary>
    /// Accepts a DataPath or a raw item; a raw item is converted through the data source, which is
    /// refused with NotSupportedException when its primary keys are volatile. Only a mapped
    /// container or the focused container can be returned.
    /// </summary>
    internal DependencyObject GetContainerFromItem( object item ) {
      DataPath dataPathItem = item as DataPath;
      if( dataPathItem == null ) {
        DataSourceWrapper dataSources = this.ParentListBox.DataSourceWrapper;
        if( dataSources.IsPrimaryKeyVolatile ) {
          throw new NotSupportedException( "Unable to retrieve the container from the specified item for the current data source." );
        }

        dataPathItem = dataSources.CreateDataPathForObject( item );
      }

      if( dataPathItem == null ) {
        throw new ListBoxInternalException( "Unable to create DataPath for item for GetContainerFromItem." );
      }

      return this.LayoutManager.GetContainerFromPath( dataPathItem );
    }

    /// <summary>
    /// Converts the item the same way as GetContainerFromItem and jumps to it with a forced
    /// bring-into-view, without selecting it.
    /// </summary>
    internal void BringItemIntoView( object item ) {
      DataPath dataPathItem = item as DataPath;
      if( dataPathItem == null ) {
        DataSourceWrapper dataSources = this.ParentListBox.DataSourceWrapper;
        if( dataSources.IsPrimaryKeyVolatile ) {
          throw new NotSupportedException( "Unable to bring the item into view for the current data source." );
        }

        dataPathItem = dataSources.CreateDataPathForObject( item );
      }
      if( dataPathItem == null ) {
        throw new ListBoxInternalException( "Unable to create DataPath for item for BringItemIntoView." );
      }

      this.JumpToPath( dataPathItem, null, GroupTarget.None, false );
    }

    /// <summary>
    /// Arrow and page keys share MoveUpDownLeftRight; Home and End use MoveEndOrHome.
    /// </summary>
    private void HandleKeyUp() {
      NavigationInfo navigationInfo = NavigationInfo.GetNavigationInfoFromKey( Key.Up );

      this.MoveUpDownLeftRight( navigationInfo );
    }

    private void HandleKeyDown() {
      NavigationInfo navigationInfo = NavigationInfo.GetNavigationInfoFromKey( Key.Down );

      this.MoveUpDownLeftRight( navigationInfo );
    }

    private void HandleKeyLeft() {
      NavigationInfo navigationInfo = NavigationInfo.GetNavigationInfoFromKey( Key.Left );

      this.MoveUpDownLeftRight( navigationInfo );
    }

    private void HandleKeyRight() {
      NavigationInfo navigationInfo = NavigationInfo.GetNavigationInfoFromKey( Key.Right );

      this.MoveUpDownLeftRight( navigationInfo );
    }

    private void HandleKeyHome() {
      NavigationInfo navigationInfo = NavigationInfo.GetNavigationInfoFromKey( Key.Home );

      this.MoveEndOrHome( navigationInfo );
    }

    private void HandleKeyEnd() {
      NavigationInfo navigationInfo = NavigationInfo.GetNavigationInfoFromKey( Key.End );

      this.MoveEndOrHome( navigationInfo );
    }

    private void HandleKeyPageUp() {
      NavigationInfo navigationInfo = NavigationInfo.GetNavigationInfoFromKey( Key.PageUp );

      this.MoveUpDownLeftRight( navigationInfo );
    }

    private void HandleKeyPageDown() {
      NavigationInfo navigationInfo = NavigationInfo.GetNavigationInfoFromKey( Key.PageDown );

      this.MoveUpDownLeftRight( navigationInfo );
    }

    /// <summary>
    /// Returns null when the current container is not even partly visible, so the caller scrolls
    /// instead. Page keys go to the first or last fully visible path, other keys to the adjacent
    /// selectable container.
    /// </summary>
    private DataPath GetDataPathAccordingToNavigationInfo( DataPath currentPath, NavigationInfo navigationInfo ) {
      ListBoxContainer currentContainer = this.LayoutManager.GetContainerFromPath( currentPath );

      if( this.LayoutManager.IsContainerOutOfViewport( currentContainer, true ) ) {
        return null;
      }

      if( navigationInfo.IsPageScrolling ) {
        return this.LayoutManager.GetFirstOrLastFullyVisibleDataPathForCurrentDataPath( currentPath, navigationInfo );
      }

      return this.LayoutManager.GetNextOrPreviousDataPathForCurrentDataPath( currentPath, navigationInfo );
    }

    /// <summary>
    /// One-shot handler that unsubscribes itself and finishes the navigation only when the focused
    /// or current path is the same as when the scroll started, so focus moved meanwhile is kept.
    /// </summary>
    private void OnNavigationScrollManagerScrollCompleted( object sender, ScrollCompletedEventArgs e ) {
      m_scrollManagerCompletedRegistered = false;
      this.ScrollManager.ScrollCompleted -= this.OnNavigationScrollManagerScrollCompleted;

      DataPath initialSelectedDataPath = m_scrollStartSelectedDataPath;
      DataPath currentSelectedDataPath = this.SelectionAndFocusManager.GetFocusedOrCurrentDataPath();

      if( ( ( initialSelectedDataPath != null ) && ( initialSelectedDataPath.Equals( currentSelectedDataPath ) ) ) || ( ( initialSelectedDataPath == null ) && ( currentSelectedDataPath == null ) ) ) {
        this.SelectionAndFocusManager.BeginFocusOrSelectContainerAfterScrollForcedForNavigation( e.NavigationAction != null ? e.NavigationAction.NavigationInfo : null );
      }

      m_scrollStartSelectedDataPath = null;
    }

    /// <summary>
    /// Handles arrow and page keys. If the focused item has no realized container, or a scroll
    /// other than a bring-into-view runs, the key only extends the scroll. Otherwise the old
    /// container loses its selection and focus cue, a visible target is focused directly and a
    /// scroll is forced when it is not.
    /// </summary>
    private void MoveUpDownLeftRight( NavigationInfo navigationInfo ) {
      DataPath currentOrFocusedPath = this.SelectionAndFocusManager.GetFocusedOrCurrentDataPath();
      if( currentOrFocusedPath == null ) {
        // This happens if the DataPath associated with the item was disconnected from the data source (i.e., after removing the item from an ObservableCollection).
        return;
      }

      ListBox parentListBox = this.ParentListBox;
      double scrollManagerTargetIndex = this.ScrollManager.TargetIndex;
      ListBoxContainer currentOrFocusedPathContainer = this.LayoutManager.GetContainerFromPath( currentOrFocusedPath, true );

      bool fromBringContainerCompletelyIntoView = ( ( this.ScrollManager.ActiveNavigationAction != null ) && ( this.ScrollManager.ActiveNavigationAction is BringContainerCompletelyIntoViewNavigationAction ) );
      bool isScrollManagerActiveOutsideNavigation = ( ( currentOrFocusedPathContainer == null ) || ( this.ScrollManager.IsScrollManagerActive && !fromBringContainerCompletelyIntoView ) );

      if( isScrollManagerActiveOutsideNavigation ) {
        this.ProcessUpDownLeftRightForNonRealizedContainerOrWhileScrolling( scrollManagerTargetIndex, navigationInfo );

        return;
      }

      // At this point, the container is either in the viewport or out of the viewport but completely realized.
      if( fromBringContainerCompletelyIntoView ) {
        // While a bring-into-view scroll runs, navigation continues from the path being brought in
        // rather than from the focused one.
        var navigationAction = this.ScrollManager.ActiveNavigationAction as BringContainerCompletelyIntoViewNavigationAction;
        currentOrFocusedPath = navigationAction.TargetDataPath;
        currentOrFocusedPathContainer = this.LayoutManager.GetContainerFromPath( currentOrFocusedPath, true );
      }

      // Outside Multiple selection mode the old container is unselected unless Ctrl is held, and
      // in that mode it always loses the visual focus cue.
      if( ( currentOrFocusedPathContainer != null ) && parentListBox.SelectionMode != System.Windows.Controls.SelectionMode.Multiple ) {
        if( !navigationInfo.IsCtrlDown ) {
          currentOrFocusedPathContainer.SetIsSelectedInternal( false );
        }
        currentOrFocusedPathContainer.IsVisuallyFocused = false;
      }

      bool contained = this.SelectAndFocusOrScrollToDataPathAccordingToNavigationInfo( currentOrFocusedPath, navigationInfo );
      if( contained ) {
        return;
      }

      this.ForceScrollToBringContainerIntoViewAndProcessNavigation( currentOrFocusedPathContainer, navigationInfo );
    }

    /// <summary>
    /// A container parked at the out-of-view coordinate is reached by jumping to its path with a
    /// forced bring-into-view. Otherwise the scroll target for the key is computed: when the
    /// ScrollManager already targets it, focus moves now and outside Multiple mode the container
    /// regains its focus cue and, without Ctrl, its selection; else a scroll starts and focus
    /// follows on completion.
    /// </summary>
    private void ForceScrollToBringContainerIntoViewAndProcessNavigation( ListBoxContainer currentOrFocusedPathContainer, NavigationInfo navigationInfo ) {
      // Bring the item into view now.
      if( currentOrFocusedPathContainer != null ) {
        if( ( currentOrFocusedPathContainer.Translation.Y == OutOfViewOffset ) || ( currentOrFocusedPathContainer.Translation.X == OutOfViewOffset ) ) {
          navigationInfo.ForcedBringIntoView = true;
          this.JumpToPath( currentOrFocusedPathContainer.DataPath, navigationInfo, GroupTarget.None, true );

          return;
        }
      }

      double scrollManagerTargetIndex = this.ScrollManager.TargetIndex;
      ScrollToIndexNavigationAction scrollNavigationAction = new ScrollToIndexNavigationAction( scrollManagerTargetIndex, this, navigationInfo );
      double scrollTargetIndex = scrollNavigationAction.CalculateTargetScrollIndex();

      if( scrollManagerTargetIndex == scrollTargetIndex ) {
        // Scrollmanager already at target scroll index, give focus right away.
        this.SelectionAndFocusManager.FocusOrSelectContainerAfterScrollForcedForNavigation( navigationInfo );

        if( currentOrFocusedPathContainer != null ) {
          // Parent control allows container item selection and currentOrFocusedPathContainer is not null so select that next container.
          if( this.ParentListBox.SelectionMode != System.Windows.Controls.SelectionMode.Multiple ) {
            if( !navigationInfo.IsCtrlDown ) {
              currentOrFocusedPathContainer.SetIsSelectedInternal( true );
            }
            currentOrFocusedPathContainer.IsVisuallyFocused = true;
          }
        }
      }
      else {
        this.StartScrollingAnimation( scrollTargetIndex, navigationInfo.IsPageScrolling, scrollNavigationAction );
      }
    }

    /// <summary>
    /// A negative direction scrolls up and a positive one down; zero or an unknown direction uses a
    /// loading transition.
    /// </summary>
    private TransitionAnimation GetScrollingAnimationFromTargetDataPath( DataPath targetDataPath, GroupTarget groupTarget ) {
      int delta = this.GetTargetDataPathDirectionFromCurrentPosition( targetDataPath, groupTarget ).GetValueOrDefault();

      if( delta < 0 ) {
        return this.CreateScrollingUpTransitionAnimation();
      }
      else if( delta > 0 ) {
        return this.CreateScrollingDownTransitionAnimation();
      }
      else {
        return new LoadingTransitionAnimation( this.ParentListBox.AnimationSettings );
      }
    }

    /// <summary>
    /// Compares the target with the first fully visible path through the data helper, falling back
    /// to the enumerator's current path when nothing is fully visible. An unloaded target gives −1
    /// or 1 only when the group target places it above the first or under the last item and null
    /// otherwise; an unloaded reference path also gives null.
    /// </summary>
    private int? GetTargetDataPathDirectionFromCurrentPosition( DataPath targetDataPath, GroupTarget groupTarget ) {
      if( targetDataPath == null ) {
        return null;
      }

      if( !targetDataPath.LastChild.IsLoaded ) {
        if( groupTarget == GroupTarget.AboveFirst ) {
          return -1;
        }
        else if( groupTarget == GroupTarget.UnderLast ) {
          return 1;
        }
        return null;
      }

      DataPath firstFullyVisibleDataPath = this.LayoutManager.GetFirstFullyVisibleDataPath();
      if( firstFullyVisibleDataPath == null ) {
        firstFullyVisibleDataPath = this.EnumeratorHelper.CurrentDataPath;
      }

      if( !firstFullyVisibleDataPath.LastChild.IsLoaded ) {
        return null;
      }

      return this.ParentListBox.DataSourceWrapper.DataHelper.Compare( targetDataPath, firstFullyVisibleDataPath );
    }

    /// <summary>
    /// One-shot handler that applies the selection set by JumpToPath through a dispatcher call once
    /// the scrolling transition ends.
    /// </summary>
    private void OnScrollingAnimationCompleted( object sender, TransitionAnimationEventArgs e ) {
      var transition = sender as TransitionAnimation;
      transition.Completed -= this.OnScrollingAnimationCompleted;

      this.SelectionAndFocusManager.BeginSelectAndFocusDataPath();
    }

    /// <summary>
    /// Returns true when navigation was handled here, either by focusing a visible target or by
    /// starting a scroll that brings it in. It returns false when the target is unloaded, has no
    /// container, or needs no scroll to be brought into view, and the caller then forces a scroll.
    /// Selection follows navigation unless Ctrl is held without Shift.
    /// </summary>
    private bool SelectAndFocusOrScrollToDataPathAccordingToNavigationInfo( DataPath currentOrFocusedPath, NavigationInfo navigationInfo ) {
      bool isShiftDown = ( Keyboard.Modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift;
      bool isCtrlDown = navigationInfo.IsCtrlDown;
      DataPath nextOrPreviousPath = this.GetDataPathAccordingToNavigationInfo( currentOrFocusedPath, navigationInfo );

      ListBoxContainer newContainer = null;

      if( ( nextOrPreviousPath != null ) && nextOrPreviousPath.LastChild.IsLoaded ) {
        this.SelectionAndFocusManager.ClearDataPathToSelectAndFocus();
        // The target becomes the ListBox's current path even if focusing its container fails
        // below.
        this.ParentListBox.CurrentDataPath = nextOrPreviousPath;

        // Some containers may be null (out of view).
        newContainer = this.LayoutManager.GetContainerFromPath( nextOrPreviousPath, true );

        if( newContainer != null ) {

          if( this.LayoutManager.IsContainerOutOfViewport( newContainer ) ) {
            bool contained = this.LayoutManager.BringContainerCompletlyIntoView( newContainer, navigationInfo );

            if( contained ) {
              return true;
            }

            // Bring into view was used, we want to navigate to that container however.
            newContainer = null;
          }

          // Bring was not used,we should now have a valid container in view.
          if( newContainer != null ) {
            if( !isCtrlDown || isShiftDown ) {
              this.ParentListBox.UpdateSelection( newContainer, SelectionAction.Navigation );
            }

            newContainer.Focus();
            // Focus moved, so containers waiting because they held focus may be eligible now.
            this.ProcessRecyclingWaitingList();

            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// The scroll is extended only when the new target lies further in the key's direction than the
    /// current target; otherwise the running navigation action adopts the latest key, so the focus
    /// applied after the scroll matches it.
    /// </summary>
    private void ProcessUpDownLeftRightForNonRealizedContainerOrWhileScrolling( double scrollManagerTargetIndex, NavigationInfo navigationInfo ) {
      ScrollToIndexNavigationAction scrollNavigationAction = new ScrollToIndexNavigationAction( scrollManagerTargetIndex, this, navigationInfo );
      double scrollTargetIndex = scrollNavigationAction.CalculateTargetScrollIndex();
      bool isForwardScrolling = navigationInfo.IsForwardScrolling;

      if( ( isForwardScrolling && scrollTargetIndex > scrollManagerTargetIndex ) || ( !isForwardScrolling && scrollTargetIndex < scrollManagerTargetIndex ) ) {
        this.StartScrollingAnimation( scrollTargetIndex, navigationInfo.IsPageScrolling, scrollNavigationAction );
      }
      else {
        if( this.ScrollManager.ActiveNavigationAction != null ) {
          this.ScrollManager.ActiveNavigationAction.NavigationInfo = navigationInfo;
        }
      }
    }

    /// <summary>
    /// End scrolls while the current target is before the computed one and Home while the target is
    /// not 0. Once there, the last or first fully visible item is selected and focused.
    /// </summary>
    private void MoveEndOrHome( NavigationInfo navigationInfo ) {
      MoveEndOrHomeNavigationAction scrollNavigationAction = new MoveEndOrHomeNavigationAction( this, navigationInfo );
      double scrollTargetIndex = scrollNavigationAction.CalculateTargetScrollIndex();
      double currentTargetIndex = this.ScrollManager.TargetIndex;
      bool scrollingDirectionNeededButNotReached = navigationInfo.IsForwardScrolling ? currentTargetIndex < scrollTargetIndex : currentTargetIndex != 0;

      if( scrollingDirectionNeededButNotReached ) {
        this.StartScrollingAnimation( scrollTargetIndex, navigationInfo.IsPageScrolling, scrollNavigationAction );
      }
      else {
        this.SelectionAndFocusManager.ClearDataPathToSelectAndFocus();

        DataPath containerDataPath = null;

        if( navigationInfo.IsForwardScrolling ) {
          containerDataPath = this.LayoutManager.GetLastFullyVisibleDataPath();
        }
        else {
          containerDataPath = this.LayoutManager.GetFirstFullyVisibleDataPath();
        }

        if( containerDataPath == null ) {
          return;
        }

        ListBoxContainer containerToSelect = this.LayoutManager.GetContainerFromPath( containerDataPath );

        bool isShiftDown = ( Keyboard.Modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift;
        bool isCtrlDown = navigationInfo.IsCtrlDown;
        // Selection follows the move unless Ctrl is held without Shift.
        if( !isCtrlDown || ( isCtrlDown && isShiftDown ) ) {
          this.ParentListBox.UpdateSelection( containerToSelect, SelectionAction.Navigation );
        }

        if( containerToSelect != null ) {
          containerToSelect.Focus();
          this.ProcessRecyclingWaitingList();
        }
      }
    }

    /// <summary>
    /// Page moves use the page-scrolling animation settings and other moves the line-scrolling
    /// ones. The first call of a scroll records the focused or current path and subscribes the
    /// completion handler; later calls before completion only retarget the ScrollManager.
    /// </summary>
    private void StartScrollingAnimation( double targetIndex, bool isPageScrolling, PanelNavigationActionBase navigationAction ) {
      ListBox parentListBox = this.ParentListBox;
      int animationDuration = 0;
      IEasingFunction animationEasingFunction = null;

      if( isPageScrolling ) {
        animationDuration = parentListBox.AnimationSettings.GetPageScrollingDuration();
        animationEasingFunction = parentListBox.AnimationSettings.GetPageScrollingEasingFunction();
      }
      else {
        animationDuration = parentListBox.AnimationSettings.GetLineScrollingDuration();
        animationEasingFunction = parentListBox.AnimationSettings.GetLineScrollingEasingFunction();
      }

      if( !m_scrollManagerCompletedRegistered ) {
        m_scrollStartSelectedDataPath = this.SelectionAndFocusManager.GetFocusedOrCurrentDataPath();
        this.ScrollManager.ScrollCompleted += OnNavigationScrollManagerScrollCompleted;
        m_scrollManagerCompletedRegistered = true;
      }

      this.ScrollManager.ScrollToIndex( targetIndex, animationDuration, animationEasingFunction, navigationAction );
    }

    /// <summary>
    /// Share of an item slot a group header takes, as reported by the positioning function; 0
    /// without one.
    /// </summary>
    private double GetGroupHeaderProportion() {
      if( this.PositioningFunction != null ) {
        double groupHeaderProportion = this.PositioningFunction.GetGroupHeaderProportion();

        return groupHeaderProportion;
      }

      return 0;
    }

    #endregion

    #region IScrollInfo Members

    bool IScrollInfo.CanHorizontallyScroll {
      get {
        return this.CanHorizontallyScroll;
      }
      set {
        this.CanHorizontallyScroll = value;
      }
    }

    bool IScrollInfo.CanVerticallyScroll {
      get {
        return this.CanVerticallyScroll;
      }
      set {
        this.CanVerticallyScroll = value;
      }
    }

    double IScrollInfo.ExtentHeight {
      get {
        return this.ExtentHeight;
      }
    }

    double IScrollInfo.ExtentWidth {
      get {
        return this.ExtentWidth;
      }
    }

    double IScrollInfo.HorizontalOffset {
      get {
        return this.HorizontalOffset;
      }
    }

    /// <summary>
    /// The IScrollInfo members forward to the internal methods of the same name, so the
    /// ScrollViewer and internal callers share one implementation.
    /// </summary>
    void IScrollInfo.LineDown() {
      this.LineDown();
    }

    void IScrollInfo.LineLeft() {
      this.LineLeft();
    }

    void IScrollInfo.LineRight() {
      this.LineRight();
    }

    void IScrollInfo.LineUp() {
      this.LineUp();
    }

    System.Windows.Rect IScrollInfo.MakeVisible( UIElement visual, System.Windows.Rect rectangle ) {
      return this.MakeVisible( visual, rectangle );
    }

    void IScrollInfo.MouseWheelDown() {
      this.MouseWheelDown();
    }

    void IScrollInfo.MouseWheelLeft() {
      this.MouseWheelLeft();
    }

    void IScrollInfo.MouseWheelRight() {
      this.MouseWheelRight();
    }

    void IScrollInfo.MouseWheelUp() {
      this.MouseWheelUp();
    }

    void IScrollInfo.PageDown() {
      this.PageDown();
    }

    void IScrollInfo.PageLeft() {
      this.PageLeft();
    }

    void IScrollInfo.PageRight() {
      this.PageRight();
    }

    void IScrollInfo.PageUp() {
      this.PageUp();
    }

    ScrollViewer IScrollInfo.ScrollOwner {
      get {
        return this.ScrollOwner;
      }
      set {
        this.ScrollOwner = value;
      }
    }

    /// <summary>
    /// Offsets set by the ScrollViewer, such as from the thumb, are animated and may be deferred
    /// while the thumb is dragged.
    /// </summary>
    private void SetScrollInfoOffset( double offset, bool vertical ) {
      if( vertical ) {
        this.SetVerticalOffset( offset, fromIScrollInfoLineOrPageOperation: false, animate: true );
      }
      else {
        this.SetHorizontalOffset( offset, fromIScrollInfoLineOrPageOperation: false, animate: true );
      }
    }

    void IScrollInfo.SetHorizontalOffset( double offset ) {
      SetScrollInfoOffset( offset, false );
    }

    void IScrollInfo.SetVerticalOffset( double offset ) {
      SetScrollInfoOffset( offset, true );
    }

    double IScrollInfo.VerticalOffset {
      get {
        return this.VerticalOffset;
      }
    }

    double IScrollInfo.ViewportHeight {
      get {
        return this.ViewportHeight;
      }
    }

    double IScrollInfo.ViewportWidth {
      get {
        return this.ViewportWidth;
      }
    }

    /// <summary>
    /// Arguments are size, forward and vertical: LineDown moves one item forward on the vertical
    /// axis, LineLeft one item backward on the horizontal axis.
    /// </summary>
    internal void LineDown() {
      this.SetOffset( LineSize, true, true );
    }

    internal void LineLeft() {
      this.SetOffset( LineSize, false, false );
    }

    internal void LineRight() {
      this.SetOffset( LineSize, true, false );
    }

    internal void LineUp() {
      this.SetOffset( LineSize, false, true );
    }

    internal void MouseWheelDown() {
      this.SetOffset( WheelSize, true, true );
    }
    internal void MouseWheelLeft() {
      this.SetOffset( WheelSize, false, false );
    }
    internal void MouseWheelRight() {
      this.SetOffset( WheelSize, true, false );
    }
    internal void MouseWheelUp() {
      this.SetOffset( WheelSize, false, true );
    }
    /// <summary>
    /// A page is the item proportion laid out in the last pass, for example 7.5 items.
    /// </summary>
    internal void PageDown() {
      this.SetOffset( m_itemsInViewport, true, true );
    }
    internal void PageLeft() {
      this.SetOffset( m_itemsInViewport, false, false );
    }
    internal void PageRight() {
      this.SetOffset( m_itemsInViewport, true, false );
    }
    internal void PageUp() {
      this.SetOffset( m_itemsInViewport, false, true );
    }

    /// <summary>
    /// Moves relative to the ScrollManager's target rather than the current offset, so repeated
    /// keys during an animation add up. When a sticky header shows and the current item starts a
    /// group, the header's share of a slot is taken from a forward jump and added to a backward
    /// one; a jump of 1 with a share of 0.4 becomes 0.6 forward or −1.4 backward.
    /// </summary>
    internal void SetOffset( double jumpSize, bool jumpForward, bool verticalOffset ) {
      double delta = jumpSize;

      // If last/first item of the group is in the viewport, we need to remove its portion to have a correct scroll since the group is not in the panel's virtualized content.
      if( ( this.LayoutManager.StickyHeader != null ) && this.IsCurrentDataPathAGroupBreak() ) {
        if( jumpForward ) {
          delta -= this.GetGroupHeaderProportion();
        }
        else {
          delta += this.GetGroupHeaderProportion();
        }
      }

      if( !jumpForward ) {
        delta *= -1;
      }
      if( verticalOffset ) {
        this.SetVerticalOffset( this.ScrollManager.TargetIndex + delta, fromIScrollInfoLineOrPageOperation: true, animate: true );
      }
      else {
        this.SetHorizontalOffset( this.ScrollManager.TargetIndex + delta, fromIScrollInfoLineOrPageOperation: true, animate: true );
      }
    }

    /// <summary>
    /// Clamps the offset between 0 and extent minus viewport, applying the lower bound last so a
    /// viewport larger than the extent gives 0; extent 100, viewport 12.5 and request 95 give 87.5.
    /// An unchanged offset is ignored, other values are rounded to an item by the ScrollManager and
    /// scrolled to with the thumb animation settings unless animate is false.
    /// </summary>
    internal void SetHorizontalOffset( double offset, bool fromIScrollInfoLineOrPageOperation = false, bool animate = true ) {
      if( IsDeferredScrollingEnabled( fromIScrollInfoLineOrPageOperation, vertical: false ) ) {
        SetDeferredOffset( offset, false );
        return;
      }

      m_forceInvalidateIScrollInfo = fromIScrollInfoLineOrPageOperation;

      // See PanelBase.SetVerticalOffset()
      offset = Math.Min( this.ExtentWidth - this.ViewportWidth, offset );
      offset = Math.Max( 0, offset );
      if( this.HorizontalOffset == offset ) {
        return;
      }

      // start anim to new offset
      offset = this.ScrollManager.RoundIndexToClosestItem( offset );

      int animationDuration = 0;
      IEasingFunction animationEasingFunction = null;
      if( animate ) {
        ListBoxAnimationSettings animationSettings = this.ParentListBox.AnimationSettings;
        animationDuration = animationSettings.GetThumbScrollingDuration();
        animationEasingFunction = animationSettings.GetThumbScrollingEasingFunction();
      }
      this.ScrollManager.ScrollToIndex( offset, animationDuration, animationEasingFunction, null );
    }

    /// <summary>
    /// The base class applies a horizontal offset through the vertical path.
    /// </summary>
    internal virtual void SetHorizontalOffsetCore( double offset ) {
      this.SetVerticalOffsetCore( offset );
    }

    /// <summary>
    /// Jumps the ScrollManager from the current horizontal offset to the new one without animation
    /// and stores the offset as given.
    /// </summary>
    internal virtual void ForceHorizontalOffset( double offset ) {
      this.ScrollManager.ForceScrollIndex( this.HorizontalOffset, offset );
      this.HorizontalOffset = offset;
      this.InvalidateScrollInfo();
    }

    /// <summary>
    /// Same steps as SetHorizontalOffset on the vertical axis; while the thumb is dragged in
    /// continuous mode the value is only stored for later.
    /// </summary>
    internal void SetVerticalOffset( double offset, bool fromIScrollInfoLineOrPageOperation = false, bool animate = true ) {
      if( IsDeferredScrollingEnabled( fromIScrollInfoLineOrPageOperation, vertical: true ) ) {
        SetDeferredOffset( offset, true );
        return;
      }

      m_forceInvalidateIScrollInfo = fromIScrollInfoLineOrPageOperation;

      // If the viewport is bigger than (ItemsCount - the number of container the itemssource represents (a group counts for one on the viewport)) exactly at the bottom, the created virtual layout can be bigger than the actual one since the last item must not be at the bottom (so added height)
      // This can occur, e.g., when multiple groups are on screen and the startIndex is greater than the height created by the groups (They count as one and are not even in the panel's virtualized content.
      offset = Math.Min( this.ExtentHeight - this.ViewportHeight, offset );
      offset = Math.Max( 0, offset );
      if( this.VerticalOffset == offset ) {
        return;
      }

      // start anim to new offset
      offset = this.ScrollManager.RoundIndexToClosestItem( offset );

      int animationDuration = 0;
      IEasingFunction animationEasingFunction = null;
      if( animate ) {
        ListBoxAnimationSettings animationSettings = this.ParentListBox.AnimationSettings;
        animationDuration = animationSettings.GetThumbScrollingDuration();
        animationEasingFunction = animationSettings.GetThumbScrollingEasingFunction();
      }
      this.ScrollManager.ScrollToIndex( offset, animationDuration, animationEasingFunction, null );
    }

    /// <summary>
    /// Applies an offset produced by the ScrollManager: clamps it, moves the enumerator by the
    /// change of its whole part, stores it and rebuilds the viewport at the render size. Going from
    /// 3.2 to 5.7 moves the enumerator by 5 − 3 = 2 and lays out with fraction 0.7.
    /// </summary>
    internal virtual void SetVerticalOffsetCore( double offset ) {
      // See PanelBase.SetVerticalOffset()
      offset = Math.Min( offset, this.ExtentHeight - this.ViewportHeight );
      offset = Math.Max( 0, offset );
      if( offset != this.VerticalOffset ) {
        // Move the enumerator the required delta to align with the specified offset.
        long offsetDelta = (long)offset;
        long verticalOffsetDelta = (long)this.VerticalOffset;
        long enumeratorMoveDelta = offsetDelta - verticalOffsetDelta;

        if( enumeratorMoveDelta != 0 ) {
          this.EnumeratorHelper.Move( enumeratorMoveDelta );
        }

        this.VerticalOffset = offset;

        if( this.ForceInvalidateScrollInfo ) {
          this.InvalidateScrollInfo();
        }

        this.LayoutManager.UpdateViewportContent( this.RenderSize );
      }
    }

    /// <summary>
    /// The stored offset is read back from the ScrollManager's target after the forced jump, so
    /// both hold the same value.
    /// </summary>
    internal virtual void ForceVerticalOffset( double offset ) {
      this.ScrollManager.ForceScrollIndex( this.VerticalOffset, offset );
      this.VerticalOffset = this.ScrollManager.TargetIndex;
      this.InvalidateScrollInfo();
    }

    /// <summary>
    /// Updates extent and viewport from the data source and the measured size, and reports whether
    /// the scroll bars need refreshing. Along the scrolling axis the extent is the item count;
    /// across it extent and viewport are the available pixel size. A refresh is needed when the
    /// item count or the cross size changed, or the pixel size along the scrolling axis changed.
    /// </summary>
    internal static bool ShouldUpdateIScrollInfoFromMeasureOverrideHelper( PanelBase panelBase, Size availableSize, Size currentAvailableSize, Orientation orientation ) {
      bool shouldInvalidateScrollInfo = false;
      DataSourceEnumeratorWrapper sourceEnumerator = panelBase.ParentListBox.DataSourceEnumeratorWrapper;
      long currentIndex = sourceEnumerator.Index;
      double totalItems = sourceEnumerator.ItemCount;

      if( orientation == Orientation.Vertical ) {
        // when asynchronously reading a data source, the item count is unknown at first, so the extent has to be updated once it's known.
        if( panelBase.ExtentHeight != totalItems ) {
          panelBase.ExtentHeight = totalItems;
          shouldInvalidateScrollInfo = true;
        }
        if( panelBase.ExtentWidth != availableSize.Width ) {
          panelBase.ExtentWidth = availableSize.Width;
          shouldInvalidateScrollInfo = true;
        }

        shouldInvalidateScrollInfo |= ( currentAvailableSize.Height != availableSize.Height );
        panelBase.ViewportWidth = panelBase.ExtentWidth;

        // If we are currently scrolling, we should not interfere with the panel's offset, otherwise we may interrupt the scrolling animation for 1 pixel - and its fading if any.
        if( !panelBase.ScrollManager.IsScrollManagerActive ) {
          // Only the whole part of the offset is compared with the index: an offset of 4.6 matches
          // index 4, while index 5 forces the offset to 5.
          if( Math.Floor( panelBase.VerticalOffset ) != currentIndex ) {
            panelBase.ForceVerticalOffset( currentIndex );
          }

          // Fix an exception when removing items from a root collection so compute the offset again.
          if( ( panelBase.VerticalOffset + panelBase.ViewportHeight ) > totalItems ) {
            // SetVerticalOffset clamps to extent minus viewport, which pulls an offset past the
            // end back within the item count.
            panelBase.SetVerticalOffset( currentIndex );
          }
        }
      }
      else {
        if( panelBase.ExtentWidth != totalItems ) {
          panelBase.ExtentWidth = totalItems;
          shouldInvalidateScrollInfo = true;
        }
        if( panelBase.ExtentHeight != availableSize.Height ) {
          panelBase.ExtentHeight = availableSize.Height;
          shouldInvalidateScrollInfo = true;
        }

        shouldInvalidateScrollInfo |= ( currentAvailableSize.Width != availableSize.Width );
        panelBase.ViewportHeight = panelBase.ExtentHeight;

        // If we are currently scrolling, we should not interfere with the panel's offset, otherwise we may interrupt the scrolling animation for 1 pixel - and its fading if any.
        if( !panelBase.ScrollManager.IsScrollManagerActive ) {
          if( Math.Floor( panelBase.HorizontalOffset ) != currentIndex ) {
            panelBase.ForceHorizontalOffset( sourceEnumerator.Index );
          }

          // Fix an exception when removing items from a root collection so compute the offset again.
          if( ( panelBase.HorizontalOffset + panelBase.ViewportWidth ) > totalItems ) {
            panelBase.SetHorizontalOffset( currentIndex );
          }
        }
      }

      return shouldInvalidateScrollInfo;
    }
    #endregion

    #region IWeakEventListener Members

    /// <summary>
    /// A lost mouse capture on the scroll owner is taken as the end of a thumb drag, so deferred
    /// offsets are applied then.
    /// </summary>
    bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e ) {
      bool wasHandled = false;

      if( managerType == typeof( LostMouseCaptureManager ) ) {
        this.UpdateOffsets();
        wasHandled = true;
      }

      return wasHandled;
    }

    /// <summary>
    /// Each deferred offset is applied without animation, horizontal first.
    /// </summary>
    private void UpdateOffsets() {
      double? deferredHorizontalOffset = m_deferredHorizontalOffset;
      double? deferredVerticalOffset = m_deferredVerticalOffset;

      // Nullify before setting offsets to avoid reentrance.
      m_deferredHorizontalOffset = null;
      m_deferredVerticalOffset = null;

      if( deferredHorizontalOffset.HasValue ) {
        SetHorizontalOffset( deferredHorizontalOffset.Value, fromIScrollInfoLineOrPageOperation: false, animate: false );
      }
      if( deferredVerticalOffset.HasValue ) {
        SetVerticalOffset( deferredVerticalOffset.Value, fromIScrollInfoLineOrPageOperation: false, animate: false );
      }
    }

    /// <summary>
    /// Deferral applies only to vertical offsets set directly rather than by a line or page
    /// operation, in the ListBox's continuous scrolling mode, and while the vertical thumb is
    /// dragged.
    /// </summary>
    private bool IsDeferredScrollingEnabled( bool fromIScrollInfoLineOrPageOperation, bool vertical ) {
      if( !vertical ) {
        // Only support vertical thumb
        return false;
      }

      if( fromIScrollInfoLineOrPageOperation ) {
        return false;
      }

      ListBox parentListBox = this.ParentListBox;
      if( ( parentListBox == null ) || ( parentListBox.ItemScrollingBehavior != ScrollingBehavior.ScrollContinuously ) ) {
        return false;
      }

      return IsDraggingThumb( ScrollOwner, vertical );
    }

    private void SetDeferredOffset( double offset, bool vertical ) {
      if( vertical ) {
        m_deferredVerticalOffset = offset;
      }
      else {
        m_deferredHorizontalOffset = offset;
      }
    }

    /// <summary>
    /// Finds the scroll bar and its thumb by part name in the ScrollViewer's visual tree; a missing
    /// part counts as no drag.
    /// </summary>
    private static bool IsDraggingThumb( ScrollViewer scrollViewer, bool vertical ) {
      ScrollBar scrollBar = GetScrollBar( scrollViewer, vertical );

      if( scrollBar == null ) {
        return false;
      }

      Thumb scrollBarThumb = GetScrollBarThumb( scrollBar, vertical );
      if( scrollBarThumb == null ) {
        return false;
      }

      return scrollBarThumb.IsDragging;
    }

    private static ScrollBar GetScrollBar( ScrollViewer scrollViewer, bool vertical ) {
      if( scrollViewer == null ) {
        return null;
      }

      string scrollBarPartName = vertical ? VerticalScrollBarPartName : HorizontalScrollBarPartName;

      return ( from control in PanelBase.GetDescendents( scrollViewer )
               let scrollBar = control as ScrollBar
               where ( scrollBar != null ) && ( scrollBar.Name == scrollBarPartName )
               select scrollBar ).FirstOrDefault();
    }

    private static Thumb GetScrollBarThumb( ScrollBar scrollBar, bool vertical ) {
      if( scrollBar == null ) {
        return null;
      }

      string thumbPartName = vertical ? VerticalThumbPartName : HorizontalThumbPartName;

      return ( from control in PanelBase.GetDescendents( scrollBar )
               let thumb = control as Thumb
               where ( thumb != null ) && ( thumb.Name == thumbPartName )
               select thumb ).FirstOrDefault();
    }

    /// <summary>
    /// Breadth-first walk of the visual tree below root, excluding root; descendants are yielded
    /// level by level as they are dequeued.
    /// </summary>
    private static IEnumerable<DependencyObject> GetDescendents( DependencyObject root ) {
      if( root == null ) {
        yield break;
      }

      Queue<DependencyObject> queue = new Queue<DependencyObject>();
      DependencyObject current = root;

      while( true ) {
        int count = VisualTreeHelper.GetChildrenCount( current );
        for( int i = 0; i < count; i++ ) {
          queue.Enqueue( VisualTreeHelper.GetChild( current, i ) );
        }

        if( queue.Count == 0 ) {
          yield break;
        }

        current = queue.Dequeue();

        yield return current;
      }
    }

    #endregion

    #region ISupportInitialize Members

    internal bool IsInitializing {
      get {
        return m_iSupportInitializeCount > 0;
      }
    }

    /// <summary>
    /// Nested BeginInit calls are counted so BeginInitCore runs on the outermost begin and
    /// EndInitCore on the matching end; an EndInit without a begin is ignored.
    /// </summary>
    void ISupportInitialize.BeginInit() {
      m_iSupportInitializeCount++;
      if( m_iSupportInitializeCount == 1 ) {
        this.BeginInitCore();
      }
    }

    void ISupportInitialize.EndInit() {
      if( m_iSupportInitializeCount == 0 ) {
        return;
      }

      m_iSupportInitializeCount--;

      if( m_iSupportInitializeCount == 0 ) {
        this.EndInitCore();
      }
    }

    internal virtual void BeginInitCore() {
    }
    internal virtual void EndInitCore() {
    }
    #endregion

    /// <summary>
    /// Holds a pending path to select and focus, with the navigation info that asked for it, and
    /// applies it later through the dispatcher once the target is loaded and realized. Each kind of
    /// dispatcher operation is coalesced: while one is queued, further requests add nothing.
    /// </summary>
    internal class PanelSelectionAndFocusManager {
      private PanelBase m_panel;
      private DispatcherOperation m_focusOrSelectContainerAfterScrollForcedForNavigationOperation;
      private DispatcherOperation m_focusOrSelectContainerOperation;
      private DataPath m_focusOrSelectDataPath;
      private NavigationInfo m_focusOrSelectDataPathNavigationInfo;

      public PanelSelectionAndFocusManager( PanelBase parentPanel ) {
        m_panel = parentPanel;
      }

      internal void SetSelectedDataPath( DataPath dataPath ) {
        m_focusOrSelectDataPath = dataPath;
      }

      internal bool HasSelectedDataPath() {
        return ( m_focusOrSelectDataPath != null );
      }

      internal bool IsSelectedDataPath( DataPath dataPath ) {
        return object.Equals( m_focusOrSelectDataPath, dataPath );
      }

      internal void SetSelectedDataPathNavigationInfo( NavigationInfo navigationInfo ) {
        m_focusOrSelectDataPathNavigationInfo = navigationInfo;
      }

      internal void ClearDataPathToSelectAndFocus() {
        m_focusOrSelectDataPath = null;
        m_focusOrSelectDataPathNavigationInfo = null;
      }

      /// <summary>
      /// Focus held by a container of another ListBox is ignored.
      /// </summary>
      internal ListBoxContainer FindFocusedContainer() {
        ListBoxContainer focusedContainer = FocusManager.GetFocusedElement() as ListBoxContainer;

        if( ( focusedContainer != null ) && ( focusedContainer.ParentListBox != m_panel.ParentListBox ) ) {
          return null;
        }

        return focusedContainer;
      }

      /// <summary>
      /// Path of the focused container, or the ListBox's current path when no container of this
      /// ListBox has focus.
      /// </summary>
      internal DataPath GetFocusedOrCurrentDataPath() {
        ListBoxContainer currentOrFocusedPathContainer = this.FindFocusedContainer();

        if( currentOrFocusedPathContainer != null ) {
          return currentOrFocusedPathContainer.DataPath;
        }
        return m_panel.ParentListBox.CurrentDataPath;
      }

      /// <summary>
      /// Queues SelectAndFocusDataPath on the dispatcher unless a call is already queued.
      /// </summary>
      internal void BeginSelectAndFocusDataPath() {
        if( m_focusOrSelectContainerOperation == null ) {
          m_focusOrSelectContainerOperation = m_panel.Dispatcher.BeginInvoke( () => this.SelectAndFocusDataPath() );
        }
      }

      /// <summary>
      /// A pending path that is not loaded yet stays pending for a later call. Otherwise the
      /// request is consumed, and when a container for the path is found, selection follows if
      /// Shift is held or the request came from navigation without Ctrl, and the container takes
      /// focus.
      /// </summary>
      internal void SelectAndFocusDataPath() {
        m_focusOrSelectContainerOperation = null;

        DataPath selectedDataPath = m_focusOrSelectDataPath;
        if( ( selectedDataPath != null ) && !selectedDataPath.LastChild.IsLoaded ) {
          return;
        }

        NavigationInfo navigationInfo = m_focusOrSelectDataPathNavigationInfo;
        this.ClearDataPathToSelectAndFocus();

        if( selectedDataPath != null ) {
          ListBoxContainer newContainer = m_panel.LayoutManager.GetContainerFromPath( selectedDataPath, true );
          if( newContainer != null ) {
            bool isShiftDown = ( Keyboard.Modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift;

            if( isShiftDown || ( ( navigationInfo != null ) && !navigationInfo.IsCtrlDown ) ) {
              m_panel.ParentListBox.UpdateSelection( newContainer, SelectionAction.Navigation );
            }

            newContainer.Focus();
            m_panel.ProcessRecyclingWaitingList();
          }
        }
      }

      internal void BeginFocusOrSelectContainerAfterScrollForcedForNavigation( NavigationInfo navigationInfo ) {
        if( m_focusOrSelectContainerAfterScrollForcedForNavigationOperation == null ) {
          m_focusOrSelectContainerAfterScrollForcedForNavigationOperation = m_panel.Dispatcher.BeginInvoke( new Action<NavigationInfo>( this.FocusOrSelectContainerAfterScrollForcedForNavigation ), navigationInfo );
        }
      }

      /// <summary>
      /// Finishes a navigation after a forced scroll. A forced bring-into-view repeats the
      /// navigation step from the focused or current path. Otherwise the last fully visible item
      /// going forward or the first going backward is chosen, falling back to the last or first
      /// description, and while that path is not loaded the method queues itself again on the
      /// dispatcher.
      /// </summary>
      internal void FocusOrSelectContainerAfterScrollForcedForNavigation( NavigationInfo navigationInfo ) {
        m_focusOrSelectContainerAfterScrollForcedForNavigationOperation = null;
        if( navigationInfo == null ) {
          return;
        }

        if( navigationInfo.ForcedBringIntoView ) {
          DataPath initialPath = this.GetFocusedOrCurrentDataPath();
          bool selectAndFocusOrScrollToDataPathAccordingToNavigationInfo = m_panel.SelectAndFocusOrScrollToDataPathAccordingToNavigationInfo( initialPath, navigationInfo );

          return;
        }

        DataPath firstFullyVisibleDataPath = null;
        firstFullyVisibleDataPath = navigationInfo.IsForwardScrolling ? m_panel.LayoutManager.GetLastFullyVisibleDataPath() : m_panel.LayoutManager.GetFirstFullyVisibleDataPath();

        if( firstFullyVisibleDataPath == null ) {
          int containerDescriptionsCount = m_panel.LayoutManager.ContainerDescriptions.Count;
          if( containerDescriptionsCount == 0 ) {
            return;
          }

          if( navigationInfo.IsForwardScrolling ) {
            firstFullyVisibleDataPath = m_panel.LayoutManager.ContainerDescriptions[ containerDescriptionsCount - 1 ].DataPath;
          }
          else {
            firstFullyVisibleDataPath = m_panel.LayoutManager.ContainerDescriptions[ 0 ].DataPath;
          }
        }

        if( firstFullyVisibleDataPath.LastChild.IsLoaded ) {
          this.ClearDataPathToSelectAndFocus();

          ListBoxContainer containerToSelect = m_panel.LayoutManager.GetContainerFromPath( firstFullyVisibleDataPath, true );
          if( containerToSelect != null ) {
            ListBox parentListBox = m_panel.ParentListBox;

            bool isShiftDown = ( Keyboard.Modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift;
            bool isCtrlDown = navigationInfo.IsCtrlDown;
            // Selection follows unless Ctrl is held without Shift.
            if( !isCtrlDown || ( isCtrlDown && isShiftDown != false ) ) {
              parentListBox.UpdateSelection( containerToSelect, SelectionAction.Navigation );
            }

            parentListBox.CurrentDataPath = firstFullyVisibleDataPath;
            containerToSelect.Focus();
            m_panel.ProcessRecyclingWaitingList();
          }
        }
        else {
          m_focusOrSelectContainerAfterScrollForcedForNavigationOperation = m_panel.Dispatcher.BeginInvoke( new Action<NavigationInfo>( this.FocusOrSelectContainerAfterScrollForcedForNavigation ), navigationInfo );
        }
      }
    }

    /// <summary>
    /// Turns the enumerator's position into container descriptions and applies them to the panel's
    /// containers. It owns the descriptions of the last layout, the path-to-container mapping, the
    /// sticky header, the running transitions and the layout-inhibit counter used by
    /// DeferUpdateViewport.
    /// </summary>
    internal class PanelLayoutManager {
      private PanelBase m_panel;
      private int m_inhibitLayoutCount;
      /// <summary>
      /// True while LaunchTransition rebuilds the viewport; new placements are then not applied to
      /// containers and leaving containers wait instead of being recycled.
      /// </summary>
      private bool m_isUpdatingViewportForTransition;
      private ContainerDescriptionList m_containerDescriptions;
      private ListBoxContainer m_stickyHeader;
      private List<TransitionAnimation> m_transitionAnimations = new List<TransitionAnimation>();
      private Dictionary<DataPath, ListBoxContainer> m_dataPathToContainerMapping = new Dictionary<DataPath, ListBoxContainer>();

      public PanelLayoutManager( PanelBase parentPanel ) {
        m_panel = parentPanel;
      }

      public ListBox ParentListBox {
        get {
          return m_panel.ParentListBox;
        }
      }

      internal ContainerDescriptionList ContainerDescriptions {
        get {
          return m_containerDescriptions;
        }
      }

      internal Dictionary<DataPath, ListBoxContainer> DataPathToContainerMapping {
        get {
          return m_dataPathToContainerMapping;
        }
      }

      internal ListBoxContainer StickyHeader {
        get {
          return m_stickyHeader;
        }
      }

      internal bool IsLayoutInhibited {
        get {
          return m_inhibitLayoutCount > 0;
        }
      }

      /// <summary>
      /// Works on a copy of the mapping because entries are removed while iterating. Each mapped
      /// path with no description in the new layout loses its mapping; its container is recycled at
      /// once, or during a transition parked in the waiting list with its transform refreshed
      /// unless it has focus.
      /// </summary>
      private void RecycleContainersBeforeUpdatingViewportContent() {
        Dictionary<DataPath, ListBoxContainer> dataPathToContainerMapping = new Dictionary<DataPath, ListBoxContainer>( m_dataPathToContainerMapping );

        foreach( KeyValuePair<DataPath, ListBoxContainer> mappedContainer in dataPathToContainerMapping ) {
          DataPath mappedDataPath = mappedContainer.Key;
          ListBoxContainer container = mappedContainer.Value;

          if( m_containerDescriptions[ mappedDataPath ] == null ) {
            this.RemoveDataPathToContainerMapping( mappedDataPath );

            if( !m_isUpdatingViewportForTransition ) {
              m_panel.RecycleContainerAndLayoutOutOfView( container );
            }
            else {
              m_panel.AddContainerToRecyclingWaitingList( container );
              if( !FocusHelper.HasFocus( container ) ) {
                container.UpdateLayoutTransform();
              }
            }
          }
        }
      }

      /// <summary>
      /// Lays out forward from the current item until the positioning function reports the viewport
      /// filled, brings the enumerator back, lays out backward to fill the start, then restores the
      /// enumerator to the current item. Returns null without an enumerator and an empty list when
      /// there are no items. Afterwards the viewport is corrected, the sticky header description is
      /// prepared when headers are sticky, and each description gets its scroll indexes.
      /// </summary>
      private ContainerDescriptionList PrepareViewportContent( Size viewport ) {
        ListBox parentListBox = this.ParentListBox;

        int count = 0;
        int shift = 0;
        ContainerDescriptionList containerDescriptions = new ContainerDescriptionList();
        // Used for cacheSize computation.
        int layoutedItems = 0;

        DataSourceWrapper dataSource = parentListBox.DataSourceWrapper;
        DataSourceEnumeratorWrapper dataSourceEnumerator = parentListBox.DataSourceEnumeratorWrapper;

        // This null check comes before any of the enumerator's members are accessed.
        if( dataSourceEnumerator == null ) {
          return null;
        }

        if( dataSourceEnumerator.IsCachingEnumerator ) {
          // Cache all items if the enumerator is caching enumerator.
          // This case occurs when the Panel is resetted.
          dataSourceEnumerator.SetCacheSize( int.MaxValue );
        }
        if( dataSourceEnumerator.ItemCount == 0 ) {
          return containerDescriptions;
        }

        count = this.LayoutFromCurrentToViewportEnd( viewport, containerDescriptions );
        layoutedItems += count;
        if( count > 0 ) {
          // Moving back by the laid-out count returns the enumerator toward the starting item for
          // the backward pass.
          m_panel.EnumeratorHelper.Move( -count );
        }

        count = this.LayoutFromCurrentToViewportStart( viewport, containerDescriptions );
        layoutedItems += count;

        // The backward pass normally leaves the enumerator count positions before the starting
        // item. It moves forward by count − 1 first and by the last step after the cache size is
        // set, so count 3 moves 2 then 1; if the first move fails it moves by 1 only.
        shift = count; // Number of items to skip from this.EnumeratorHelper.Current
        if( shift > 0 ) {
          int smallerShift = shift - 1;
          bool moveSuccessful = m_panel.EnumeratorHelper.Move( smallerShift );

          if( moveSuccessful ) { // Decrement 'count' by 'smallerShift'
            shift -= smallerShift;
          }
          else { // 'smallerMove' has failed because too close to zero, so compute the offset value from it
            m_panel.EnumeratorHelper.Move( 1 );
            shift = 0;
          }
        }

        if( dataSourceEnumerator.IsCachingEnumerator ) {
          // The cache is unlimited during layout and then sized to four times the laid-out items
          // plus one, so 10 items give 41.
          dataSourceEnumerator.SetCacheSize( ( layoutedItems * 4 ) + 1 );
        }

        if( shift > 0 ) {
          m_panel.EnumeratorHelper.Move( shift );
        }

        // The positioning function may adjust the viewport stored for scroll info from the item
        // proportion in view.
        m_panel.PositioningFunction.CorrectViewportSize( m_panel.m_itemsInViewport, ref m_panel.m_viewport );

        ListBoxContainerConfigurationBase groupHeaderConfiguration = parentListBox.GetContainerFactory( ConfigurationType.GroupHeader );

        if( m_panel.AllowStickyHeaders && groupHeaderConfiguration.IsSticky ) {
          m_panel.PrepareStickyHeaderDescription( containerDescriptions );
        }

        this.UpdateScrollToTopBottomIndexes( containerDescriptions );

        return containerDescriptions;
      }

      /// <summary>
      /// Computes for each description the scroll index at which it would be the top item and the
      /// one at which it would be the bottom item. Descriptions outside the effective viewport
      /// before and after the visible run are counted, items apart from headers, and the partly
      /// visible first and last entries contribute their visible proportions, corrected when a
      /// group header is beside them.
      /// </summary>
      private void UpdateScrollToTopBottomIndexes( ContainerDescriptionList containerDescriptions ) {
        int outOfViewBeforeCount = 0;
        int outOfViewBeforeItemCount = 0;
        int outOfViewAfterCount = 0;
        int outOfViewAfterItemCount = 0;
        int allItemsInListCount = 0;
        bool isInEffectiveViewport = false;

        foreach( ContainerDescription containerDescription in containerDescriptions ) {
          bool currentIsNotGroup = containerDescription.Configuration is ListBoxGroupHeaderConfiguration == false;

          if( containerDescription.ProportionInEffectiveViewport <= 0 ) {
            if( !isInEffectiveViewport ) // Fast precheck.
            {
              ++outOfViewBeforeCount;
              if( currentIsNotGroup ) {
                ++outOfViewBeforeItemCount;
              }
            }
            else {
              ++outOfViewAfterCount;
              if( currentIsNotGroup ) {
                ++outOfViewAfterItemCount;
              }
            }
          }
          else {
            isInEffectiveViewport = true;
          }

          if( currentIsNotGroup ) {
            ++allItemsInListCount;
          }
        }

        //partial proportion of first container:
        double firstContainerProportion = outOfViewBeforeCount < containerDescriptions.Count ? containerDescriptions[ outOfViewBeforeCount ].ProportionInEffectiveViewport : 0; // 0 if no elements.
        double firstContainerEffectiveProportion = firstContainerProportion;
        if( ( outOfViewBeforeCount < containerDescriptions.Count ) && ( containerDescriptions[ outOfViewBeforeCount ].Configuration is ListBoxGroupHeaderConfiguration ) ) {
          // When the first visible entry is a header only part of it is an item slot: with a
          // header share of 0.4 and a visible proportion of 0.5 the effective value is 0.6 + 0.2 =
          // 0.8.
          firstContainerEffectiveProportion = ( 1 - m_panel.GetGroupHeaderProportion() ) + ( m_panel.GetGroupHeaderProportion() * firstContainerProportion );
        }
        else if( ( outOfViewBeforeCount > 0 ) && ( outOfViewBeforeCount <= containerDescriptions.Count ) && ( containerDescriptions[ outOfViewBeforeCount - 1 ].Configuration is ListBoxGroupHeaderConfiguration ) ) // If the first container is not visible, use it to get the proportion.
        {
          firstContainerEffectiveProportion = firstContainerProportion * ( 1 - m_panel.GetGroupHeaderProportion() );
        }

        //partial proportion of last container:
        var firstOutOfViewItemAfterDescription = containerDescriptions[ containerDescriptions.Count - 1 - outOfViewAfterCount ];
        double lastContainerProportion = firstOutOfViewItemAfterDescription.ProportionInEffectiveViewport;
        double lastContainerEffectiveProportion = lastContainerProportion;
        if( ( outOfViewAfterCount > 0 ) && ( containerDescriptions.Count - 1 >= outOfViewAfterCount ) && ( firstOutOfViewItemAfterDescription.Configuration is ListBoxGroupHeaderConfiguration ) ) {
          lastContainerEffectiveProportion = lastContainerProportion * m_panel.GetGroupHeaderProportion();
        }
        else if( ( allItemsInListCount > 1 ) && ( containerDescriptions.Count - 2 >= outOfViewAfterCount ) && ( containerDescriptions[ containerDescriptions.Count - 2 - outOfViewAfterCount ].Configuration is ListBoxGroupHeaderConfiguration ) ) { // If the last container is not visible, use it to get the proportion.
          lastContainerEffectiveProportion = lastContainerProportion * ( 1 - m_panel.GetGroupHeaderProportion() ) + m_panel.GetGroupHeaderProportion();
        }

        double groupOffset = 0.0; // Useful if a group is present but has not data path.
        if( containerDescriptions.ForcedStickyContainerDescription != null ) {
          // With a sticky header the first item's top index is lowered by p / (1 − p) of the
          // header share p, so 0.2 gives 0.25.
          groupOffset = m_panel.GetGroupHeaderProportion() / ( 1.0 - m_panel.GetGroupHeaderProportion() );
        }

        ContainerDescription currentDescription = null;
        int effectiveItemIndex = 0;        // Effective index in the calculation. The container must not be a header and be part of the displayed items.
        bool foundNonGroupHeader = false; // Precheck.

        // Update the scroll index associated with each current container.
        for( int currentDescriptionIndex = 0; currentDescriptionIndex < containerDescriptions.Count; currentDescriptionIndex++ ) {
          currentDescription = containerDescriptions[ currentDescriptionIndex ];

          double currentIndexProportion = ( currentDescriptionIndex == outOfViewBeforeCount ) ? firstContainerEffectiveProportion : firstContainerProportion;
          double lastIndexProportion = ( currentDescriptionIndex == containerDescriptions.Count - 1 - outOfViewAfterCount ) ? lastContainerEffectiveProportion : lastContainerProportion;

          // With ActualScrollIndex 10, no headers and five items of proportions 0, 0.5, 1, 1 and
          // 0.3, the third item gets top index 10 + 1 + 0.5 − 1 = 10.5 and bottom index 10 − 2 +
          // 0.7 = 8.7.
          currentDescription.ScrollIndexAsTopItem = m_panel.ScrollManager.ActualScrollIndex + ( effectiveItemIndex - 1 ) + currentIndexProportion - outOfViewBeforeItemCount;
          currentDescription.ScrollIndexAsBottomItem = m_panel.ScrollManager.ActualScrollIndex - ( allItemsInListCount - 1 - effectiveItemIndex ) + ( 1 - lastIndexProportion ) + outOfViewAfterItemCount;

          //Substract group size to the scroll offset if a non-data-bounded group is present:
          bool containerIsHeader = currentDescription.Configuration is ListBoxGroupHeaderConfiguration;
          if( !foundNonGroupHeader && !containerIsHeader ) {
            currentDescription.ScrollIndexAsTopItem -= groupOffset;
          }

          foundNonGroupHeader |= !containerIsHeader;

          if( !containerIsHeader ) {
            effectiveItemIndex++;
          }
        }
      }

      /// <summary>
      /// Rebuilds the visible content; the first call initializes the panel through a loading
      /// transition instead. Inside a DeferUpdateViewport scope, which makes nested measures and
      /// arranges return early, it computes descriptions, recycles containers that left, then
      /// reuses, adopts or creates a container for each description and applies its placement. If
      /// measuring a container changes a cached size, the loop stops and the whole update runs
      /// again with the new estimates after the scope closes.
      /// </summary>
      internal void UpdateViewportContent( Size viewport ) {
        if( !m_panel.IsInitialized ) {
          m_panel.Initialize( viewport );
          return;
        }

        if( this.IsLayoutInhibited ) {
          return;
        }

        ListBox parentListBox = this.ParentListBox;
        bool forceRefresh = false;
        bool scrollManagerIsScrollingAtFirstLayouting = m_panel.ScrollManager.IsScrollManagerActive;
        ListBoxContainer focusedContainer = m_panel.SelectionAndFocusManager.FindFocusedContainer();

        IScalingFunction zoomFunction = m_panel.GetScalingFunction();

        using( this.DeferUpdateViewport() ) {
          // Get the info on what must be shown.
          m_containerDescriptions = this.PrepareViewportContent( viewport );

          if( m_containerDescriptions == null ) {
            return;
          }

          // Recycle containers and remove mapping before updating viewport content.
          this.RecycleContainersBeforeUpdatingViewportContent();

          int count = m_containerDescriptions.Count;
          int zOrderForContainers = 0;

          for( int i = 0; i < count; i++ ) {
            ContainerDescription description = m_containerDescriptions[ i ];

            // Get the info required from the description.
            DataPath dataPath = description.DataPath;
            ListBoxContainerConfigurationBase configuration = description.Configuration;

            // Get an existing container or create a new one if required.
            ListBoxContainer container = null;

            // Find an existing container.
            m_dataPathToContainerMapping.TryGetValue( dataPath, out container );

            // The focused container is kept for its path even after losing its mapping, so focus
            // survives scrolling; the sticky header is reused but not mapped.
            if( ( container == null ) && ( focusedContainer != null ) && ( focusedContainer.DataPath != null ) && ( focusedContainer.DataPath.Equals( dataPath ) ) ) {
              container = focusedContainer;
              m_panel.m_recyclingWaitingList.Remove( container );

              if( container != m_stickyHeader )
                this.AddDataPathToContainerMapping( dataPath, container );
            }

            if( container == null ) {
              // No existing container found, create a new one.
              container = m_panel.GetAvailableContainer( configuration, i );

              parentListBox.PrepareContainerForItem( container, dataPath );
              container.Measure( viewport );
              bool configCachedSizeChanged = configuration.UpdateCachedSize( container );

              if( configCachedSizeChanged ) {
                forceRefresh = true;
              }

              this.AddDataPathToContainerMapping( dataPath, container );
            }
            else if( container.IsDirty ) {
              parentListBox.PrepareContainerForItem( container, dataPath );
              container.Measure( viewport );
              bool configCachedSizeChanged = configuration.UpdateCachedSize( container );

              if( configCachedSizeChanged ) {
                forceRefresh = true;
              }
            }

            // When the update happens during a scroll, hover state is cleared on each container
            // laid out.
            if( scrollManagerIsScrollingAtFirstLayouting ) {
              container.IsMouseOver = false;
            }

            // Layout the container according to the description.
            container.AbsoluteOpacity = description.OpacityFactor;
            container.AbsoluteScaleFactor = description.ScalingFactor;
            container.AbsoluteRotationAngle = description.RotateAngle;
            container.MaximumHeight = viewport.Height;
            container.MaximumWidth = viewport.Width;
            container.AbsoluteOffset = description.TargetPosition;
            // An explicit z-index from the z-index function wins. Otherwise scaled layouts order
            // by scale, for example 10 descriptions at scale 0.5 give 5, group headers get twice
            // the description count, and other containers take their place in the list.
            if( description.ZIndex != -1 ) {
              container.ZOrder = description.ZIndex;
            }
            else {
              if( zoomFunction != null ) {
                // The ZIndex order must be the reverse of the decreasing scale factor.
                container.ZOrder = (int)( count * description.ScalingFactor );
              }
              else if( ( dataPath != null ) && ( dataPath.LastChild is GroupDataItem ) ) {
                // Give a bigger z index to the group data item; this is useful for a RelativeListBox and it costs nothing over a StackPanel since the virtualized content only has one group item for example.
                container.ZOrder = m_containerDescriptions.Count * 2;
              }
              else {
                container.ZOrder = zOrderForContainers;
              }
            }
            zOrderForContainers++;

            m_panel.AdjustContainerTargetPosition( container ); // Virtual intermediate operation.

            // This line will impact Canvas too ( other panels )
            if( !m_isUpdatingViewportForTransition ) {
              container.UpdateLayoutTransform();
              container.UpdateSize();
            }

            if( forceRefresh ) {
              // Abort the process since an estimation that is now changed has been used by a previous measure; we re compute the containers that have allready been done adapting the scroll if an item that moved was in view.
              break;
            }
          }

          // Try to find the correct sticky header.
          this.UpdateStickyHeader( viewport );
          // A focused container whose path is no longer described is parked out of view, unless a
          // transition is running or being prepared.
          ListBoxContainer newFocusedContainer = m_panel.SelectionAndFocusManager.FindFocusedContainer();
          if( ( newFocusedContainer != null ) && ( newFocusedContainer != m_stickyHeader ) ) {
            DataPath newFocusedContainerDataPath = newFocusedContainer.DataPath;
            if( ( newFocusedContainerDataPath != null ) && ( m_containerDescriptions[ newFocusedContainerDataPath ] == null ) && !m_isUpdatingViewportForTransition && ( m_transitionAnimations.Count == 0 ) ) {
              newFocusedContainer.AbsoluteOffset = OutOfViewPoint;
              newFocusedContainer.UpdateLayoutTransform();
              newFocusedContainer.UpdateSize();
            }
          }

          // Completion work is skipped when the update restarts, since the restart performs it.
          if( !forceRefresh )
            this.OnUpdateViewportCompleted();
        }


        // The restart runs after the deferral scope has closed, so the inhibit counter does not
        // block it.
        if( forceRefresh ) {
          this.UpdateViewportContent( viewport );
        }
      }

      /// <summary>
      /// Keeps the current sticky header while the new description refers to its path, otherwise
      /// sends it to the waiting list to be recycled even if focused. A new header comes from the
      /// recycle queue or is appended to Children, and it is prepared and measured only when newly
      /// obtained or when its configuration differs.
      /// </summary>
      private void UpdateStickyHeader( Size viewport ) {
        bool createStickyHeader = false;

        if( m_stickyHeader != null ) // An existing sticky header is already there, reuse it or recycle it
        {
          bool needToRemoveStickyHeader = false;

          if( m_containerDescriptions.ForcedStickyContainerDescription == null ) // The old container must be removed
          {
            needToRemoveStickyHeader = true;
          }
          else if( !m_containerDescriptions.ForcedStickyContainerDescription.DataPath.Equals( m_stickyHeader.DataPath ) ) // The old container must be recycled
          {
            needToRemoveStickyHeader = true;
          }

          if( needToRemoveStickyHeader ) {
            m_stickyHeader.RecycleEvenIfFocused = true;

            m_panel.AddContainerToRecyclingWaitingList( m_stickyHeader );
            m_stickyHeader = null;
          }
        }

        if( m_containerDescriptions.ForcedStickyContainerDescription != null ) // There is a sticky header, show it using all available information.
        {
          ContainerDescription stickyHeaderContainerDescription = m_containerDescriptions.ForcedStickyContainerDescription;
          ListBoxContainerConfigurationBase groupHeaderConfiguration = stickyHeaderContainerDescription.Configuration;

          if( m_stickyHeader == null ) {
            m_stickyHeader = m_panel.GetAvailableContainer( groupHeaderConfiguration, 999 );
            createStickyHeader = true;
          }
          else if( m_stickyHeader.Configuration != groupHeaderConfiguration ) {
            createStickyHeader = true;
          }

          if( createStickyHeader ) {
            this.ParentListBox.PrepareContainerForItem( m_stickyHeader, stickyHeaderContainerDescription.DataPath );
            m_stickyHeader.Measure( viewport );
            groupHeaderConfiguration.UpdateCachedSize( m_stickyHeader );
          }

          m_stickyHeader.MaximumHeight = viewport.Height;
          m_stickyHeader.MaximumWidth = viewport.Width;
          m_stickyHeader.AbsoluteOpacity = 1;
          m_stickyHeader.AbsoluteOffset = stickyHeaderContainerDescription.TargetPosition;
          m_stickyHeader.AbsoluteRotationAngle = stickyHeaderContainerDescription.RotateAngle;
          m_stickyHeader.ZOrder = 99999;

          if( !m_isUpdatingViewportForTransition ) {
            m_stickyHeader.UpdateLayoutTransform();
            m_stickyHeader.UpdateSize();
          }
        }
      }

      /// <summary>
      /// Retries waiting containers except during a transition rebuild, then refreshes the
      /// ScrollManager's average item size.
      /// </summary>
      private void OnUpdateViewportCompleted() {
        if( !m_isUpdatingViewportForTransition ) {
          m_panel.ProcessRecyclingWaitingList();
        }

        m_panel.ScrollManager.AverageItemSize = m_panel.GetAverageContainerSize();
      }

      private void ClearDataPathToContainerMapping() {
        m_dataPathToContainerMapping.Clear();
      }

      internal bool RemoveDataPathToContainerMapping( DataPath dataPath ) {
        return m_dataPathToContainerMapping.Remove( dataPath );
      }

      /// <summary>
      /// Dictionary.Add throws for a path that is already mapped; the viewport update adds only
      /// after a failed lookup.
      /// </summary>
      internal void AddDataPathToContainerMapping( DataPath dataPath, ListBoxContainer container ) {
        m_dataPathToContainerMapping.Add( dataPath, container );
      }

      /// <summary>
      /// Lays out forward from the enumerator's current item, starting at the fractional part of
      /// the item offset (12.4 starts at 0.4), until the positioning function reports the end
      /// filled or the enumerator cannot move on. A group header description goes before an item
      /// that starts a new group, and before the first item when an asynchronous scroll or loading
      /// transition heads into a group. Returns the number of items laid out and stores their
      /// summed proportions in m_itemsInViewport.
      /// </summary>
      private int LayoutFromCurrentToViewportEnd( Size viewport, ContainerDescriptionList containerDescriptions ) {
        ListBox parentListBox = this.ParentListBox;
        DataPath scanningPath = null;
        int count = 0;
        bool isOutOfView = false;
        double index = m_panel.ItemOffset % 1;
        bool noValidType = false;

        PositioningFunctionBase positioningFunction = m_panel.PositioningFunction;
        ListBoxContainerConfigurationBase itemContainerConfiguration = parentListBox.GetContainerFactory( ConfigurationType.Item );
        ListBoxContainerConfigurationBase groupHeaderConfiguration = parentListBox.GetContainerFactory( ConfigurationType.GroupHeader );

        double proportionInViewport = 0;
        DataPath previousCachedPath = null;

        m_panel.ActualContainerSize = itemContainerConfiguration.PrepareSize;
        Size itemContainerSizeInPixels = m_panel.PositioningFunction.GetCorrectedContainerSize( itemContainerConfiguration.PrepareSize, viewport );
        Size groupHeaderSizeInPixels = m_panel.PositioningFunction.GetCorrectedContainerSize( groupHeaderConfiguration.PrepareSize, viewport );

        positioningFunction.UpdateEffectiveViewportSizeInPixels( m_panel.ViewportSizeInPixels );
        positioningFunction.PrepareLayoutPass( index, itemContainerSizeInPixels, groupHeaderSizeInPixels );

        // We take the alignment offset in consideration in the following computation, since that's what allows the resulting item to be the center item for a [ 0, 1 ] offset accumulated on the table, or in front of the center, but never behind.
        // Always layout if the current item has not its datapath complete.

        // Initialize state variables.
        bool navigatingToGroupWithAsyncData = this.GetIsNavigatingToGroupWithAsyncData();
        DataPath previousGroupPath = null;

        // The previous item is read by stepping back and forward once, so the first item can be
        // tested for a group break.
        if( m_panel.EnumeratorHelper.Move( -1 ) ) {
          previousGroupPath = m_panel.EnumeratorHelper.CurrentDataPath;
        }
        m_panel.EnumeratorHelper.Move( 1 );

        // The condition is false while the last item is not entirely in view. The viewport may be filled with 'not filled entirely' items thus providing additional containers.
        while( !positioningFunction.IsLayoutFilled( true ) && !isOutOfView ) {
          scanningPath = m_panel.EnumeratorHelper.CurrentDataPath;

          noValidType = m_panel.IsDataPathAGroupBreak( previousGroupPath, scanningPath );
          noValidType |= navigatingToGroupWithAsyncData && ( count == 0 ) && ( scanningPath.Depth > 1 );

          if( noValidType ) {
            // Force the retrieval of the parent since the item to layout will be shifted because of a group item insertion / replacement, which may make us miss it when processing an asynchronous datasource.
            previousCachedPath = scanningPath.CreateAncestorPath( Math.Max( 1, scanningPath.Depth - 1 ) );
            this.LayoutContainer( true, previousCachedPath, containerDescriptions );
          }

          //Virtualize the panel
          double itemProportionInViewport = this.LayoutContainer( true, scanningPath, containerDescriptions );

          proportionInViewport += itemProportionInViewport;
          count++;
          previousGroupPath = scanningPath;

          if( !m_panel.EnumeratorHelper.Move( 1 ) ) // Need to change the end of list  strategy to be consistent with begining of list.
          {
            isOutOfView = true;
          }
        }

        // Update the global itemsInViewport.
        m_panel.m_itemsInViewport = proportionInViewport;

        return count;
      }

      /// <summary>
      /// Lays out backward from the item before the current one until the start of the viewport is
      /// filled or no earlier item exists. Descriptions are inserted at the front, so the header
      /// inserted after a group's first item ends up ahead of it. The returned count is one more
      /// than the items laid out, and their proportions are added to m_itemsInViewport.
      /// </summary>
      private int LayoutFromCurrentToViewportStart( Size viewport, ContainerDescriptionList containerDescriptions ) {
        ListBox parentListBox = this.ParentListBox;
        DataPath scanningPath = null;
        int count = 0;
        bool isOutOfView = false;
        DataPath previousCachedPath = null;

        // At the end, add the groups already shown in the viewport if the alignment is not at the viewport's start.
        double index = m_panel.ItemOffset % 1;
        bool noValidType = false;

        PositioningFunctionBase positioningFunction = m_panel.PositioningFunction;
        ListBoxContainerConfigurationBase itemContainerConfiguration = parentListBox.GetContainerFactory( ConfigurationType.Item );

        m_panel.ActualContainerSize = itemContainerConfiguration.PrepareSize;

        double proportionInViewport = 0;
        double localItemsInViewPort = 0;

        // Now, go to viewportStart and play backwards.
        count++; // Take in account the fact that we are going to use the next data path.
        if( !m_panel.EnumeratorHelper.Move( -1 ) ) {
          isOutOfView = true; // Finished!
        }

        scanningPath = m_panel.EnumeratorHelper.CurrentDataPath;

        DataPath nextPath = null;
        if( m_panel.EnumeratorHelper.Move( -1 ) ) {
          nextPath = m_panel.EnumeratorHelper.CurrentDataPath;
        }

        while( !positioningFunction.IsLayoutFilled( false /*layoutForward*/) && !isOutOfView ) {
          noValidType = m_panel.IsDataPathAGroupBreak( nextPath, scanningPath );
          localItemsInViewPort = this.LayoutContainer( false, scanningPath, containerDescriptions );
          proportionInViewport += localItemsInViewPort;

          if( noValidType ) {
            // If the item of the above group is out of view, we need an entry for it in the containerDescription definition, however, scanningPath does not contain that DataPath, so create one.
            previousCachedPath = scanningPath.CreateAncestorPath( Math.Max( 1, scanningPath.Depth - 1 ) );
            this.LayoutContainer( false, previousCachedPath, containerDescriptions );
          }

          count++;

          scanningPath = nextPath;
          if( scanningPath == null ) {
            isOutOfView = true;
          }
          else {
            nextPath = null;
            if( m_panel.EnumeratorHelper.Move( -1 ) ) {
              nextPath = m_panel.EnumeratorHelper.CurrentDataPath;
            }
          }
        }

        if( !isOutOfView ) // Set back the enumerator to a valid position to keep this.EnumeratorHelper.Current safe.
        {
          m_panel.EnumeratorHelper.Move( 1 );
        }

        m_panel.m_itemsInViewport += proportionInViewport;


        return count;
      }

      /// <summary>
      /// Builds one description: chooses the configuration from the path, makes sure its size was
      /// measured, asks the positioning function for position, rotation and visible proportion in
      /// the given direction, and applies the optional opacity, scaling and z-index functions,
      /// which default to 1, 1 and −1. Forward descriptions are appended and backward ones inserted
      /// at the front; returns the visible proportion.
      /// </summary>
      private double LayoutContainer( bool layoutForward, DataPath dataPathToLayout, ContainerDescriptionList containerDescriptions ) {
        ContainerDescription description = new ContainerDescription();
        PositioningFunctionBase positioningFunction = m_panel.PositioningFunction;
        IOpacityFunction opacityFunction = m_panel.GetOpacityFunction();
        IScalingFunction scalingFunction = m_panel.GetScalingFunction();
        IZIndexFunction zIndexFunction = m_panel.GetZIndexFunction();
        ListBoxContainerConfigurationBase itemContainerConfiguration = this.ParentListBox.GetContainerFactory( ConfigurationType.Item );
        ListBoxContainerConfigurationBase groupHeaderConfiguration = this.ParentListBox.GetContainerFactory( ConfigurationType.GroupHeader );
        Size viewportSizeInPixels = m_panel.ViewportSizeInPixels;

        Point newContainerPosition = new Point();
        double proportionInside = 0;
        int containerZIndex = 0;
        double containerRotation = 0;

        description.Configuration = m_panel.GetContainerConfigurationFromDataPath( dataPathToLayout, itemContainerConfiguration, groupHeaderConfiguration );

        // If the container was not made visible, its cached size has not been updated, so we let it do that now.
        m_panel.ComputeEstimatedSizeForConfig( dataPathToLayout, viewportSizeInPixels );

        Size containerSizeInPixels = description.Configuration.PrepareSize;
        Size correctedContainerSize = m_panel.PositioningFunction.GetCorrectedContainerSize( containerSizeInPixels, viewportSizeInPixels );

        if( layoutForward ) {
          // Only the exact group header configuration type is passed to the positioning function
          // as a header.
          positioningFunction.PlaceContainerForward( correctedContainerSize, ( description.Configuration.GetType() == typeof( ListBoxGroupHeaderConfiguration ) ), out newContainerPosition, out proportionInside, out containerZIndex, out containerRotation );
        }
        else {
          positioningFunction.PlaceContainerBackward( correctedContainerSize, ( description.Configuration.GetType() == typeof( ListBoxGroupHeaderConfiguration ) ), out newContainerPosition, out proportionInside, out containerZIndex, out containerRotation );
        }

        description.DataPath = dataPathToLayout;
        description.TargetPosition = newContainerPosition;
        description.RotateAngle = containerRotation;
        description.ProportionInEffectiveViewport = proportionInside;
        description.OpacityFactor = opacityFunction != null ? opacityFunction.GetOpacityFactor( containerZIndex, false, dataPathToLayout.LastChild is GroupDataItem ) : 1;
        description.ScalingFactor = scalingFunction != null ? scalingFunction.GetScalingFactor( containerZIndex, false, dataPathToLayout.LastChild is GroupDataItem ) : 1;
        description.ZIndex = zIndexFunction != null ? zIndexFunction.GetZIndex( containerZIndex, false, dataPathToLayout.LastChild is GroupDataItem ) : -1;

        if( layoutForward ) {
          containerDescriptions.Add( description );
        }
        else {
          containerDescriptions.Insert( 0, description );
        }

        return proportionInside;
      }

      /// <summary>
      /// True for an asynchronous source while a scrolling or loading transition is running.
      /// </summary>
      private bool GetIsNavigatingToGroupWithAsyncData() {
        if( m_panel.ParentListBox.IsAsyncDataSource ) {
          foreach( TransitionAnimation transition in m_transitionAnimations ) {
            if( ( transition is ScrollingDownTransitionAnimation )
                || ( transition is ScrollingUpTransitionAnimation )
                || ( transition is LoadingTransitionAnimation ) ) {
              return true;
            }
          }
        }

        return false;
      }

      /// <summary>
      /// Starts a view-changing transition, laying out directly only when the transition is not
      /// launched.
      /// </summary>
      internal void LaunchViewChangedTransition() {
        TransitionAnimation transition = new ViewChangingTransitionAnimation( ParentListBox.AnimationSettings );

        transition.Completed += OnTransitionCompleted;

        if( !LaunchTransition( transition, m_panel.ViewportSizeInPixels, null ) ) {
          UpdateViewportContent( m_panel.ViewportSizeInPixels );
        }
      }

      internal void LaunchLoadingTransition( Size viewport ) {
        if( !LaunchTransition( new LoadingTransitionAnimation( ParentListBox.AnimationSettings ), viewport, null ) ) {
          UpdateViewportContent( viewport );
        }
      }

      /// <summary>
      /// Registers the transition and lets it capture the containers in their current state,
      /// refreshes the panel, rebuilds the viewport in transition mode so containers get new
      /// targets without being moved, then starts the animation with the new container set.
      /// Containers created during the rebuild join through AddNewContainerToCurrentTransitions.
      /// Returns false only for a null transition.
      /// </summary>
      internal bool LaunchTransition( TransitionAnimation transition, Size viewport, object state ) {
        if( transition == null ) {
          return false;
        }

        transition.Completed += this.OnTransitionCompleted;
        m_transitionAnimations.Add( transition );

        transition.Initialize( this.GetLayoutedContainers( true ), state );

        m_panel.Refresh();

        m_isUpdatingViewportForTransition = true;
        this.UpdateViewportContent( viewport );
        m_isUpdatingViewportForTransition = false;

        transition.StartTransitionAnimation( this.GetLayoutedContainers( true ) );

        return true;
      }

      /// <summary>
      /// A finished transition no longer holds its containers, so waiting containers are retried.
      /// </summary>
      private void OnTransitionCompleted( object sender, TransitionAnimationEventArgs e ) {
        var transition = sender as TransitionAnimation;
        if( transition == null ) {
          throw new ListBoxInternalException();
        }

        transition.Completed -= this.OnTransitionCompleted;
        m_transitionAnimations.Remove( transition );

        m_panel.ProcessRecyclingWaitingList();
      }

      internal void AddNewContainerToCurrentTransitions( ListBoxContainer container ) {
        foreach( TransitionAnimation transition in m_transitionAnimations ) {
          transition.AddContainer( container );
        }
      }

      internal bool GetHasRunningTransitionAnimations() {
        return ( m_transitionAnimations.Count > 0 );
      }

      /// <summary>
      /// Returns true when the request is handled, either because it cannot be computed without a
      /// layout or offset support, or because a scroll toward the target index starts. Returns
      /// false when the ScrollManager already targets that index.
      /// </summary>
      internal bool BringContainerCompletlyIntoView( ListBoxContainer targetContainer, NavigationInfo navigationInfo ) {
        if( ( m_containerDescriptions == null ) || ( m_panel.PositioningFunction == null ) || !m_panel.PositioningFunction.IsScrollOffsetDifferenceBetweenPositionsSupported ) {
          return true;
        }

        BringContainerCompletelyIntoViewNavigationAction scrollNavigationAction = new BringContainerCompletelyIntoViewNavigationAction( targetContainer.DataPath, m_panel, navigationInfo );
        double scrollTargetIndex = scrollNavigationAction.CalculateTargetScrollIndex();

        if( LayoutUtils.AreClose( scrollTargetIndex, m_panel.ScrollManager.TargetIndex ) ) {
          return false;
        }

        m_panel.StartScrollingAnimation( scrollTargetIndex, navigationInfo.IsPageScrolling, scrollNavigationAction );
        return true;
      }

      internal bool IsContainerOutOfViewport( ListBoxContainer container ) {
        return this.IsContainerOutOfViewport( container, false );
      }

      /// <summary>
      /// Intersects the panel area, reduced by the positioning function for the sticky header, with
      /// the container's bounds in panel coordinates. A container is fully visible when less than
      /// one pixel is cut in each dimension, for example 39.5 of 40 pixels; with
      /// allowPartiallyVisible any visible part counts. A null container is out of view, and panels
      /// that do not support the test report every container in view.
      /// </summary>
      internal bool IsContainerOutOfViewport( ListBoxContainer container, bool allowPartiallyVisible ) {
        if( !m_panel.IsContainerOutOfViewportSupported ) {
          return false;
        }

        if( container == null ) {
          return true;
        }

        Rect panelRect = new Rect( new Point( 0, 0 ), m_panel.RenderSize );
        Size stickyHeaderSize = new Size( 0, 0 );

        if( ( m_containerDescriptions != null ) && ( m_containerDescriptions.ForcedStickyContainerDescription != null ) ) {
          stickyHeaderSize = new Size( m_stickyHeader.ActualElementWidth, m_stickyHeader.ActualElementHeight );
        }

        panelRect = m_panel.PositioningFunction.GetCorrectedViewportVisibilityRect( stickyHeaderSize, panelRect );
        Rect containerRect = new Rect( new Point( 0, 0 ), container.RenderSize );
        Rect transformedContainerRect = container.TransformToVisual( m_panel ).TransformBounds( containerRect );

        panelRect.Intersect( transformedContainerRect );

        bool isVisible = ( panelRect.Height > 0 ) && ( panelRect.Width > 0 );
        bool isFullyVisible = ( ( containerRect.Height - panelRect.Height ) < 1 ) && ( ( containerRect.Width - panelRect.Width ) < 1 );

        if( allowPartiallyVisible ) {
          return !isVisible;
        }

        return !isFullyVisible;
      }

      /// <summary>
      /// Walks the descriptions from the current path in the key's direction to the first one with
      /// a selectable container, repeating while the container found still shows the current path.
      /// Returns null when the current path is not described or the end is reached.
      /// </summary>
      internal DataPath GetNextOrPreviousDataPathForCurrentDataPath( DataPath currentPath, NavigationInfo navigationInfo ) {
        int currentDescriptionIndex = m_containerDescriptions.IndexOf( currentPath );

        if( currentDescriptionIndex == -1 ) {
          return null;
        }

        ListBoxContainer container = null;

        do {
          // First search for the next/first container to be navigated on the forward direction.
          if( navigationInfo.IsForwardScrolling ) {
            ContainerDescription containerToNavigate;

            while( currentDescriptionIndex < ( m_containerDescriptions.Count - 1 ) ) {
              containerToNavigate = m_containerDescriptions[ currentDescriptionIndex + 1 ];
              container = this.GetContainerFromPath( containerToNavigate.DataPath, true );
              currentDescriptionIndex++;

              if( container != null ) {
                break;
              }
            }
          }
          else {
            ContainerDescription containerToNavigate;

            while( currentDescriptionIndex >= 1 ) {
              containerToNavigate = m_containerDescriptions[ currentDescriptionIndex - 1 ];
              container = this.GetContainerFromPath( containerToNavigate.DataPath, true );
              currentDescriptionIndex--;

              if( container != null ) {
                break;
              }
            }
          }
        } while( ( container != null ) && ( container.DataPath != null ) && container.DataPath.Equals( currentPath ) );

        // We have reached the end of the list.
        if( container == null ) {
          return null;
        }

        return container.DataPath;
      }

      /// <summary>
      /// Target of a page key: at the end, where the target index is at least the item count minus
      /// items in view (100 − 8 = 92), or at the start, the last or first description is returned
      /// directly. Otherwise the last or first fully visible path is returned, or null when it is
      /// the current path so the caller scrolls a page.
      /// </summary>
      internal DataPath GetFirstOrLastFullyVisibleDataPathForCurrentDataPath( DataPath currentPath, NavigationInfo navigationInfo ) {
        double scrollManagerTargetIndex = m_panel.ScrollManager.TargetIndex;

        // If the background is obvious (viewportSize >> startIndex ) and the listbox is visible since its border is thick and the container is out of it.
        int containerDescriptionsCount = m_containerDescriptions.Count;
        double itemsInViewport = m_panel.ItemsInViewport;
        double maxTargetIndex = ParentListBox.DataSourceEnumeratorWrapper.ItemCount - itemsInViewport;

        // Immediatly returns the last/first container if already scrolled to end/start and navigating up/down. Calculating the viewport below will fail as it will not return end/start containers since they are entirely in the viewport.
        if( navigationInfo.IsForwardScrolling && ( scrollManagerTargetIndex >= maxTargetIndex ) ) {
          return containerDescriptionsCount > 0 ? m_containerDescriptions[ containerDescriptionsCount - 1 ].DataPath : null;
        }

        if( !navigationInfo.IsForwardScrolling && ( scrollManagerTargetIndex == 0 ) ) {
          return containerDescriptionsCount > 0 ? m_containerDescriptions[ 0 ].DataPath : null;
        }

        if( navigationInfo.IsForwardScrolling ) {
          DataPath dataPath = this.GetLastFullyVisibleDataPath();

          if( ( dataPath != null ) && !dataPath.Equals( currentPath ) ) {
            return dataPath;
          }

          return null;
        }

        DataPath dataPath2 = this.GetFirstFullyVisibleDataPath();

        if( ( dataPath2 != null ) && !dataPath2.Equals( currentPath ) ) {
          return dataPath2;
        }

        return null;
      }

      /// <summary>
      /// Each open scope increments the inhibit counter; the last one to close requests the measure
      /// or arrange that was skipped.
      /// </summary>
      internal IDisposable DeferUpdateViewport() {
        return new DeferLayoutUpdateDisposable( this );
      }

      /// <summary>
      /// The sticky header is recycled immediately and every mapping forgotten; the mapped
      /// containers themselves go when ResetPanel clears Children.
      /// </summary>
      internal void Reset() {
        if( m_stickyHeader != null ) {
          m_stickyHeader.RecycleEvenIfFocused = true;

          m_panel.RecycleContainerAndLayoutOutOfView( m_stickyHeader );
          m_stickyHeader = null;
        }

        this.ClearDataPathToContainerMapping();
      }

      /// <summary>
      /// First description in list order whose selectable container is fully visible, or null.
      /// </summary>
      internal DataPath GetFirstFullyVisibleDataPath() {
        int count = m_containerDescriptions.Count;
        if( count == 0 ) {
          return null;
        }

        for( int i = 0; i < count; i++ ) {
          DataPath candidateDataPath = m_containerDescriptions[ i ].DataPath;
          ListBoxContainer container = this.GetContainerFromPath( candidateDataPath, true );

          if( ( container != null ) && !this.IsContainerOutOfViewport( container ) ) {
            return candidateDataPath;
          }
        }

        return null;
      }

      /// <summary>
      /// Last description whose container is fully visible; a description without a selectable
      /// container counts as out of view through the null check in IsContainerOutOfViewport.
      /// </summary>
      internal DataPath GetLastFullyVisibleDataPath() {
        int count = m_containerDescriptions.Count;

        while( count > 0 ) {
          DataPath candidateDataPath = m_containerDescriptions[ count - 1 ].DataPath;
          ListBoxContainer container = this.GetContainerFromPath( candidateDataPath, true );

          if( !this.IsContainerOutOfViewport( container ) ) {
            return candidateDataPath;
          }

          count--;
        }

        return null;
      }

      /// <summary>
      /// Returns a snapshot list, so callers can recycle or remap containers while iterating.
      /// </summary>
      internal IEnumerable<ListBoxContainer> GetLayoutedContainers( bool includeStickyHeader ) {
        List<ListBoxContainer> layoutedContainerList = new List<ListBoxContainer>();
        foreach( ListBoxContainer container in m_dataPathToContainerMapping.Values ) {
          layoutedContainerList.Add( container );
        }

        if( m_stickyHeader != null ) {
          if( includeStickyHeader ) {
            layoutedContainerList.Add( m_stickyHeader );
          }
        }

        return layoutedContainerList;
      }

      /// <summary>
      /// Size of the shown sticky header, or zero when headers are disabled or none is described.
      /// </summary>
      internal Size GetStickyHeaderSize() {
        if( m_panel.AllowStickyHeaders && ( m_containerDescriptions.ForcedStickyContainerDescription != null ) ) {
          return new Size( m_stickyHeader.AbsoluteElementWidth, m_stickyHeader.AbsoluteElementHeight );
        }

        return new Size( 0, 0 );
      }

      internal ListBoxContainer GetContainerFromPath( DataPath dataPath ) {
        return this.GetContainerFromPath( dataPath, false );
      }

      /// <summary>
      /// Searches mapped containers by the path they currently show, skipping non-selectable ones
      /// when asked, then falls back to the focused container, which may be outside the mapping;
      /// the fallback ignores selectableOnly.
      /// </summary>
      internal ListBoxContainer GetContainerFromPath( DataPath dataPath, bool selectableOnly ) {
        if( dataPath == null ) {
          return null;
        }

        foreach( ListBoxContainer container in m_dataPathToContainerMapping.Values ) {
          if( selectableOnly && !container.IsSelectable ) {
            continue;
          }

          DataPath currentDataPath = container.DataPath;

          if( ( currentDataPath != null ) && currentDataPath.Equals( dataPath ) ) {
            return container;
          }
        }

        ListBoxContainer focusedContainer = m_panel.SelectionAndFocusManager.FindFocusedContainer();

        if( ( focusedContainer != null ) && focusedContainer.DataPath.Equals( dataPath ) ) {
          return focusedContainer;
        }

        return null;
      }

      /// <summary>
      /// Scope object returned by DeferUpdateViewport; disposing it more than once has no further
      /// effect.
      /// </summary>
      private class DeferLayoutUpdateDisposable :
          IDisposable {
        private PanelLayoutManager m_layoutManager;

        public DeferLayoutUpdateDisposable( PanelLayoutManager layoutManager ) {
          if( layoutManager == null ) {
            throw new ArgumentNullException( "layoutManager" );
          }

          m_layoutManager = layoutManager;
          m_layoutManager.m_inhibitLayoutCount++;
        }

        public void Dispose() {
          if( m_layoutManager == null ) {
            return;
          }

          m_layoutManager.m_inhibitLayoutCount--;
          // A pending measure takes precedence, since a measure pass is followed by an arrange;
          // both flags are cleared either way.
          if( m_layoutManager.m_inhibitLayoutCount == 0 ) {
            if( m_layoutManager.m_panel.MeasureOverrideInhibited ) {
              m_layoutManager.m_panel.InvalidateMeasure();
            }
            else if( m_layoutManager.m_panel.ArrangeOverrideInhibited ) {
              m_layoutManager.m_panel.InvalidateArrange();
            }

            m_layoutManager.m_panel.MeasureOverrideInhibited = false;
            m_layoutManager.m_panel.ArrangeOverrideInhibited = false;
          }
          m_layoutManager = null;
        }
      }
    }
  }
}
