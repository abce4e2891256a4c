// Stand-in for Prism 4's region behaviors: IRegionBehavior, RegionBehavior, the region's behavior collection and the factory
// of the behaviors every adapted region gets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionBehavior
    {
        IRegion Region { get; set; }

        void Attach();
    }

    /// <summary>
    /// A behavior is attached once, to one region.
    /// </summary>
    public abstract class RegionBehavior : IRegionBehavior
    {
        private IRegion region;

        public IRegion Region
        {
            get { return this.region; }
            set
            {
                if (this.IsAttached)
                {
                    throw new InvalidOperationException("The region cannot be changed after the behavior is attached.");
                }

                this.region = value;
            }
        }

        public bool IsAttached { get; private set; }

        public void Attach()
        {
            if (this.region == null)
            {
                throw new InvalidOperationException("The behavior needs a region before it is attached.");
            }

            this.IsAttached = true;
            this.OnAttach();
        }

        protected abstract void OnAttach();
    }

    public interface IRegionBehaviorCollection : IEnumerable<KeyValuePair<string, IRegionBehavior>>
    {
        /// <summary>
        /// Attaches the behavior to the region; a key can be used once.
        /// </summary>
        void Add(string key, IRegionBehavior regionBehavior);

        bool ContainsKey(string key);

        IRegionBehavior this[string key] { get; }
    }

    public class RegionBehaviorCollection : IRegionBehaviorCollection
    {
        private readonly IRegion region;
        private readonly Dictionary<string, IRegionBehavior> behaviors = new Dictionary<string, IRegionBehavior>();

        public RegionBehaviorCollection(IRegion region)
        {
            this.region = region;
        }

        public IRegionBehavior this[string key]
        {
            get { return this.behaviors[key]; }
        }

        public void Add(string key, IRegionBehavior regionBehavior)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (regionBehavior == null)
            {
                throw new ArgumentNullException("regionBehavior");
            }

            if (this.behaviors.ContainsKey(key))
            {
                throw new ArgumentException("The region already has a behavior with the key " + key + ".", "key");
            }

            this.behaviors.Add(key, regionBehavior);
            regionBehavior.Region = this.region;
            regionBehavior.Attach();
        }

        public bool ContainsKey(string key)
        {
            return this.behaviors.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<string, IRegionBehavior>> GetEnumerator()
        {
            return this.behaviors.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// The behavior types, by key, that region adapters attach to every region they create.
    /// </summary>
    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);

        IRegionBehavior CreateFromKey(string key);
    }

    [Export(typeof(IRegionBehaviorFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly Dictionary<string, Type> registeredBehaviors = new Dictionary<string, Type>();

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (!typeof(IRegionBehavior).IsAssignableFrom(behaviorType))
            {
                throw new ArgumentException(behaviorType + " is not a region behavior.", "behaviorType");
            }

            if (!this.registeredBehaviors.ContainsKey(behaviorKey))
            {
                this.registeredBehaviors.Add(behaviorKey, behaviorType);
            }
        }

        public IRegionBehavior CreateFromKey(string key)
        {
            // Prism resolves the behavior type through its service locator, so constructor
            // dependencies are injected. This stub uses Activator.CreateInstance, which needs a
            // public parameterless constructor. Here an unknown key throws KeyNotFoundException,
            // where Prism throws ArgumentException.
            return (IRegionBehavior)Activator.CreateInstance(this.registeredBehaviors[key]);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return this.registeredBehaviors.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
