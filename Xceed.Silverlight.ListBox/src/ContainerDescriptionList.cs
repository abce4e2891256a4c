using System;
using System.Collections.Generic;
using System.Windows;
using Xceed.Silverlight.Data;

namespace Xceed.Silverlight.ListBox
{
	internal class ContainerDescriptionList : List<ContainerDescription>
	{
		//ForcedStickyContainerDescripion is only used temporarily when previous sticky container has to be cancelled, it is then use to clean download data and set corresponding datapath as sticky
		public ContainerDescription ForcedStickyContainerDescription
		{
			get;
			set;
		}

		//iiInjectedGroupHeaderCount is only used temporarily when moving containers, it is used to update the panel viewport information
		public int InjectedGroupHeaderCount
		{
			get;
			set;
		}

		/// <summary>
		/// Linear search by path equality; null rows and rows without a path are skipped, and a
		/// null or unmatched path returns null.
		/// </summary>
		public ContainerDescription this[ DataPath dataPath ]
		{
			get
			{
				if( dataPath == null )
					return null;

				int count = this.Count;
				for( int i = 0; i < count; i++ )
				{
					ContainerDescription description = this[ i ];
					if( description != null )
					{
						var currentDP = description.DataPath;
						// Cast to object so the virtual Equals override is used rather than an
						// operator overload or an overload on DataPath.
						if( currentDP != null && ( ( object )currentDP ).Equals( dataPath ) )
						{
							return description;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Uses the same matching rule as the indexer, returning -1 for a null or unmatched path.
		/// </summary>
		public int IndexOf( DataPath dataPath )
		{
			if( dataPath == null )
			{
				return -1;
			}

			int count = this.Count;
			for( int i = 0; i < count; i++ )
			{
				ContainerDescription description = this[ i ];
				if( description != null )
				{
					var currentDP = description.DataPath;
					if( currentDP != null && ( ( object )currentDP ).Equals( dataPath ) )
					{
						return i;
					}
				}
			}
			return -1;
		}
	}
}
