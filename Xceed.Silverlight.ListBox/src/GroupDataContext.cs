/*
 * Wraps a DataPath that describes one group, and pairs each of its leading items with the property
 * name of the GroupDescription at the same position. The constructor builds that pair list once by
 * walking the path through an enumerator that turns unloaded items into null. GroupValue reads the
 * path's last item directly. RootValue and LeafValue read the first and last pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Xceed.Silverlight.Data;

namespace Xceed.Silverlight.ListBox
{
  public class GroupDataContext : INotifyPropertyChanged
  {
    private DataPath m_dataPath;
    private List<FieldNameValuePair> m_fieldNameValuePairs;
    private ObservableCollection<GroupDescription> m_groupDescriptions;

    internal GroupDataContext(DataPath dataPath, ObservableCollection<GroupDescription> groupDescriptions)
    {
      if (dataPath == null)
      {
        throw new ArgumentNullException("dataPath");
      }
      if (groupDescriptions == null)
      {
        throw new ArgumentNullException("groupDescriptions");
      }
      m_dataPath = dataPath;
      m_groupDescriptions = groupDescriptions;
      // This must run after both fields are set, because building the list reads m_dataPath and
      // m_groupDescriptions.
      BuildGroupValueDescriptionList();
    }

    internal DataPath DataPath
    {
      get
      {
        return m_dataPath;
      }
    }

    public object GroupValue
    {
      get
      {
        DataPath dataPath = DataPath;
        if (dataPath == null)
        {
          throw new ListBoxInternalException( "No DataPath accessible for a GroupDataContext." );
        }
        // This reads the last item of the whole path. When the path holds more items than there
        // are group descriptions, it can differ from LeafValue, which stops at the last paired
        // item.
        return dataPath.LastChild.Data;
      }
    }

    public object LeafValue
    {
      get
      {
        if (FieldNameValuePairs == null)
        {
          throw new ListBoxInternalException("FieldNameValuePairs is null.");
        }
        // Last() throws when the list is empty, for example when the path yields no items or there
        // are no group descriptions.
        return FieldNameValuePairs.Last().Value;
      }
    }

    public object RootValue
    {
      get
      {
        if (FieldNameValuePairs == null)
        {
          throw new ListBoxInternalException("FieldNameValuePairs is null.");
        }
        return FieldNameValuePairs.First().Value;
      }
    }

    public List<FieldNameValuePair> FieldNameValuePairs
    {
      get
      {
        return m_fieldNameValuePairs;
      }
    }

    public override string ToString()
    {
      object groupValue = GroupValue;
      if (groupValue != null)
      {
        return groupValue.ToString();
      }
      return string.Empty;
    }

    private IEnumerator GetEnumerator()
    {
      DataPath dataPath = m_dataPath;
      if (dataPath == null)
      {
        throw new ListBoxInternalException("No DataPath accessible for a GroupDataContext");
      }
      // Each item is projected through DataItemToDataConverter, so pairs hold the raw data, or
      // null for missing or unloaded items.
      return ((IEnumerable<DataItem>)dataPath).Select<DataItem, object>( new Func<DataItem, object>(DataItemToDataConverter) ).GetEnumerator();
    }

    private object DataItemToDataConverter(DataItem dataItem)
    {
      if (dataItem == null)
      {
        return null;
      }
      if (!dataItem.IsLoaded)
      {
        return null;
      }
      return dataItem.Data;
    }

    private void BuildGroupValueDescriptionList()
    {
      m_fieldNameValuePairs = new List<FieldNameValuePair>();
      IEnumerator enumarator = GetEnumerator();
      if (enumarator == null)
      {
        throw new ListBoxInternalException("Enumerator is null.");
      }
      int pairsCreated = 0;
      object currentValue = null;
      string currentFieldName = null;
      FieldNameValuePair pair = null;
      while (enumarator.MoveNext())
      {
        if (pairsCreated < 0)
        {
          break;
        }
        if (pairsCreated >= m_groupDescriptions.Count)
        {          
          //We got all the elements we were looking for.
          break;
        }
        currentValue = enumarator.Current;
        // Each path item is paired with the description at the same index. For example, with two
        // descriptions and a three-item path, items 0 and 1 are paired and item 2 is ignored.
        currentFieldName = m_groupDescriptions.ElementAt(pairsCreated).GetPropertyName();
        pair = new FieldNameValuePair(currentValue, currentFieldName);
        //First one
        if (pairsCreated == 0)
        {
          pair.IsRoot = true;
        }
        //Last one
        if (pairsCreated == m_groupDescriptions.Count - 1)
        {
          // With a single description, the first pair is both root and leaf. If the path is
          // shorter than the description list, no pair is marked as leaf.
          pair.IsLeaf = true;
        }
        m_fieldNameValuePairs.Add(pair);
        pairsCreated++;
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void RaisePropertyChanged(string propertyName)
    {
      if (propertyName == null)
      {
        // An empty name is the usual INotifyPropertyChanged signal that all properties may have
        // changed.
        propertyName = string.Empty;
      }
      if (this.PropertyChanged == null)
      {
        return;
      }
      // The handler is copied to a local so that an unsubscribe after the check cannot make the
      // call hit null.
      PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if (propertyChanged != null)
      {
        propertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

  }
}
