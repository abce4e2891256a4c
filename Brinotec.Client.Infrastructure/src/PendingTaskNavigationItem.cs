namespace Brinotec.Client.Infrastructure
{
    using System;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Regions;
    using System.Windows.Controls;
    using System.Windows;

    /// <summary>
    /// A model for a pending task to be shown in the left navigation list
    /// </summary>
    public class PendingTaskNavigationItem
    {
        public object Context { get; set; }
        public object Subject { get; set; }
        public string Key
        {
            // Throws if Context or Subject is null. For example, Context "P1", Subject "Vitals"
            // and NavigationView "TaskView" give "P1/Vitals/TaskView". Parts containing "/" can
            // produce equal keys for different items.
            get { return Context.ToString() + "/" + Subject.ToString() + "/" + NavigationView; }
        }

        public string DisplayName { get; set; }
        public string NavigationView { get; set; }
        public UriQuery Query { get; set; }
        public Image Image { get; set; }

        /// <summary>
        /// An execute Action representing what to do with the pendingTask
        /// </summary>
        public Action<PendingTaskNavigationItem, Action<NavigationResult>> Execute
        {
            get;
            set;
        }

        /// <summary>
        /// Equality depends on Key alone. DisplayName, Query, Image and Execute are ignored, and a
        /// non-item or null argument returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            PendingTaskNavigationItem castObj = obj as PendingTaskNavigationItem;
            if (castObj == null)
            {
                return false;
            }

            return this.Key.Equals(castObj.Key);
        }
    }
}
