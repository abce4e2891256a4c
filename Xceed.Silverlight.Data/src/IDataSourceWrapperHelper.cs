/*
 * Combines, without a context or generic parameters, member access by property path, conversion
 * between items and data paths, and path comparison, either by default or under given sort
 * descriptions.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
	internal interface IDataSourceWrapperHelper
	{
		object GetMemberValue( string propertyPath, DataPath path );
		bool TryGetMemberValue( string propertyPath, DataPath path, out object value );
		DataPath Convert( object item );
		object ConvertBack( DataPath path );
		int Compare( DataPath firstPath, DataPath secondPath );
		int Compare( IList<System.ComponentModel.SortDescription> sortDescriptions, DataPath firstPath, DataPath secondPath );
	}
}
