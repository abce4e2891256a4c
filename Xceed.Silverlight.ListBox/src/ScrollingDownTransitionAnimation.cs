/*
 * Animates list box containers during a downward scroll transition whose length comes from the
 * thumb-scrolling duration in the animation settings. DetermineLayoutChangesCore reduces the
 * affected containers to one pixel offset along the scrolling axis and stores it in
 * m_scrollingOffsetInPixels, with NaN on the other axis. PrepareContainerCore reads that stored
 * offset to attach position and size animations to each container, so it has to run after the
 * offset for the current change is computed. UpdateContainerCore advances those animations by
 * normalized elapsed time. AddContainer lets a container that appears mid-transition join the
 * running animation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Linq;

namespace Xceed.Silverlight.ListBox
{
  internal class ScrollingDownTransitionAnimation : TransitionAnimation
  {
    /// <summary>
    /// Both stored easings are EaseOut power curves; the power-3 one drives every position and size
    /// animation this transition creates.
    /// </summary>
    public ScrollingDownTransitionAnimation( ListBoxAnimationSettings animationSettings )
      : base( animationSettings.GetThumbScrollingDuration() )
    {
      PowerEase powerEase1 = new PowerEase();
      powerEase1.EasingMode = EasingMode.EaseOut;
      powerEase1.Power = 2;

      PowerEase powerEase2 = new PowerEase();
      powerEase2.EasingMode = EasingMode.EaseOut;
      powerEase2.Power = 3;

      BackEase backEase = new BackEase();
      backEase.EasingMode = EasingMode.EaseIn;
      backEase.Amplitude = 0.5;

      m_opacityEasing = ( IEasingFunction )powerEase1;
      m_animatedItemsMovementEasing = ( IEasingFunction )powerEase2;
      // Defaults to Horizontal, which scrolls along X; callers set the panel's scroll orientation.
      this.Orientation = Orientation.Horizontal;
    }

    internal Orientation Orientation
    {
      get;
      set;
    }

    internal override LayoutChangeInfo CreateLayoutChangeInfo()
    {
      return new LayoutChangeInfo();
    }

    /// <summary>
    /// Does nothing unless the transition is running. The container is prepared with a fresh
    /// LayoutChangeInfo and updated once at time 0.0 so it starts in its initial animated state. It
    /// is kept in HandledItems only if preparation succeeded and that first update returned false.
    /// </summary>
    internal override void AddContainer( ListBoxContainer container )
    {
      if( !this.IsRunning )
        return;

      LayoutChangeInfo layoutChangeInfo = this.CreateLayoutChangeInfo();
      if( !this.PrepareContainer( container, layoutChangeInfo ) || this.UpdateContainer( 0.0, container ) )
        return;
      this.HandledItems.Add( container );
    }

    internal override void DetermineLayoutChangesCore( Dictionary<ListBoxContainer, LayoutChangeInfo> affectedElement )
    {
      // If any container merely changed, the offset comes from the first such change alone, and
      // the added/removed bounds below are never computed.
      var elementChanges = from kvp in affectedElement
                           let a = new { kvp = kvp, layoutChangeInfo = kvp.Value }
                           let b = new { container = a.kvp.Key, layoutChangeInfo = a.layoutChangeInfo }
                           where b.layoutChangeInfo.ChangeType == ChangeType.ElementChanged
                           select b.layoutChangeInfo;

      if( elementChanges.Count() > 0 )
      {
        // Vertical orientation scrolls along Y, so only Y carries an offset; horizontal scrolls
        // along X.
        if( this.Orientation == Orientation.Vertical )
        {
          m_scrollingOffsetInPixels.X = double.NaN;
          m_scrollingOffsetInPixels.Y = elementChanges.First().YChange;
        }
        else
        {
          m_scrollingOffsetInPixels.X = elementChanges.First().XChange;
          m_scrollingOffsetInPixels.Y = double.NaN;
        }

        return;
      }

      var elementRemoved = from kvp in affectedElement
                           let a = new { kvp = kvp, layoutChangeInfo = kvp.Value }
                           let b = new { container = a.kvp.Key, layoutChangeInfo = a.layoutChangeInfo }
                           where b.layoutChangeInfo.ChangeType == ChangeType.ElementRemoved
                           select b.container;

      var elementAdded = from kvp in affectedElement
                         let a = new { kvp = kvp, layoutChangeInfo = kvp.Value }
                         let b = new { container = a.kvp.Key, layoutChangeInfo = a.layoutChangeInfo }
                         where b.layoutChangeInfo.ChangeType == ChangeType.ElementAdded
                         select b.container;

      // With no changed elements, the offset is the distance from the leading edge of the added
      // containers' bounds to the trailing edge of the removed containers' bounds. For example,
      // removed containers spanning Y 0 to 120 and added ones starting at Y 400 give 120 - 400 =
      // -280.
      Rect addOperationRect = this.ComputeOperationsRect( elementAdded );
      Rect removeOperationRect = this.ComputeOperationsRect( elementRemoved );

      double maxY;
      double minY;

      if( this.Orientation == Orientation.Vertical )
      {
        maxY = addOperationRect.Y;

        minY = removeOperationRect.Y + removeOperationRect.Height;

        m_scrollingOffsetInPixels.X = double.NaN;
        m_scrollingOffsetInPixels.Y = minY - maxY;
      }
      else
      {
        // In this branch maxY and minY hold X-axis values.
        maxY = addOperationRect.X;

        minY = removeOperationRect.X + removeOperationRect.Width;

        m_scrollingOffsetInPixels.X = minY - maxY;
        m_scrollingOffsetInPixels.Y = double.NaN;
      }
    }

    internal override bool PrepareContainerCore( ListBoxContainer container, LayoutChangeInfo changeInfo )
    {
      if( changeInfo == null )
        throw new ListBoxInternalException();

      // Containers that moved or changed slide by the stored offset itself.
      if( ( changeInfo.ChangeType == ChangeType.ElementMovedTo ) || ( changeInfo.ChangeType == ChangeType.ElementChanged ) )
      {

        PositionAnimation positionAnimation = new PositionAnimation();
        positionAnimation.ParentTransition = this;
        positionAnimation.EasingFunction = m_animatedItemsMovementEasing;
        positionAnimation.XChange = m_scrollingOffsetInPixels.X;
        positionAnimation.YChange = m_scrollingOffsetInPixels.Y;

        container.AddAnimation( positionAnimation );
      }
      else
      {
        // All other containers move away from their reference position by the negated offset.
        // Their maximum size along the scrolling axis changes by the offset, and WidthChange and
        // HeightChange are set to NaN.
        PositionAnimation xAnimation = new PositionAnimation();
        xAnimation.EasingFunction = m_animatedItemsMovementEasing;
        xAnimation.ParentTransition = this;
        xAnimation.AnimationDirection = AnimationDirection.FromReferencePosition;

        SizeAnimation yAnimation = new SizeAnimation();
        yAnimation.EasingFunction = m_animatedItemsMovementEasing;
        yAnimation.ParentTransition = this;

        xAnimation.XChange = -m_scrollingOffsetInPixels.X;
        xAnimation.YChange = -m_scrollingOffsetInPixels.Y;
        yAnimation.MaximumWidthChange = m_scrollingOffsetInPixels.X;
        yAnimation.MaximumHeightChange = m_scrollingOffsetInPixels.Y;
        yAnimation.WidthChange = double.NaN;
        yAnimation.HeightChange = double.NaN;

        container.AddAnimation( xAnimation );
        container.AddAnimation( yAnimation );
      }

      // This override reports success for every container.
      return true;
    }

    internal override bool UpdateContainerCore( double normalizedElapsedTime, ListBoxContainer container )
    {
      if( container == null )
        throw new ListBoxInternalException( "container cannot be null." );

      // Every animation attached in PrepareContainerCore is advanced to the same normalized time,
      // and the result is always false.
      container.UpdateAnimations( normalizedElapsedTime );

      return false;
    }

    internal override void CleanContainerCore( ListBoxContainer container )
    {
      if( container == null )
        throw new ListBoxInternalException();

      //No additional changes to make to the container at the end of this animation.
    }

    /// <summary>
    /// Returns the bounding box of the containers' absolute offsets and sizes. For example, two
    /// containers at (0,10) and (0,40), each 50 by 20, give Rect(0, 10, 50, 50).
    /// </summary>
    private Rect ComputeOperationsRect( IEnumerable<ListBoxContainer> elements )
    {
      bool computationSuccessful = false;
      double minX = double.MaxValue;
      double minY = double.MaxValue;
      double maxX = Double.MinValue;
      double maxY = Double.MinValue;

      foreach( ListBoxContainer currentPanel in elements )
      {
        Point offset = currentPanel.AbsoluteOffset;
        double height = currentPanel.AbsoluteElementHeight;
        double width = currentPanel.AbsoluteElementWidth;

        if( offset.X < minX )
          minX = offset.X;

        if( offset.Y < minY )
          minY = offset.Y;

        if( offset.X + width > maxX )
          maxX = offset.X + width;

        if( offset.Y + height > maxY )
          maxY = offset.Y + height;

        computationSuccessful = true;
      }

      // With no containers, Rect.Empty is returned instead of a rectangle built from the
      // MaxValue/MinValue starting values.
      return ( computationSuccessful ) ? new Rect( minX, minY, maxX - minX, maxY - minY ) : Rect.Empty;
    }

    /// <summary>
    /// Written by DetermineLayoutChangesCore and read by PrepareContainerCore; containers prepared
    /// before the next layout change all share this value.
    /// </summary>
    private Point m_scrollingOffsetInPixels = new Point( 0, 0 );
    private IEasingFunction m_opacityEasing;
    private IEasingFunction m_animatedItemsMovementEasing;
  }
}
