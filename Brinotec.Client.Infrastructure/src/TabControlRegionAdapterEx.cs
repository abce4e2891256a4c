using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using System.Windows.Controls;

namespace Brinotec.Client.Infrastructure
{
    /// <summary>
    /// Adapts a TabControl to an IRegion for use within the Composition.
    /// </summary>
    [Export(typeof(TabControlRegionAdapter))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TabControlRegionAdapterEx : TabControlRegionAdapter
    {        
        /// <summary>
        /// Initializes a new instance of the <see cref="TabControlRegionAdapter"/> class.
        /// </summary>
        /// <param name="regionBehaviorFactory">The factory used to create the region behaviors to attach to the created regions.</param>
        [ImportingConstructor]
        public TabControlRegionAdapterEx(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {            
        }

        /// <summary>
        /// Attach new behaviors
        /// </summary>
        /// <param name="region">The new region being used</param>
        /// <param name="regionTarget">The object to attach to.</param>
        /// <remarks>
        /// Adds the inherited behaviors and the <see cref="ClearChildViewsRegionBehavior"/> to support marking views to be automatically removed from their region when they're deactivated.
        /// </remarks>
        protected override void AttachBehaviors(IRegion region, TabControl regionTarget)
        {
            // Checked before calling base, because region.Behaviors is read below and the base
            // call relies on the same argument.
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }

            //add inherited behaviors
            base.AttachBehaviors(region, regionTarget);

            //add clear child views behavior
            if (!region.Behaviors.ContainsKey(ClearChildViewsRegionBehavior.BehaviorKey))
            {
                // The key check prevents a duplicate-key failure when a behavior under this key is
                // already attached. Otherwise Add would throw on the second attach.
                region.Behaviors.Add(ClearChildViewsRegionBehavior.BehaviorKey,
                    new ClearChildViewsRegionBehavior());
            }
        }
    }
}
