/*
 * Two data holders for grouping. GroupValueDataTemplate pairs a DataTemplate, stored in a
 * dependency property, with a list of field names. The list is created per instance and has no
 * setter, so callers fill it in place. FieldNameValuePair pairs a value with a required field name
 * and throws when that name is null. It also carries leaf and root flags that only the assembly
 * can set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Silverlight.Controls;

namespace Xceed.Silverlight.ListBox
{
  public class GroupValueDataTemplate : DependencyObject
  {
    private FieldNameList m_fieldNames = new FieldNameList();

    public GroupValueDataTemplate()
    {
    }

    public FieldNameList FieldNames
    {
      get { return m_fieldNames; }
    }

    public DataTemplate Template
    {
      get { return ( DataTemplate )GetValue( TemplateProperty ); }
      set { SetValue( TemplateProperty, value ); }
    }

    public static readonly DependencyProperty TemplateProperty =
      DependencyProperty.Register( "Template", typeof( DataTemplate ), typeof( GroupValueDataTemplate ), new PropertyMetadata( null ) );
  }


  public class FieldNameValuePair
  {
    public FieldNameValuePair( object value, string fieldName )
    {
      if( fieldName == null )
      {
        throw new System.NullReferenceException( "Field name could not be null" );
      }

      this.Value = value;
      this.FieldName = fieldName;
    }

    public object Value
    {
      get;
      private set;
    }

    public string FieldName
    {
      get;
      private set;
    }

    public bool IsLeaf
    {
      get;
      internal set;
    }

    public bool IsRoot
    {
      get;
      internal set;
    }
  }
}
