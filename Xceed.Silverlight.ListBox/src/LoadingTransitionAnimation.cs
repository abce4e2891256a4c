/*
 * Transition that fades and rotates list box containers as they appear or disappear during
 * loading. The constructor takes its length from the animation settings and builds two quadratic
 * easings. PrepareContainerCore attaches an opacity animation and a rotation animation according
 * to the change type, and UpdateContainerCore advances those animations. AddContainer lets a
 * container that joins a running transition be prepared and updated at its starting point. No
 * layout changes are computed here.
 */
using System.Windows.Media.Animation;
using System.Windows;
using System.Collections.Generic;

namespace Xceed.Silverlight.ListBox
{
  internal class LoadingTransitionAnimation : TransitionAnimation
  {
    internal LoadingTransitionAnimation( ListBoxAnimationSettings animationSettings )
      : base( animationSettings.GetLoadingDuration() )
    {
      // Power 2 gives quadratic curves: EaseIn starts slow and speeds up, while EaseOut starts
      // fast and slows down.
      this.m_fadeInEasing = new PowerEase() { Power = 2, EasingMode = EasingMode.EaseIn };
      this.m_fadeOutEasing = new PowerEase() { Power = 2, EasingMode = EasingMode.EaseOut };
    }

    #region Public Methods

    internal override void AddContainer( ListBoxContainer container )
    {
      // Containers added while the transition is not running get no animations at all.
      if( !this.IsRunning )
        return;

      // A fresh LayoutChangeInfo is prepared and then evaluated at time 0.0. The container is kept
      // in HandledItems only if preparation succeeds and that first update returns false.
      LayoutChangeInfo changeInfo = CreateLayoutChangeInfo();
      if( PrepareContainer( container, changeInfo ) && !UpdateContainer( 0.0, container ) )
      {
        HandledItems.Add( container );
      }
    }

    #endregion

    #region Protected Methods

    internal override void DetermineLayoutChangesCore( Dictionary<ListBoxContainer, LayoutChangeInfo> changedElements )
    {
    }

    internal override bool PrepareContainerCore( ListBoxContainer container, LayoutChangeInfo changeInfo )
    {
      if( changeInfo == null )
        throw new ListBoxInternalException();

      if( changeInfo.ChangeType == ChangeType.ElementAdded )
      {
        OpacityAnimation opacityAnimation = new OpacityAnimation();
        RotateAnimation rotateAnimation = new RotateAnimation();

        // The opacity change is passed with its sign flipped, so a changeInfo.OpacityChange of 1
        // becomes -1, and the opacity animates toward the reference position.
        opacityAnimation.OpacityChange = -changeInfo.OpacityChange;
        opacityAnimation.AnimationDirection = AnimationDirection.ToReferencePosition;
        opacityAnimation.EasingFunction = m_fadeInEasing;
        opacityAnimation.ParentTransition = this;
        container.AddAnimation( opacityAnimation );

        rotateAnimation.AngleChange = changeInfo.AngleChange;
        rotateAnimation.EasingFunction = m_fadeInEasing;
        rotateAnimation.ParentTransition = this;
        container.AddAnimation( rotateAnimation );
      }
      else if( changeInfo.ChangeType == ChangeType.ElementRemoved )
      {
        OpacityAnimation opacityAnimation = new OpacityAnimation();
        RotateAnimation rotateAnimation = new RotateAnimation();

        opacityAnimation.OpacityChange = -changeInfo.OpacityChange;
        // Removed elements animate away from the reference position with the ease-out curve, while
        // their rotation keeps the ease-in curve.
        opacityAnimation.AnimationDirection = AnimationDirection.FromReferencePosition;
        opacityAnimation.EasingFunction = m_fadeOutEasing;
        opacityAnimation.ParentTransition = this;
        container.AddAnimation( opacityAnimation );

        rotateAnimation.AngleChange = changeInfo.AngleChange;
        rotateAnimation.EasingFunction = m_fadeInEasing;
        rotateAnimation.ParentTransition = this;
        container.AddAnimation( rotateAnimation );
      }
      else
      {
        // Any other change type gets no animations and reports that the container was not
        // prepared.
        return false;
      }

      return true;
    }

    internal override bool UpdateContainerCore( double normalizedElapsedTime, ListBoxContainer container )
    {
      if( container == null )
        throw new ListBoxInternalException();

      // Every animation attached to the container is moved to the same normalized time; the method
      // returns false at any time.
      container.UpdateAnimations( normalizedElapsedTime );

      return false;
    }

    internal override void CleanContainerCore( ListBoxContainer container )
    {
      if( container == null )
        throw new ListBoxInternalException();
    }

    internal override LayoutChangeInfo CreateLayoutChangeInfo()
    {
      return new LayoutChangeInfo();
    }

    #endregion

    private IEasingFunction m_fadeOutEasing;
    private IEasingFunction m_fadeInEasing;
  }
}
