/*
 * A collection of data paths, in generic and non-generic form, that tracks group expansion. It
 * collapses or expands one or all groups, has nullable any-collapsed and any-expanded flags, and
 * raises events around each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
	internal interface IGroupCollection : ICollection<DataPath>, ICollection
	{
		bool IsCollapsedByDefault { get; }

		bool? AnyCollapsedGroup { get; }
		bool? AnyExpandedGroup { get; }

		event EventHandler<GroupCollectionChangedEventArgs> CollectionChanging;
		event EventHandler<GroupCollectionChangedEventArgs> CollectionChanged;

		void CollapseAll();
		void ExpandAll();

		void Collapse( DataPath item );
		void Expand( DataPath item );
	}
}
