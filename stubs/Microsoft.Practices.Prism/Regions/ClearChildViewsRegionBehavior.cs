// Stand-in for Prism 4's ClearChildViewsRegionBehavior (in Microsoft.Practices.Prism.Regions, where its caller looks for it).
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// When the region leaves its region manager, the views marked with ClearChildViews lose their own region manager, so
    /// the regions nested in them are let go as well.
    /// </summary>
    public class ClearChildViewsRegionBehavior : RegionBehavior
    {
        public const string BehaviorKey = "ClearChildViews";

        public static readonly DependencyProperty ClearChildViewsProperty =
            DependencyProperty.RegisterAttached("ClearChildViews", typeof(bool), typeof(ClearChildViewsRegionBehavior), new PropertyMetadata(false));

        public static bool GetClearChildViews(DependencyObject target)
        {
            return (bool)target.GetValue(ClearChildViewsProperty);
        }

        public static void SetClearChildViews(DependencyObject target, bool value)
        {
            target.SetValue(ClearChildViewsProperty, value);
        }

        protected override void OnAttach()
        {
            this.Region.PropertyChanged += this.OnRegionPropertyChanged;
        }

        private void OnRegionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RegionManager" && this.Region.RegionManager == null)
            {
                foreach (var view in this.Region.Views.OfType<DependencyObject>().Where(GetClearChildViews))
                {
                    view.ClearValue(RegionManager.RegionManagerProperty);
                }
            }
        }
    }
}
