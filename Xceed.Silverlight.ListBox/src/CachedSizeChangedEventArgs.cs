using System;
using System.Windows;

namespace Xceed.Silverlight.ListBox
{
	internal class CachedSizeChangedEventArgs : EventArgs
	{
		public CachedSizeChangedEventArgs( Size oldSize, Size newSize )
		{
			OldSize = oldSize;
			NewSize = newSize;
		}

		public Size OldSize
		{
			get;
			private set;
		}

		public Size NewSize
		{
			get;
			private set;
		}

		/// <summary>
		/// Only growth matters; a container that shrinks never requires invalidation.
		/// </summary>
		public bool ShouldInvalidateLayout( ContainerLayoutMode positioningContainerLayoutMode )
		{
			// If the sticky container width changes (with vertical containers), we don't need
			// to invalidate as the container width is inconsequential.
			if( ( positioningContainerLayoutMode == ContainerLayoutMode.Horizontal )
				|| ( positioningContainerLayoutMode == ContainerLayoutMode.Floating ) )
			{
				if( NewSize.Height > OldSize.Height )
					return true;
			}

			// If the sticky container height changes (with horizontal containers), we don't need
			// to invalidate as the container height is inconsequential.
			if( ( positioningContainerLayoutMode == ContainerLayoutMode.Vertical )
				|| ( positioningContainerLayoutMode == ContainerLayoutMode.Floating ) )
			{
				if( NewSize.Width > OldSize.Width )
					return true;
			}

			return false;
		}
	}
}
