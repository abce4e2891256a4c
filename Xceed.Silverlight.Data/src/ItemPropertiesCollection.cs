using System.Collections;
using System.Collections.Generic;
#if ! NETFX_CORE == false
using Windows.UI.Xaml.Data;
#else
#if !SILVERLIGHT == false
#else
#endif
#endif

namespace Xceed.Silverlight.Data
{
  // Internal classes
  internal abstract class ItemPropertiesCollection : IEnumerable<DataItemProperty>, IEnumerable
  {
    protected ItemPropertiesCollection()
    {
    }

    public abstract DataItemProperty this[ string propName ]
    {
      get;
    }

    public abstract int Count
    {
      get;
    }

    public abstract IEnumerator<DataItemProperty> GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
