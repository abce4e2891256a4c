/*
 * Animates list containers during thumb scrolling, over a duration taken from the animation
 * settings. DetermineLayoutChangesCore reduces the affected containers to one scrolling offset on
 * the axis chosen by Orientation and stores it in a field. PrepareContainerCore attaches position
 * animations to each container, plus size animations for those neither changed nor replaced, using
 * that offset or its negation. UpdateContainerCore advances them with the normalized elapsed time.
 * Containers prepared before any offset is computed use the initial (0, 0).
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Media.Animation;

namespace Xceed.Silverlight.ListBox
{
  internal class ScrollingUpTransitionAnimation : TransitionAnimation
  {
    public ScrollingUpTransitionAnimation( ListBoxAnimationSettings animationSettings )
      : base( animationSettings.GetThumbScrollingDuration() )
    {
      // Opacity eases out with power 2, movement with power 3, a cubic ease-out.
      PowerEase opacityEasing = new PowerEase();
      opacityEasing.EasingMode = EasingMode.EaseOut;
      opacityEasing.Power = 2;

      PowerEase movementEasing = new PowerEase();
      movementEasing.EasingMode = EasingMode.EaseOut;
      movementEasing.Power = 3;

      BackEase backEase = new BackEase();
      backEase.EasingMode = EasingMode.EaseIn;
      backEase.Amplitude = 0.5;

      m_opacityEasing = opacityEasing;
      m_animatedItemsMovementEasing = movementEasing;
      // Vertical orientation moves items along Y, horizontal along X; the other axis is set to
      // NaN.
      this.Orientation = System.Windows.Controls.Orientation.Horizontal;
    }

    internal System.Windows.Controls.Orientation Orientation
    {
      get;
      set;
    }

    private IEasingFunction m_opacityEasing;
    private IEasingFunction m_animatedItemsMovementEasing;
    /// <summary>
    /// Starts at (0, 0) and is overwritten by each DetermineLayoutChangesCore call; every container
    /// prepared afterwards reads it.
    /// </summary>
    private System.Windows.Point m_scrollingOffsetInPixels = new System.Windows.Point( 0, 0 );

    internal override LayoutChangeInfo CreateLayoutChangeInfo()
    {
      return new LayoutChangeInfo();
    }

    /// <summary>
    /// Containers joining while the transition is not running are ignored. Otherwise the container
    /// is prepared with a fresh LayoutChangeInfo. It is recorded in HandledItems only when
    /// preparation succeeds and the update at time 0.0 returns false.
    /// </summary>
    internal override void AddContainer( ListBoxContainer container )
    {
      if( this.IsRunning == false )
        return;

      LayoutChangeInfo changeInfo = this.CreateLayoutChangeInfo();

      if( ( this.PrepareContainer( container, changeInfo ) )
        && ( this.UpdateContainer( 0.0, container ) == false ) )
      {
        HandledItems.Add( container );
      }
    }

    /// <summary>
    /// When any entry is ElementChanged, the offset comes from whichever changed entry the
    /// dictionary enumerates first, and added or removed entries are ignored. Otherwise the offset
    /// is derived from the bounding rectangles of removed and added containers. For example,
    /// vertically, a removed rect at Y = 0 and an added rect at Y = 200 with Height = 40 give 0 -
    /// 40 - 200 = -240.
    /// </summary>
    internal override void DetermineLayoutChangesCore( Dictionary<ListBoxContainer, LayoutChangeInfo> affectedElement )
    {
      var changedElements = from kvp in affectedElement
                            let layoutChangeInfo = kvp.Value
                            let container = kvp.Key
                            where layoutChangeInfo.ChangeType == ChangeType.ElementChanged
                            select layoutChangeInfo;

      if( changedElements.Count() > 0 )
      {
        if( this.Orientation == System.Windows.Controls.Orientation.Vertical )
        {
          m_scrollingOffsetInPixels.X = double.NaN;
          m_scrollingOffsetInPixels.Y = changedElements.First().YChange;
        }
        else
        {
          m_scrollingOffsetInPixels.X = changedElements.First().XChange;
          m_scrollingOffsetInPixels.Y = double.NaN;
        }

        return;
      }

      var removedElements = from kvp in affectedElement
                            let layoutChangeInfo = kvp.Value
                            let container = kvp.Key
                            where layoutChangeInfo.ChangeType == ChangeType.ElementRemoved
                            select container;

      var addedElements = from kvp in affectedElement
                          let layoutChangeInfo = kvp.Value
                          let container = kvp.Key
                          where layoutChangeInfo.ChangeType == ChangeType.ElementAdded
                          select container;

      // Each query is enumerated here; with no matching containers the helper returns Rect.Empty.
      System.Windows.Rect removedElementsRect = this.ComputeOperationsRect( removedElements );

      System.Windows.Rect addedElementsRect = this.ComputeOperationsRect( addedElements );

      if( this.Orientation == System.Windows.Controls.Orientation.Vertical )
      {
        m_scrollingOffsetInPixels.X = double.NaN;
        m_scrollingOffsetInPixels.Y = removedElementsRect.Y - addedElementsRect.Height - addedElementsRect.Y;
      }
      else
      {
        m_scrollingOffsetInPixels.X = removedElementsRect.X - addedElementsRect.Width - addedElementsRect.X;
        m_scrollingOffsetInPixels.Y = double.NaN;
      }
    }

    /// <summary>
    /// A null change info is treated as an internal error. Changed and replaced containers move by
    /// the stored offset as is. All others animate from the reference position by the negated
    /// offset, and their maximum size changes by the same negation while width and height changes
    /// stay NaN. With the -240 example, YChange and MaximumHeightChange become 240, and the X
    /// values stay NaN, since negating NaN gives NaN.
    /// </summary>
    internal override bool PrepareContainerCore( ListBoxContainer container, LayoutChangeInfo changeInfo )
    {
      if( changeInfo == null )
        throw new ListBoxInternalException();

      PositionAnimation positionAnimation;
      SizeAnimation sizeAnimation;

      if( ( changeInfo.ChangeType == ChangeType.ElementReplaced ) || ( changeInfo.ChangeType == ChangeType.ElementChanged ) )
      {
        positionAnimation = new PositionAnimation();
        positionAnimation.ParentTransition = this;
        positionAnimation.EasingFunction = m_animatedItemsMovementEasing;
        positionAnimation.XChange = m_scrollingOffsetInPixels.X;
        positionAnimation.YChange = m_scrollingOffsetInPixels.Y;

        container.AddAnimation( positionAnimation );

        return true;
      }

      positionAnimation = new PositionAnimation();
      positionAnimation.EasingFunction = m_animatedItemsMovementEasing;
      positionAnimation.ParentTransition = this;
      positionAnimation.AnimationDirection = AnimationDirection.FromReferencePosition;

      sizeAnimation = new SizeAnimation();
      sizeAnimation.EasingFunction = m_animatedItemsMovementEasing;
      sizeAnimation.ParentTransition = this;

      positionAnimation.XChange = -m_scrollingOffsetInPixels.X;
      positionAnimation.YChange = -m_scrollingOffsetInPixels.Y;

      sizeAnimation.MaximumWidthChange = -m_scrollingOffsetInPixels.X;
      sizeAnimation.MaximumHeightChange = -m_scrollingOffsetInPixels.Y;
      sizeAnimation.WidthChange = Double.NaN;
      sizeAnimation.HeightChange = Double.NaN;

      container.AddAnimation( positionAnimation );
      container.AddAnimation( sizeAnimation );

      return true;
    }

    /// <summary>
    /// Moves every animation attached to the container to the given normalized time; this override
    /// always returns false.
    /// </summary>
    internal override bool UpdateContainerCore( double normalizedElapsedTime, ListBoxContainer container )
    {
      if( container == null )
      {
        throw new ListBoxInternalException( "container cannot be null." );
      }

      container.UpdateAnimations( normalizedElapsedTime );

      return false;
    }

    /// <summary>
    /// Only checks the argument; nothing attached by PrepareContainerCore is removed here.
    /// </summary>
    internal override void CleanContainerCore( ListBoxContainer container )
    {
      if( container == null )
        throw new ListBoxInternalException();
    }

    /// <summary>
    /// Returns the union of the containers' absolute bounds. For example, containers at (0, 0)
    /// sized 100 x 20 and at (0, 20) sized 100 x 30 give Rect(0, 0, 100, 50). The flag first
    /// becomes true once any element is seen. With none, Rect.Empty is returned instead of a
    /// rectangle built from the MaxValue and MinValue seeds.
    /// </summary>
    private Rect ComputeOperationsRect( IEnumerable<ListBoxContainer> elements )
    {
      bool first = false;
      double xmin = double.MaxValue;
      double ymin = double.MaxValue;
      double xmax = double.MinValue;
      double ymax = double.MinValue;

      foreach( ListBoxContainer elem in elements )
      {
        Point elementOffset = elem.AbsoluteOffset;

        double height = elem.AbsoluteElementHeight;
        double width = elem.AbsoluteElementWidth;

        if( elementOffset.X < xmin )
          xmin = elementOffset.X;

        if( elementOffset.Y < ymin )
          ymin = elementOffset.Y;

        if( elementOffset.X + width > xmax )
          xmax = elementOffset.X + width;

        if( elementOffset.Y + height > ymax )
          ymax = ( elementOffset.Y + height );

        first = true;
      }

      if( first == true )
      {
        return new Rect( xmin, ymin, xmax - xmin, ymax - ymin );
      }

      return Rect.Empty;
    }
  }
}
