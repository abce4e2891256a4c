using System;
using System.Windows;
using System.Windows.Media.Animation;
using Xceed.Silverlight.Utils;

namespace Xceed.Silverlight.ListBox
{
	internal class ScrollCompletedEventArgs : EventArgs
	{
		public ScrollCompletedEventArgs( PanelNavigationActionBase navigationAction )
		{
			this.NavigationAction = navigationAction;
		}

		public PanelNavigationActionBase NavigationAction
		{
			get;
			internal set;
		}
	}

	internal class ScrollManager : DependencyObject
	{
		#region AnimatedActualScrollIndex Dependency Property

		/// <summary>
		/// Animated by the storyboard; each change is copied into ActualScrollIndex and raised to
		/// listeners.
		/// </summary>
		private static readonly DependencyProperty AnimatedActualScrollIndexProperty =
			DependencyProperty.Register( "AnimatedActualScrollIndex", typeof( double ), typeof( ScrollManager ), 
				new PropertyMetadata( 0.0, new PropertyChangedCallback( OnAnimatedActualScrollIndexChanged ) ) );

		private static void OnAnimatedActualScrollIndexChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			var scrollManager = sender as ScrollManager;
			scrollManager.ActualScrollIndex = ( double )e.NewValue;
			scrollManager.RaiseActualScrollIndexChanged();
		}

		#endregion AnimatedActualScrollIndex Dependency Property

		private const int KillSwitchThreshold = 25;

		/// <summary>
		/// This threshold indicates when to start rounding up or down (to a complete
		/// decimal) during the alignment stage of the scrolling manager
		/// </summary>
		private const int RoundingThreshold = 6;

		private Storyboard m_scrollStoryboard;
		private double m_startIndex;

		// Animation Settings
		private int m_animationDuration;
		private IEasingFunction m_animationEasingFunction;

		// Aux Fields
		private PanelBase m_parentPanel;

		internal ScrollManager( PanelBase parentPanel )
		{
			m_parentPanel = parentPanel;
		}

		/// <summary>
		/// Returns true if the scroll manager is scrolling the panel.
		/// </summary>
		internal bool IsScrollManagerActive
		{
			get;
			private set;
		}

		/// <summary>
		/// The index the Panel should be scrolled to
		/// </summary>
		internal double TargetIndex
		{
			get;
			private set;
		}

		/// <summary>
		/// The index the scrollbar need to be scrolled to
		/// </summary>
		internal double ActualScrollIndex
		{
			get;
			set;
		}

		/// <summary>
		/// Mathematical representation for how much the panel will be scrolled.
		/// This is updated every frame
		/// </summary>
		private double AnimatedActualScrollIndex
		{
			get
			{
				return ( double )this.GetValue( ScrollManager.AnimatedActualScrollIndexProperty );
			}
			set
			{
				this.SetValue( ScrollManager.AnimatedActualScrollIndexProperty, value );
			}
		}

		/// <summary>
		/// The average item size, used for alignment purposes
		/// </summary>
		internal double AverageItemSize
		{
			get;
			set;
		}

		internal PanelNavigationActionBase ActiveNavigationAction
		{
			get;
			private set;
		}

		internal event EventHandler ActualScrollIndexChanged;

		internal event EventHandler<ScrollCompletedEventArgs> ScrollCompleted;

		/// <summary>
		/// Used by sticky headers to force the panel to be scrolled with a new origin (in one scroll index)
		/// </summary>
		/// <param name="originalIndex">The index a sticky header is being removed from</param>
		/// <param name="forcedIndex">The index a sticky header is being kept at</param>
		internal void ForceScrollIndex( double originalIndex, double forcedIndex )
		{
			// All three indexes shift by the same delta so an animation in progress keeps its
			// relative distance, and each is clamped at zero.
			double delta = ( forcedIndex - originalIndex );
			ActualScrollIndex = Math.Max( 0, ActualScrollIndex + delta );
			TargetIndex = Math.Max( 0, TargetIndex + delta );
			m_startIndex = Math.Max( 0, m_startIndex + delta );
		}

		internal double RoundIndexToClosestItem( double index )
		{
			if( AverageItemSize > 0 )
			{
				// The threshold is in pixels, so with 60 px items indexes within 0.1 of a whole
				// number snap to it; between those bands the index is left fractional.
				double lowerThreshold = ScrollManager.RoundingThreshold / AverageItemSize;
				double higherThreshold = 1.0 - lowerThreshold;

				double fraction = index % 1.0;

				if( fraction == 0 )
					return index; // The scroll offset is already an integer
				else if( fraction > higherThreshold )
					return Math.Ceiling( index ); // Round up
				else if( fraction < lowerThreshold )
					return Math.Floor( index ); // Round down
			}

			return index;
		}

		/// <summary>
		/// Updates the current ScrollIndex
		/// </summary>
		/// <param name="index">The new scroll index</param>
		/// <param name="duration">The animation duration</param>
		/// <param name="easingFunction">The animation easing function</param>
		/// <param name="navigationAction">The navigation action that triggered the scrolling manager to start</param>
		internal void ScrollToIndex( double index, int duration, IEasingFunction easingFunction, PanelNavigationActionBase navigationAction )
		{
			ListBox listBox = m_parentPanel.ParentListBox;

			if( ( listBox != null ) && ( listBox.IsLocked ) )
				return;

			bool wasScrollManagerActive = IsScrollManagerActive;
			// Pauses the running storyboard so it stops driving the index before the new target
			// and start are taken.
			if( wasScrollManagerActive )
				m_scrollStoryboard.Pause();

			if( ActiveNavigationAction != navigationAction )
			{
				ActiveNavigationAction = navigationAction;
			}

			TargetIndex = index;
			// Starts from the current index, so a retarget mid-scroll continues smoothly from
			// where it is.
			m_startIndex = ActualScrollIndex;
			m_animationDuration = duration;
			m_animationEasingFunction = easingFunction;

			if( duration > 0 )
			{
				StartScrollStoryboard();
				IsScrollManagerActive = true;
			}
			else
			{
				StopScrollStoryboard();

				// With no duration the jump is immediate and completion is raised at once.
				ActualScrollIndex = TargetIndex;
				RaiseActualScrollIndexChanged();

				RaiseScrollingCompleted();
			}
		}

