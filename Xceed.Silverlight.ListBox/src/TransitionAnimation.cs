/*
 * Animates list box containers from their layout before a change to their layout after it.
 * Initialize records each container's current, possibly mid-animation, position, size, opacity,
 * rotation and scale. StartTransitionAnimation records the target values, diffs the two snapshots
 * per container and lets the subclass prepare each changed container. It then drives the
 * containers on every CompositionTarget.Rendering frame until each reports done or Duration has
 * elapsed. The calls must come in order: Initialize, then StartTransitionAnimation, then the
 * Completed event, which re-arms the instance for another Initialize.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Xceed.Silverlight.Utils;

namespace Xceed.Silverlight.ListBox
{
    /// <summary>
    /// Base for transitions whose per-container behaviour comes from the abstract Core hooks; this
    /// class owns the snapshots, the frame loop and the completion bookkeeping.
    /// </summary>
    internal abstract class TransitionAnimation
    {
        /// <summary>
        /// Raised once per Initialize/Start cycle and carries the state object given to Initialize;
        /// it fires even when no container needed animating.
        /// </summary>
        internal event EventHandler<TransitionAnimationEventArgs> Completed;

        internal TransitionAnimation( int duration )
        {
            this.Duration = duration;
        }

        /// <summary>
        /// Milliseconds, since OnRendering divides the Environment.TickCount difference by it; for
        /// example, 400 makes a container reach normalized time 0.25 after 100 ms.
        /// </summary>
        internal double Duration
        {
            get;
            set;
        }

        /// <summary>
        /// Set to false by Initialize and to true by OnCompleted, just before Completed is raised.
        /// </summary>
        internal bool HasCompleted
        {
            get;
            private set;
        }

        /// <summary>
        /// True only while OnRendering is subscribed to CompositionTarget.Rendering;
        /// StartTransitionAnimation refuses to run again while it is set.
        /// </summary>
        internal bool IsRunning
        {
            get;
            private set;
        }

        /// <summary>
        /// Tick count taken when the frame loop subscribes; every frame measures elapsed time from
        /// it.
        /// </summary>
        private int StartTime
        {
            get;
            set;
        }

        /// <summary>
        /// Exposes the live list of containers still animating, not a copy, so changes by callers
        /// affect the frame loop.
        /// </summary>
        internal List<ListBoxContainer> HandledItems
        {
            get
            {
                return m_handledItems;
            }
        }

        /// <summary>
        /// First step of a cycle: snapshots the containers as they currently appear and defers
        /// their size updates until StartTransitionAnimation ends the deferral; it throws if a
        /// previous cycle has not completed.
        /// </summary>
        internal void Initialize( IEnumerable<ListBoxContainer> containers, object state )
        {
            if( containers == null )
            {
                throw new ArgumentNullException( "containers" );
            }

            if( m_initialized )
            {
                throw new InvalidOperationException( "An attempt was made to initialize a TransitionAnimation that is already initialized." );
            }

            // Kept until OnCompleted hands it back through TransitionAnimationEventArgs.
            m_state = state;

            // Drops a snapshot left from a previous cycle before taking the new one.
            if( m_initialLayoutInformation != null )
            {
                m_initialLayoutInformation.Clear();
                m_initialLayoutInformation = null;
            }

            // Passing true captures current, mid-animation values, so a transition that interrupts
            // another one starts from where the element visibly is.
            m_initialLayoutInformation = CreateLayoutInformation( containers, true );

            // Each deferral begun here is ended at the end of StartTransitionAnimation.
            foreach( ListBoxContainer element in m_initialLayoutInformation.Keys )
            {
                element.BeginSizeUpdateDeferring();
            }

            this.HasCompleted = false;
            m_initialized = true;
        }

        /// <summary>
        /// Second step: snapshots the target layout, diffs it against the Initialize snapshot and
        /// runs a time-0 update on each changed container; the frame loop starts only if some
        /// container is not finished at time 0.
        /// </summary>
        internal void StartTransitionAnimation( IEnumerable<ListBoxContainer> containers )
        {
            if( containers == null )
            {
                throw new ArgumentNullException( "containers" );
            }

            if( !m_initialized )
            {
                throw new InvalidOperationException( "An attempt was made to start an uninitialized TransitionAnimation." );
            }

            if( this.IsRunning )
            {
                throw new InvalidOperationException( "An attempt was made to start a TransitionAnimation that has already been started." );
            }

            // Containers left from an earlier cycle are dropped.
            m_handledItems.Clear();

            // Passing false captures the Absolute target values that the layout ends at.
            Dictionary<ListBoxContainer, ElementLayoutInfo> newLayout = CreateLayoutInformation( containers, false );

            // A container present in both snapshots gets a second deferral here, and the two loops
            // at the end end it twice.
            foreach( ListBoxContainer element in newLayout.Keys )
            {
                element.BeginSizeUpdateDeferring();
            }

            // Yields one entry per changed, added or removed container; containers whose values
            // all stayed close are absent.
            Dictionary<ListBoxContainer, LayoutChangeInfo> changeInfos = this.CompareLayouts( m_initialLayoutInformation, newLayout );
            // The subclass sees and may alter the whole set of changes before any container is
            // prepared.
            this.DetermineLayoutChangesCore( changeInfos );

            ListBoxContainer changedContainer;
            LayoutChangeInfo changeInfo;

            foreach( KeyValuePair<ListBoxContainer, LayoutChangeInfo> containerMapping in changeInfos )
            {
                changedContainer = containerMapping.Key;
                changeInfo = containerMapping.Value;

                // PrepareContainerCore returning false leaves the container out of the transition
                // entirely.
                if( this.PrepareContainer( changedContainer, changeInfo ) )
                {
                    // The time-0 update puts the container at its starting state immediately,
                    // before the first rendered frame.
                    if( !this.UpdateContainer( 0, changedContainer ) )
                    {
                        // If the animation hasn't completed after 0.0 time, it means it requires
                        // at least another run.
                        m_handledItems.Add( changedContainer );
                    }
                }
            }

            // The applications of containers must be done in the reverse order of
            // the calls to BeginSizeUpdate.
            // This is because each time EndSizeUpdate is called, the container's
            // size is updated to its maximum possible size.
            foreach( ListBoxContainer element in newLayout.Keys )
            {
                element.EndSizeUpdateDeferring();
            }

            foreach( ListBoxContainer element in m_initialLayoutInformation.Keys )
            {
                element.EndSizeUpdateDeferring();
            }

            // With no container needing more time, completion is signalled synchronously and
            // Rendering is never subscribed.
            if( m_handledItems.Count > 0 )
            {
                //we start.
                CompositionTarget.Rendering += this.OnRendering;
                this.IsRunning = true;
                this.StartTime = Environment.TickCount;
            }
            else
            {
                this.OnCompleted();
            }
        }

        /// <summary>
        /// Builds one snapshot entry per container; Dictionary.Add throws ArgumentException if the
        /// same container appears twice in the input.
        /// </summary>
        private static Dictionary<ListBoxContainer, ElementLayoutInfo> CreateLayoutInformation( IEnumerable<ListBoxContainer> listBoxElements, bool includeActualAnimationInfo )
        {
            Dictionary<ListBoxContainer, ElementLayoutInfo> layout = new Dictionary<ListBoxContainer, ElementLayoutInfo>();

            ElementLayoutInfo elementInfo;
            Point containerOffset;

            foreach( ListBoxContainer listBoxElement in listBoxElements )
            {
                elementInfo = new ElementLayoutInfo();

                containerOffset = listBoxElement.AbsoluteOffset;

                // The flag picks between the values now on screen (Current/Actual) and the target
                // (Absolute) values.
                if( includeActualAnimationInfo )
                {
                    containerOffset = listBoxElement.CurrentOffset;

                    elementInfo.Height = listBoxElement.ActualElementHeight;
                    elementInfo.Width = listBoxElement.ActualElementWidth;
                    elementInfo.Opacity = listBoxElement.Opacity;
                    elementInfo.Angle = listBoxElement.Rotation.Angle;
                    elementInfo.ScaleFactor = listBoxElement.Scale.ScaleX;
                }
                else
                {
                    containerOffset = listBoxElement.AbsoluteOffset;

                    elementInfo.Height = listBoxElement.AbsoluteElementHeight;
                    elementInfo.Width = listBoxElement.AbsoluteElementWidth;
                    elementInfo.Opacity = listBoxElement.AbsoluteOpacity;
                    elementInfo.Angle = listBoxElement.AbsoluteRotationAngle;
                    elementInfo.ScaleFactor = listBoxElement.AbsoluteScaleFactor;
                }

                elementInfo.PositionX = containerOffset.X;
                elementInfo.PositionY = containerOffset.Y;
                // Maximum sizes are read from the Absolute values in both modes.
                elementInfo.MaximumHeight = listBoxElement.AbsoluteMaximumHeight;
                elementInfo.MaximumWidth = listBoxElement.AbsoluteMaximumWidth;

                layout.Add( listBoxElement, elementInfo );
            }

            return layout;
        }

        /// <summary>
        /// Splits containers into kept, removed (only in the reference) and added (only in the new
        /// layout); kept ones are compared value by value.
        /// </summary>
        private Dictionary<ListBoxContainer, LayoutChangeInfo> CompareLayouts( Dictionary<ListBoxContainer, ElementLayoutInfo> referenceLayout, Dictionary<ListBoxContainer, ElementLayoutInfo> newLayout )
        {
            var result = new Dictionary<ListBoxContainer, LayoutChangeInfo>();

            // Prepare the lists that will contain the removed and added elements.
            // As we iterate through the new layout info, the elements that are
            // still part of both layouts are taken out of these lists.
            var removedElements = new List<ListBoxContainer>( referenceLayout.Keys );
            var addedElements = new List<ListBoxContainer>( newLayout.Keys );

            ElementLayoutInfo referenceElementLayoutInfo;
            ListBoxContainer currentElement;

            // Fill the changeInfos dictionary with the changed elements.
            foreach( KeyValuePair<ListBoxContainer, ElementLayoutInfo> newElementMap in newLayout )
            {
                currentElement = newElementMap.Key;

                // A container missing from the reference is new; the Remove call finds nothing to
                // remove, and the container stays in addedElements.
                if( !referenceLayout.TryGetValue( currentElement, out referenceElementLayoutInfo ) )
                {
                    // New element, keep it in the added elements.
                    removedElements.Remove( currentElement );
                    continue;
                }

                // Element present in both layouts, compare its layout infos.
                addedElements.Remove( currentElement );
                // What remains in the two lists after this loop is exactly the removed and added
                // containers.
                removedElements.Remove( currentElement );

                LayoutChangeInfo changeInfo = this.CompareLayoutInfos( referenceElementLayoutInfo, newElementMap.Value );

                // Null means no value moved beyond LayoutUtils.AreClose, so the container gets no
                // entry.
                if( changeInfo != null )
                {
                    changeInfo.ChangeType = ChangeType.ElementChanged;
                    result.Add( currentElement, changeInfo );
                }
            }

            // Get the removed elements and feature them in the animation.
            LayoutChangeInfo elementChangeInfo;

            foreach( ListBoxContainer removedElement in removedElements )
            {
                elementChangeInfo = this.CreateLayoutChangeInfo();
                elementChangeInfo.ChangeType = ChangeType.ElementRemoved;
                // Uses the container's current Opacity, so a removed element fades from whatever
                // opacity it shows now.
                elementChangeInfo.OpacityChange = -removedElement.Opacity;

                result.Add( removedElement, elementChangeInfo );
            }

            // Get the added elements and feature them in the animation.
            LayoutChangeInfo addedElementChangeInfo;

            foreach( ListBoxContainer addedElement in addedElements )
            {
                addedElementChangeInfo = this.CreateLayoutChangeInfo();
                // Uses the target AbsoluteOpacity of the added element.
                addedElementChangeInfo.OpacityChange = addedElement.AbsoluteOpacity;
                addedElementChangeInfo.ChangeType = ChangeType.ElementAdded;

                result.Add( addedElement, addedElementChangeInfo );
            }

            return result;
        }

        /// <summary>
        /// Returns per-property deltas as reference minus new, so adding a delta to the new value
        /// gives back the old one; it returns null when every delta is empty.
        /// </summary>
        private LayoutChangeInfo CompareLayoutInfos( ElementLayoutInfo referenceLayoutInfo, ElementLayoutInfo newLayoutInfo )
        {
            LayoutChangeInfo layoutChangeInfo = this.CreateLayoutChangeInfo();

            if( !LayoutUtils.AreClose( referenceLayoutInfo.PositionX, newLayoutInfo.PositionX ) )
            {
                // For example, old X 100 and new X 40 give XChange 60.
                layoutChangeInfo.XChange = referenceLayoutInfo.PositionX - newLayoutInfo.PositionX;
            }
            if( !LayoutUtils.AreClose( referenceLayoutInfo.PositionY, newLayoutInfo.PositionY ) )
            {
                layoutChangeInfo.YChange = referenceLayoutInfo.PositionY - newLayoutInfo.PositionY;
            }

            if( !LayoutUtils.AreClose( referenceLayoutInfo.Width, newLayoutInfo.Width ) )
            {
                layoutChangeInfo.WidthChange = referenceLayoutInfo.Width - newLayoutInfo.Width;
            }
            if( !LayoutUtils.AreClose( referenceLayoutInfo.Height, newLayoutInfo.Height ) )
            {
                layoutChangeInfo.HeightChange = referenceLayoutInfo.Height - newLayoutInfo.Height;
            }

            if( !LayoutUtils.AreClose( referenceLayoutInfo.MaximumWidth, newLayoutInfo.MaximumWidth ) )
            {
                layoutChangeInfo.MaximumWidthChange = referenceLayoutInfo.MaximumWidth - newLayoutInfo.MaximumWidth;
            }
            if( !LayoutUtils.AreClose( referenceLayoutInfo.MaximumHeight, newLayoutInfo.MaximumHeight ) )
            {
                layoutChangeInfo.MaximumHeightChange = referenceLayoutInfo.MaximumHeight - newLayoutInfo.MaximumHeight;
            }

            if( !LayoutUtils.AreClose( referenceLayoutInfo.Opacity, newLayoutInfo.Opacity ) )
            {
                layoutChangeInfo.OpacityChange = referenceLayoutInfo.Opacity - newLayoutInfo.Opacity;
            }

            if( !LayoutUtils.AreClose( referenceLayoutInfo.Angle, newLayoutInfo.Angle ) )
            {
                layoutChangeInfo.AngleChange = referenceLayoutInfo.Angle - newLayoutInfo.Angle;
            }

            if( !LayoutUtils.AreClose( referenceLayoutInfo.ScaleFactor, newLayoutInfo.ScaleFactor ) )
            {
                layoutChangeInfo.ScaleChange = referenceLayoutInfo.ScaleFactor - newLayoutInfo.ScaleFactor;
            }

            // Only properties that differ were set above, so an unchanged container yields an
            // empty info and null is returned.
            if( layoutChangeInfo.IsEmpty )
            {
                return null;
            }

            return layoutChangeInfo;
        }

        internal abstract void AddContainer( ListBoxContainer container );
        /// <summary>
        /// Called once per StartTransitionAnimation, after the diff and before any container is
        /// prepared.
        /// </summary>
        internal abstract void DetermineLayoutChangesCore( Dictionary<ListBoxContainer, LayoutChangeInfo> changedElements );
        /// <summary>
        /// Returns whether the container takes part in this transition.
        /// </summary>
        internal abstract bool PrepareContainerCore( ListBoxContainer container, LayoutChangeInfo changeInfo );
        /// <summary>
        /// Receives a value from 0 to 1 and returns true once the container has finished animating.
        /// </summary>
        internal abstract bool UpdateContainerCore( double normalizedElapsedTime, ListBoxContainer container );
        /// <summary>
        /// Runs after the base removes the container's animations, either when the container
        /// finishes or when time runs out.
        /// </summary>
        internal abstract void CleanContainerCore( ListBoxContainer container );

        /// <summary>
        /// Subclasses can override this to supply a derived info type; every change info in the
        /// diff is created through it.
        /// </summary>
        internal virtual LayoutChangeInfo CreateLayoutChangeInfo()
        {
            return LayoutChangeInfo.CreateDefaultLayoutChangeInfo();
        }

        /// <summary>
        /// Linear decay of a delta: change × (1 − t). With XChange 60 it gives 60 at t=0, 45 at
        /// t=0.25 and 0 at t=1.
        /// </summary>
        internal static double ComputeLayoutInfoValue( double normalizedElapsedTime, double requiredChange )
        {
            return requiredChange + ( normalizedElapsedTime * -requiredChange );
        }

        internal bool PrepareContainer( ListBoxContainer container, LayoutChangeInfo changeInfo )
        {
            return this.PrepareContainerCore( container, changeInfo );
        }

        /// <summary>
        /// Applies the subclass update, then always refreshes the container's layout transform and
        /// size, so every frame is pushed to the container even when the container is finished.
        /// </summary>
        internal bool UpdateContainer( double normalizedElapsedTime, ListBoxContainer container )
        {
            var result = this.UpdateContainerCore( normalizedElapsedTime, container );
            container.UpdateLayoutTransform();
            container.UpdateSize();

            return result;
        }

        /// <summary>
        /// Passes this instance with each animation kind to RemoveAnimation, then lets the subclass
        /// release its own per-container state.
        /// </summary>
        private void CleanContainer( ListBoxContainer container )
        {
            container.RemoveAnimation( typeof( PositionAnimation ), this );
            container.RemoveAnimation( typeof( SizeAnimation ), this );
            container.RemoveAnimation( typeof( OpacityAnimation ), this );
            container.RemoveAnimation( typeof( RotateAnimation ), this );
            container.RemoveAnimation( typeof( SizeAnimation ), this );
            container.RemoveAnimation( typeof( ScaleAnimation ), this );

            this.CleanContainerCore( container );
        }

        /// <summary>
        /// Per-frame driver: computes normalized time, advances each container and removes the ones
        /// that report done.
        /// </summary>
        private void OnRendering( object sender, EventArgs e )
        {
            int elapsedTime = Environment.TickCount - this.StartTime;
            // Elapsed milliseconds over Duration; for example, 500 ms with Duration 400 gives
            // 1.25, which is clamped to 1.
            double normalizedElapsedTime = elapsedTime / (double)this.Duration;
            normalizedElapsedTime = Math.Min( 1.0, normalizedElapsedTime );

            // Iterates over a copy because finished containers are removed from m_handledItems
            // inside the loop.
            ListBoxContainer[] changedContainersArray = new ListBoxContainer[ m_handledItems.Count ];
            m_handledItems.CopyTo( changedContainersArray, 0 );

            foreach( var container in changedContainersArray )
            {
                if( this.UpdateContainer( normalizedElapsedTime, container ) )
                {
                    // The animation has completed for this. Remove it from the list and clean it up.
                    this.CleanContainer( container );
                    m_handledItems.Remove( container );
                }
            }

            // Clean the containers if this animation has completed and there is still something to clean
            if( normalizedElapsedTime >= 1.0 && m_handledItems.Count > 0 )
            {
                // At time 1, any container whose hook still did not report done is cleaned up
                // anyway, so the transition cannot outlast Duration.
                foreach( var container in m_handledItems )
                {
                    this.CleanContainer( container );
                }

                m_handledItems.Clear();
            }

            // Completion waits until no container is left animating.
            if( m_handledItems.Count == 0 )
            {
                this.OnCompleted();
            }
        }

        /// <summary>
        /// Ends a cycle; it is reached either from the frame loop or directly from
        /// StartTransitionAnimation when nothing needed animating.
        /// </summary>
        private void OnCompleted()
        {
            // Unsubscribes only if the frame loop was started, which keeps the Rendering
            // subscription balanced.
            if( this.IsRunning )
            {
                this.IsRunning = false;
                CompositionTarget.Rendering -= this.OnRendering;
            }

            this.HasCompleted = true;

            if( this.Completed != null )
            {
                // m_initialized is still true here, so calling Initialize from a Completed handler
                // throws.
                this.Completed( this, new TransitionAnimationEventArgs( m_state ) );
            }

            // Resetting this flag is what allows the next Initialize.
            m_initialized = false;
        }

        /// <summary>
        /// Opaque caller object, passed through to the Completed event unchanged.
        /// </summary>
        object m_state;
        /// <summary>
        /// Set by Initialize and cleared by OnCompleted; it gates both Initialize and
        /// StartTransitionAnimation.
        /// </summary>
        bool m_initialized;

        /// <summary>
        /// Containers the frame loop still updates; the list is filled by StartTransitionAnimation
        /// and emptied as containers finish.
        /// </summary>
        private readonly List<ListBoxContainer> m_handledItems = new List<ListBoxContainer>();
        /// <summary>
        /// Snapshot taken by Initialize, read by StartTransitionAnimation as the reference layout.
        /// </summary>
        Dictionary<ListBoxContainer, ElementLayoutInfo> m_initialLayoutInformation;

        /// <summary>
        /// Value-type snapshot of one container's geometry and appearance, copied into the
        /// dictionaries and compared field by field in CompareLayoutInfos.
        /// </summary>
        struct ElementLayoutInfo
        {
            public double PositionX
            {
                get;
                set;
            }
            public double PositionY
            {
                get;
                set;
            }

            public double Width
            {
                get;
                set;
            }
            public double Height
            {
                get;
                set;
            }

            public double MaximumHeight
            {
                get;
                set;
            }
            public double MaximumWidth
            {
                get;
                set;
            }

            public double Opacity
            {
                get;
                set;
            }

            public double Angle
            {
                get;
                set;
            }

            public double ScaleFactor
            {
                get;
                set;
            }
        }
    }
}
