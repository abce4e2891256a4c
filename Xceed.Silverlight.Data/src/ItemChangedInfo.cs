/*
 * Records which properties of a changed item were modified and, for each one, whether its old
 * value is known. Each map entry pairs a flag saying whether an old value was supplied with that
 * value. The sort and group code asks GetIsValueChanged whether a description is affected, and
 * TryGetOldValue for the previous value. An empty map means the change is unspecified, so every
 * description counts as changed. CreateWithNewTarget hands the same map to a new target.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace Xceed.Silverlight.Data
{
  internal class ItemChangedInfo
  {
    // Methods
    internal ItemChangedInfo()
    {
    }

    /// <summary>
    /// Leaves the property map empty, which GetIsValueChanged reads as "any property may have
    /// changed".
    /// </summary>
    public ItemChangedInfo(object target)
    {
      if (target == null) {
        throw new ArgumentNullException("target");
      }
      this.Target = target;
    }

    public ItemChangedInfo(object target, string propertyName)
    {
      if (target == null) {
        throw new ArgumentNullException("target");
      }
      if (propertyName == null) {
        throw new ArgumentNullException("propertyName");
      }
      this.Target = target;
      // A false flag marks the property as changed with no recorded old value, so TryGetOldValue
      // returns false for it.
      this.m_modifiedProperties.Add(propertyName, new Tuple<bool, object>(false, null));
    }

    public ItemChangedInfo(object target, string propertyName, object oldValue)
    {
      if (target == null) {
        throw new ArgumentNullException("target");
      }
      if (propertyName == null) {
        throw new ArgumentNullException("propertyName");
      }
      this.Target = target;
      // The true flag records that oldValue is known even when it is null, which lets
      // TryGetOldValue tell a null old value from a missing one.
      this.m_modifiedProperties.Add(propertyName, new Tuple<bool, object>(true, oldValue));
    }

    public ItemChangedInfo(object target, IEnumerable<string> properties)
    {
      if (target == null) {
        throw new ArgumentNullException("target");
      }
      if (properties == null) {
        throw new ArgumentNullException("properties");
      }
      // An empty list is rejected because an empty map would instead mean that every property
      // changed.
      if ( properties.Any() == false ) {
        throw new ArgumentException( "The specified properties must contain at least one entry.", "properties" );
      }
      if ( properties.Any( prop => prop == null ) ) {
        throw new ArgumentException( "The specified properties cannot contain null property names.", "properties" );
      }
      this.Target = target;
      this.m_modifiedProperties = new Dictionary<string, Tuple<bool, object>>();
      // Dictionary.Add throws on a duplicate name, so each property may be listed only once.
      foreach (string str in properties) {
        this.m_modifiedProperties.Add(str, new Tuple<bool, object>(false, null));
      }
    }

    public ItemChangedInfo(object target, IEnumerable<string> properties, IDictionary<string, object> availableOldValues)
    {
      if (target == null) {
        throw new ArgumentNullException("target");
      }
      if (properties == null) {
        throw new ArgumentNullException("properties");
      }
      if (availableOldValues == null) {
        throw new ArgumentNullException("availableOldValues");
      }
      if ( properties.Any() == false ) {
        throw new ArgumentException( "The specified properties must contain at least one entry.", "properties" );
      }
      if ( properties.Any( prop => prop == null ) ) {
        throw new ArgumentException( "The specified properties cannot contain null property names.", "properties" );
      }

      this.Target = target;
      this.m_modifiedProperties = new Dictionary<string, Tuple<bool, object>>();
      foreach (string str in properties) {
        object item = null;
        // Each name absent from availableOldValues gets (false, null). Keys in availableOldValues
        // that are not in properties are ignored. For example, properties {"A","B"} with old
        // values {"A":1} give A→(true,1) and B→(false,null).
        bool flag = availableOldValues.TryGetValue(str, out item);
        this.m_modifiedProperties.Add(str, new Tuple<bool, object>(flag, item));
      }
    }

    internal bool GetIsValueChanged(SortDescription sortDescription)
    {
      // With no recorded properties, the change could affect any sort, so it is reported as
      // changed.
      if (this.m_modifiedProperties.Count == 0) {
        return true;
      }
      return this.m_modifiedProperties.ContainsKey(sortDescription.PropertyName);
    }

    internal bool GetIsValueChanged(GroupDescription groupDescription)
    {
      if (groupDescription == null) {
        throw new ArgumentNullException("groupDescription");
      }
      if (this.m_modifiedProperties.Count == 0) {
        return true;
      }
      // Any group description other than these two types counts as changed without a name lookup.
      if (!(groupDescription is PropertyGroupDescription) && !(groupDescription is DataGroupDescription)) {
        return true;
      }
      return this.m_modifiedProperties.ContainsKey(groupDescription.GetPropertyName());
    }

    internal bool TryGetOldValue(SortDescription sortDescription, out object oldValue)
    {
      Tuple<bool, object> tuple;
      // This returns the stored flag, not "found". A property that changed without a known old
      // value yields false with oldValue null.
      if (this.m_modifiedProperties.TryGetValue(sortDescription.PropertyName, out tuple)) {
        oldValue = tuple.Item2;
        return tuple.Item1;
      }
      oldValue = null;
      return false;
    }

    internal bool TryGetOldValue(GroupDescription groupDescription, out object oldValue)
    {
      if (groupDescription == null) {
        throw new ArgumentNullException("groupDescription");
      }
      // Unlike GetIsValueChanged, which reports other description types as changed, this reports
      // no old value for them.
      if (!(groupDescription is PropertyGroupDescription) && !(groupDescription is DataGroupDescription)) {
        oldValue = null;
        return false;
      }
      Tuple<bool, object> tuple;
      if (this.m_modifiedProperties.TryGetValue(groupDescription.GetPropertyName(), out tuple)) {
        oldValue = tuple.Item2;
        return tuple.Item1;
      }
      oldValue = null;
      return false;
    }

    internal ItemChangedInfo CreateWithNewTarget(object newTarget)
    {
      if (newTarget == null) {
        throw new ArgumentNullException("newTarget");
      }
      // The dictionary reference is shared, not copied, so both instances see the same entries.
      return new ItemChangedInfo { Target = newTarget, m_modifiedProperties = this.m_modifiedProperties, };
    }


    // Properties
    internal object Target { get; private set; }


    // Fields
    private IDictionary<string, Tuple<bool, object>> m_modifiedProperties = new Dictionary<string, Tuple<bool, object>>();
  }
}