		/// <summary>
		/// Updates the animation settings
		/// </summary>
		/// <param name="scrollableRange">The current scrollable range</param>
		internal void UpdateAnimationSettings( double scrollableRange )
		{
			if( this.IsScrollManagerActive )
			{
				// Clamps the animation when the scrollable range has shrunk below the target.
				if( TargetIndex > scrollableRange )
				{
					UpdateScrollAnimationTarget( scrollableRange );
				}
				else if( ActiveNavigationAction != null )
				{
					double navigationTargetScrollIndex = ActiveNavigationAction.CalculateTargetScrollIndex();

					// Changes in the distance between the provided navigation positions (item container size and panel size changes)
					// must be accounted for.
					if( !LayoutUtils.AreClose( navigationTargetScrollIndex, TargetIndex ) )
					{
						UpdateScrollAnimationTarget( navigationTargetScrollIndex );
					}
				}
			}
		}

		private void UpdateScrollAnimationTarget( double newTarget )
		{
			DoubleAnimation targetAnimation = this.m_scrollStoryboard.Children[0] as DoubleAnimation;
			if( targetAnimation != null )
			{
				if( ( targetAnimation.From != null ) && ( targetAnimation.To != null ) )
				{
					double oldTarget = targetAnimation.To.Value;

					// With KeyFrame animations, the current position and state of an animation is queried and it's From and To values are updated
					// so that the animation starts from the new starting position.
					double relativePosition = ( AnimatedActualScrollIndex - targetAnimation.From.Value ) / ( oldTarget - targetAnimation.From.Value );
					if( relativePosition < 1 )
					{
						targetAnimation.To = newTarget;
						// Moves From back so that, at the same progress, the animation value stays
						// put while To changes; at progress 1 or more nothing changes.
						targetAnimation.From = targetAnimation.From - ( ( ( double )( relativePosition * ( newTarget - oldTarget ) ) ) / ( 1 - relativePosition ) );
					}
				}
			}

			TargetIndex = newTarget;
		}

		private void Shutdown()
		{
			StopScrollStoryboard();

			// This handles the situation when a StopScrolling is requested from the API
			// The storyboard won't be running, but the ScrollManager is still active
			if( IsScrollManagerActive )
			{
				RaiseScrollingCompleted();
			}
		}

		private void RaiseActualScrollIndexChanged()
		{
			if( ActualScrollIndexChanged != null )
			{
				ActualScrollIndexChanged( this, EventArgs.Empty );
			}
		}

		private void RaiseScrollingCompleted()
		{
			// Cleared before raising so handlers see the manager as idle.
			IsScrollManagerActive = false;

			var averageContainerSize = m_parentPanel.GetAverageContainerSize();
			// Compared in pixels so small index differences on large containers still count.
			if( ActiveNavigationAction != null && !LayoutUtils.AreClose( (ActualScrollIndex * averageContainerSize), ActiveNavigationAction.CalculateTargetScrollIndex() * averageContainerSize ) )
			{
				// Update the AnimatedActualScrollIndex value because it drives the 
				// ActualScrollIndex value in the Panel and the panel needs to know 
				// the actual target position to properly match the target item or 
				// group header when it arranges its content at the end of the manual scrolling.
				AnimatedActualScrollIndex = ActiveNavigationAction.CalculateTargetScrollIndex();
			}

			if( ScrollCompleted != null )
			{
				ScrollCompleted( this, new ScrollCompletedEventArgs( ActiveNavigationAction ) );
			}

			// Clear the active navigation action after notifying the Panel, so it has
			// a chance to "finalize" the scroll if needed.
			ActiveNavigationAction = null;
		}

		private void StartScrollStoryboard()
		{
			// Clear any running Storyboards
			StopScrollStoryboard();

			DoubleAnimation scrollAnimation = new DoubleAnimation();
			scrollAnimation.From = m_startIndex;
			scrollAnimation.To = TargetIndex;
			scrollAnimation.Duration = TimeSpan.FromMilliseconds( m_animationDuration );
			scrollAnimation.EasingFunction = m_animationEasingFunction;
			// The animation targets this object's private property, which feeds ActualScrollIndex
			// through the change callback.
			Storyboard.SetTarget( scrollAnimation, this );
			Storyboard.SetTargetProperty( scrollAnimation, new PropertyPath( ScrollManager.AnimatedActualScrollIndexProperty ) );

			m_scrollStoryboard = new Storyboard();
			m_scrollStoryboard.Children.Add( scrollAnimation );
			m_scrollStoryboard.Completed += new EventHandler( OnScrollStoryboardCompleted );
			m_scrollStoryboard.Begin();
		}

		private void StopScrollStoryboard()
		{
			if( m_scrollStoryboard == null )
				return;

			// Unhooked so a stopped storyboard cannot complete later and shut down a newer scroll.
			m_scrollStoryboard.Completed -= new EventHandler( OnScrollStoryboardCompleted );
			m_scrollStoryboard.Pause();
			m_scrollStoryboard = null;
		}

		private void OnScrollStoryboardCompleted( object sender, EventArgs e )
		{
			Shutdown();
		}
	}
}
