/*
 * Animates a switch of view by attaching animations to each container according to the change
 * already recorded for it. Added containers fade in, removed ones fade out, and all others animate
 * scale, rotation, size, position and opacity toward their recorded changes. UpdateContainerCore
 * only advances a container's animations to the normalized elapsed time. A container that appears
 * while the transition is running is prepared with a fresh LayoutChangeInfo and brought to time
 * zero at once, so it joins the transition in progress.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;

namespace Xceed.Silverlight.ListBox
{
  internal class ViewChangingTransitionAnimation : TransitionAnimation
  {
    private IEasingFunction m_removedItemsOpacityEasing;
    private IEasingFunction m_changedItemsMovementEasing;
    private IEasingFunction m_addededItemsOpacityEasing;

    internal ViewChangingTransitionAnimation( ListBoxAnimationSettings animationSettings )
                                                : base( animationSettings.GetViewChangingDuration() )
    {
      // Power 2 curves: at half the duration, EaseIn has applied 0.25 of its change and EaseOut
      // 0.75. Removed items therefore lose most of their opacity early, while added items gain
      // theirs late.
      m_addededItemsOpacityEasing = new PowerEase { Power = 2, EasingMode = EasingMode.EaseIn };
      m_removedItemsOpacityEasing = new PowerEase { Power = 2, EasingMode = EasingMode.EaseOut };
      m_changedItemsMovementEasing = new PowerEase { Power = 2, EasingMode = EasingMode.EaseIn };
    }

    internal override void AddContainer( ListBoxContainer container )
    {
      // Containers that arrive while the transition is not running get no animation here.
      if( !IsRunning )
        return;

      LayoutChangeInfo changeInfo = CreateLayoutChangeInfo();

      bool isPrepared = PrepareContainer( container, changeInfo );

      // The container starts at normalized time 0 and is recorded in HandledItems when
      // UpdateContainer returns false.
      if( isPrepared && !UpdateContainer( 0, container ) )
        HandledItems.Add( container );
    }

    internal override void DetermineLayoutChangesCore( Dictionary<ListBoxContainer, LayoutChangeInfo> changedElements )
    {
      //nothing to do because the layout change are already determined
    }

    internal override bool PrepareContainerCore( ListBoxContainer container, LayoutChangeInfo changeInfo )
    {
      // A null change throws; every branch below attaches animations and returns true.
      if( changeInfo == null )
        throw new ListBoxInternalException();

      if( changeInfo.ChangeType == ChangeType.ElementAdded )
      {
        var opacityAnimation = new OpacityAnimation
        {
          AnimationDirection = AnimationDirection.ToReferencePosition,
          EasingFunction = m_addededItemsOpacityEasing,
          ParentTransition = this,
          OpacityChange = -changeInfo.OpacityChange
        };

        container.AddAnimation( opacityAnimation );
        return true;
      }
      else if( changeInfo.ChangeType == ChangeType.ElementRemoved )
      {
        var opacityAnimation = new OpacityAnimation
        {
          AnimationDirection = AnimationDirection.FromReferencePosition,
          EasingFunction = m_removedItemsOpacityEasing,
          ParentTransition = this,
          OpacityChange = changeInfo.OpacityChange
        };

        container.AddAnimation( opacityAnimation );
        return true;
      }
      else
      {
        var scaleAnimation = new ScaleAnimation
        {
          EasingFunction = m_changedItemsMovementEasing,
          ParentTransition = this,
          ScaleChange = changeInfo.ScaleChange
        };

        container.AddAnimation( scaleAnimation );

        var rotateAnimation = new RotateAnimation
        {
          EasingFunction = m_changedItemsMovementEasing,
          ParentTransition = this,
          AngleChange = changeInfo.AngleChange
        };

        container.AddAnimation( rotateAnimation );

        var sizeAnimation = new SizeAnimation
        {
          EasingFunction = m_changedItemsMovementEasing,
          ParentTransition = this,
          WidthChange = changeInfo.WidthChange,
          HeightChange = changeInfo.HeightChange,
          MaximumWidthChange = changeInfo.MaximumWidthChange,
          MaximumHeightChange = changeInfo.MaximumHeightChange
        };

        container.AddAnimation( sizeAnimation );

        var positionAnimation = new PositionAnimation
        {
          EasingFunction = m_changedItemsMovementEasing,
          ParentTransition = this,
          XChange = changeInfo.XChange,
          YChange = changeInfo.YChange
        };

        container.AddAnimation( positionAnimation );

        // Carries no opacity change and reuses the added-items easing.
        var opacityAnimation = new OpacityAnimation
        {
          EasingFunction = m_addededItemsOpacityEasing,
          ParentTransition = this,
          OpacityChange = 0
        };

        container.AddAnimation( opacityAnimation );

        return true;
      }

    }

    internal override bool UpdateContainerCore( double normalizedElapsedTime, ListBoxContainer container )
    {
      if( container == null )
        throw new ListBoxInternalException();

      container.UpdateAnimations( normalizedElapsedTime );

      // Returns false regardless of progress; the only work is passing the time to the container's
      // animations.
      return false;
    }

    internal override void CleanContainerCore( ListBoxContainer container )
    {
      if( container == null )
        throw new ListBoxInternalException();

      //Nothing to do
    }

    internal override LayoutChangeInfo CreateLayoutChangeInfo()
    {
      return new LayoutChangeInfo();
    }
  }
}
