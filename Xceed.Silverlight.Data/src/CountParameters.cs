/*
 * Bundles the inputs for a count: a starting sort position, whether the count targets a group, and
 * a data source context. Each shorter constructor forwards to the three-argument one and fills
 * missing arguments with null or false.
 */
namespace Xceed.Silverlight.Data
{
	internal struct CountParameters
	{
		internal CountParameters( DataSourceContext context ) : this( ( SortPosition )null, context ) { }

		internal CountParameters( SortPosition startPosition ) : this( startPosition, ( DataSourceContext )null ) { }

		internal CountParameters( SortPosition startPosition, bool targetGroup ) : this( startPosition, targetGroup, null ) { }

		internal CountParameters( SortPosition startPosition, DataSourceContext context ) : this( startPosition, false, context ) { }

		internal CountParameters( SortPosition startPosition, bool targetGroup, DataSourceContext context )
			: this()
		{
			// The this() chaining zeroes the backing fields first, which lets this struct
			// constructor assign its auto-properties.
			this.StartPosition = startPosition;
			this.TargetGroup = targetGroup;
			this.Context = context;
		}

		/// <summary>
		/// The setters are private, so these values can only be set through the constructors.
		/// </summary>
		internal SortPosition StartPosition
		{
			get;
			private set;
		}

		internal bool TargetGroup
		{
			get;
			private set;
		}

		internal DataSourceContext Context
		{
			get;
			private set;
		}

	}
}
