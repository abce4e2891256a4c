/*
 * Exposes a key collection that can be edited through CustomKeys. GetKeys returns a new read-only
 * wrapper over that collection, and the wrapper still reflects later additions and removals.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xceed.Silverlight.Controls
{
  public class CustomKeysDataNavigationConfiguration : DataNavigationConfiguration
  {
    public IList CustomKeys
    {
      get
      {
        return m_keys;
      }
    }

    public override IList GetKeys()
    {
      return new ReadOnlyObservableCollection<object>( m_keys );
    }

    private ObservableCollection<object> m_keys = new ObservableCollection<object>();
  }
}
