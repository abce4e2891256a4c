/*
 * Adapts a child enumerator of RawDataItem values into one that yields DataPath values. Both
 * directions of conversion are handed to the supplied contextual helper, which receives the data
 * source context along with each value.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
  internal class DataPathEnumerator : ConversionEnumerator<RawDataItem, DataPath>
  {
    private readonly IContextualConvertHelper<RawDataItem, DataPath> m_converterHelper;

    internal DataPathEnumerator( IAsyncEnumerator childEnumerator, IContextualConvertHelper<RawDataItem, DataPath> converterHelper )
      : base( childEnumerator )
    {
      // The helper is required because Convert and ConvertBack both call it with no null check of
      // their own.
      if( converterHelper == null )
        throw new ArgumentNullException( "converterHelper" );

      m_converterHelper = converterHelper;
    }

    protected override DataPath Convert( DataSourceContext context, RawDataItem value )
    {
      return m_converterHelper.Convert( context, value );
    }

    protected override RawDataItem ConvertBack( DataSourceContext context, DataPath value )
    {
      return m_converterHelper.ConvertBack( context, value );
    }
  }
}
