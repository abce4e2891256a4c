// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.ScheduleView.dll): resources, categories and time markers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A resource (a column of the schedule) that appointments and slots belong to.
    /// </summary>
    public interface IResource
    {
        string ResourceName { get; }

        string DisplayName { get; }

        string ResourceType { get; }
    }

    /// <summary>
    /// A named group of resources.
    /// </summary>
    public interface IResourceType
    {
        string Name { get; }

        string DisplayName { get; }

        ResourceCollection Resources { get; }
    }

    public class ResourceType : IResourceType
    {
        private readonly ResourceCollection resources = new ResourceCollection();

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public bool AllowMultipleSelection { get; set; }

        public ResourceCollection Resources
        {
            get { return this.resources; }
        }
    }

    public class ResourceCollection : ObservableCollection<IResource>
    {
        public void AddRange(IEnumerable<IResource> resources)
        {
            foreach (var resource in new List<IResource>(resources))
            {
                this.Add(resource);
            }
        }
    }

    /// <summary>
    /// Groups the schedule by the resources of one resource type.
    /// </summary>
    public class ResourceGroupDescription
    {
        public string ResourceType { get; set; }

        public bool ShowNullGroup { get; set; }
    }

    public class GroupDescriptionCollection : ObservableCollection<ResourceGroupDescription>
    {
    }

    /// <summary>
    /// A named appointment category; two categories are equal when their names are.
    /// </summary>
    public interface ICategory
    {
        string CategoryName { get; }
    }

    public class Category : ICategory, IEquatable<ICategory>
    {
        public string CategoryName { get; set; }

        public Brush CategoryBrush { get; set; }

        public bool Equals(ICategory other)
        {
            return other != null && string.Equals(this.CategoryName, other.CategoryName, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ICategory);
        }

        public override int GetHashCode()
        {
            return this.CategoryName == null ? 0 : this.CategoryName.GetHashCode();
        }
    }

    /// <summary>
    /// A coloured marker shown on an appointment.
    /// </summary>
    public interface ITimeMarker
    {
        string TimeMarkerName { get; }

        Brush TimeMarkerBrush { get; }
    }

    public class TimeMarker : ITimeMarker
    {
        public TimeMarker(string timeMarkerName, Brush timeMarkerBrush)
        {
            this.TimeMarkerName = timeMarkerName;
            this.TimeMarkerBrush = timeMarkerBrush;
        }

        public string TimeMarkerName { get; private set; }

        public Brush TimeMarkerBrush { get; private set; }
    }
}
