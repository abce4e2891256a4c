using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Xceed.Silverlight.Compatibility;
using Xceed.Silverlight.Data;
using Xceed.Silverlight.Utils;
using Xceed.Silverlight.Controls.Utils;

namespace Xceed.Silverlight.Controls
{
#if !WINDOWS_PHONE
  [TemplateVisualState( GroupName = "FilterStates", Name = "TooComplex" )]
  [TemplateVisualState( GroupName = "FilterStates", Name = "NoFilter" )]
  [TemplateVisualState( GroupName = "FilterStates", Name = "HasFilter" )]
#endif
  public class SearchTextBox : WatermarkTextBox, IFilterExpressionProvider, IWeakEventListener
  {
    #region SearchValueDelimiters Property

    public char[] SearchValueDelimiters
    {
      get
      {
        return( char[] )GetValue( SearchValueDelimitersProperty );
      }
      set
      {
        SetValue( SearchValueDelimitersProperty, value );
      }
    }
    #endregion

    #region TooComplexText Property

    public static string GetTooComplexText( DependencyObject obj )
    {
      return ( string )obj.GetValue( TooComplexTextProperty );
    }

    public static void SetTooComplexText( DependencyObject obj, string value )
    {
      obj.SetValue( TooComplexTextProperty, value );
    }

    public string TooComplexText
    {
      get
      {
        return ( string )GetValue( TooComplexTextProperty );
      }
      set
      {
        SetValue( TooComplexTextProperty, value );
      }
    }
    #endregion

    #region FilterExpression Property

    public FilterExpressionBase FilterExpression
    {
      get
      {
        return ( FilterExpressionBase )GetValue( FilterExpressionProperty );
      }
      set
      {
        SetValue( FilterExpressionProperty, value );
      }
    }

    private static void OnFilterExpressionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      SearchTextBox control = sender as SearchTextBox;
      if( control == null )
        return;

      control.OnFilterExpressionChanged( e.OldValue as FilterExpressionBase, e.NewValue as FilterExpressionBase );
    }

    internal void OnFilterExpressionChanged( FilterExpressionBase oldValue, FilterExpressionBase newValue )
    {
      if( m_explicitlyUpdatingFilterExpression )
        return;

      //We must use an external reference in case the filter expression is kept
      //but is set to NULL by external code.
      if( m_clearingFilterExpression )
        return;

      if( newValue == null )
        ClearFilterExpression();

      //It may have been changed because of a TooComplex state, so let's
      //see if, for example, external code nullified the expression
      //after we pu it in a TooComplex state. 
      ChangeVisualState();

      //Clear operation could have become unavailable.
      Xceed.Silverlight.Utils.Command commandAsCommand = ClearFilterCommand as Xceed.Silverlight.Utils.Command;
      if( commandAsCommand != null )
        commandAsCommand.RaiseCanExecuteChanged();
    }
    #endregion FilterExpression Property

    #region FilteredFieldNames Property

    public static FieldNameList GetFilteredFieldNames( DependencyObject obj )
    {
      return ( FieldNameList )obj.GetValue( FilteredFieldNamesProperty );
    }

    public static void SetFilteredFieldNames( DependencyObject obj, FieldNameList value )
    {
      obj.SetValue( FilteredFieldNamesProperty, value );
    }

    public FieldNameList FilteredFieldNames
    {
      get
      {
        return ( FieldNameList )GetValue( FilteredFieldNamesProperty );
      }
      set
      {
        SetValue( FilteredFieldNamesProperty, value );
      }
    }

    private static void OnFilteredFieldNamesChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      SearchTextBox control = sender as SearchTextBox;
      if( control == null )
        return;

      FieldNameList oldFieldNamesList = e.OldValue as FieldNameList;
      FieldNameList newFieldNamesList = e.NewValue as FieldNameList;

      if( oldFieldNamesList != null )
        NotifyCollectionChangedManager.RemoveListener( oldFieldNamesList, control );

      if( newFieldNamesList != null )
        NotifyCollectionChangedManager.AddListener( newFieldNamesList, control );

      control.OnFilteredFieldNamesCollectionChanged( newFieldNamesList, new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
    }

    private void OnFilteredFieldNamesCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      if( !IsControlInitialized )
        return;

      this.UpdateCachedFilteredFieldNames();
      this.UpdateIsEnabled();
      this.UpdateFilterExpression();
    }
    #endregion FilteredFieldNames Property

    #region Constructors

    public SearchTextBox()
    {
      this.DefaultStyleKey = typeof( SearchTextBox );
      this.IsEnabled = false;
    }
    #endregion

    #region ClearFilterCommand Property

    ///<summary>
    /// Gets the Command invoked when the internal ClearFilter button is clicked. This property and its value are read-only.
    ///</summary>
    public System.Windows.Input.ICommand ClearFilterCommand
    {
      get
      {
        if( m_clearFilterCommand == null )
          m_clearFilterCommand = new Xceed.Silverlight.Utils.Command( this.ClearFilterExcecute, this.ClearFilterCanExecute );

        return m_clearFilterCommand;
      }
    }

    protected virtual bool ClearFilterCanExecute( object parameter )
    {
      return this.FilterExpression != null;
    }

    protected virtual void ClearFilterExcecute( object parameter )
    {
      this.ClearFilterExpression();
    }

    private Xceed.Silverlight.Utils.Command m_clearFilterCommand;

    #endregion


    #region Public Methods

    public void ClearFilterExpression()
    {
      try
      {
        m_clearingFilterExpression = true;
        ClearFilterExpressionCore();
      }
      finally
      {
        m_clearingFilterExpression = false;
      }

      m_lastLocallyCreatedFilterExpression = null;

      //Clear operation could have become unavailable.
      Xceed.Silverlight.Utils.Command commandAsCommand = ClearFilterCommand as Xceed.Silverlight.Utils.Command;
      if( commandAsCommand != null )
        commandAsCommand.RaiseCanExecuteChanged();

      ChangeVisualState();
    }

    protected override void EndInitCore()
    {
      this.UpdateCachedFilteredFieldNames();
      this.UpdateCachedSearchedValues();
      this.UpdateIsEnabled();
      this.UpdateFilterExpression();

      ChangeVisualState();

      //Clear operation could have become unavailable.
      Xceed.Silverlight.Utils.Command clearFilterCommand = ClearFilterCommand as Xceed.Silverlight.Utils.Command;
      if( clearFilterCommand != null )
        clearFilterCommand.RaiseCanExecuteChanged();

    }

    protected override sealed void OnTextChanged( object sender, System.Windows.Controls.TextChangedEventArgs e )
    {
      base.OnTextChanged( sender, e );

      if( !IsControlInitialized )
        return;

      this.UpdateCachedSearchedValues();
      this.UpdateFilterExpression();

      ChangeVisualState();

      //Clear operation could have become available/unavailable.      
      Xceed.Silverlight.Utils.Command clearFilterCommand = ClearFilterCommand as Xceed.Silverlight.Utils.Command;
      if( clearFilterCommand != null )
        clearFilterCommand.RaiseCanExecuteChanged();
    }

    protected override void ChangeVisualStateCore( bool useTransitions )
    {
      base.ChangeVisualStateCore( useTransitions );

      this.UpdateFilterStates( useTransitions );
    }

    ///<summary>
    /// Called to clear the filter expression that is currently used as filter.
    ///</summary>
    ///<remarks>
    /// This method should be override to clear a proper filter expression
    /// in case of specialized filter provider.
    ///</remarks>
    protected virtual void ClearFilterExpressionCore()
    {
      this.Text = string.Empty;
      this.FilterExpression = null;
      m_lastLocallyCreatedFilterExpression = null;
    }

    ///<summary>
    /// Creates a FilterExpression which corresponds to the
    /// Text in the control based on the FilteredFieldNames.
    ///</summary>
    protected FilterExpressionBase CreateFilterExpression()
    {
      m_lastLocallyCreatedFilterExpression = this.CreateFilterExpressionCore();

      return m_lastLocallyCreatedFilterExpression;
    }
    protected virtual FilterExpressionBase CreateFilterExpressionCore()
    {
      string text = this.Text;

      if( m_cachedSearchedValues == null )
        return null;

      int searchedValuesLength = m_cachedSearchedValues.Length;
      if( searchedValuesLength == 0 )
        return null;

      if( m_cachedFilterFieldNames == null )
        return null;

      int filterFieldNamesLength = m_cachedFilterFieldNames.Length;
      if( filterFieldNamesLength == 0 )
        return null;


      //Let's see if we have to compare one or several field name(s).
      if( filterFieldNamesLength > 1 )
      {
        //More than one field name, let's OR between them.
        FilterExpressionOperator filterExpressionMainOR = new OrFilterExpression();

        foreach( string fieldName in m_cachedFilterFieldNames )
        {
          FilterExpressionBase compareExpression = null;

          if( searchedValuesLength > 1 )
          {
            //More than one searched value, let's Or between them.
            FilterExpressionOperator orFilterExpression = new OrFilterExpression();

            foreach( string value in m_cachedSearchedValues )
            {
              orFilterExpression.Add( new FilterExpression( fieldName.Trim(), FilterOperator.ContainsAnyCaseInsensitive, value ) );
            }
            compareExpression = orFilterExpression;
          }
          else //Only one SearchedValued
          {
            compareExpression = new FilterExpression( fieldName.Trim(), FilterOperator.ContainsAnyCaseInsensitive, m_cachedSearchedValues[0] );
          }

          filterExpressionMainOR.Add( compareExpression );
        }

        return filterExpressionMainOR;
      }
      else
      {
        //Only one Field Name
        string filterFieldName = m_cachedFilterFieldNames[0].Trim();

        //Let's see if we have to compare with one or several values
        if( searchedValuesLength > 1 )
        {
          //More than one searched value, let's OR between them.
          FilterExpressionOperator orFilterExpression = new OrFilterExpression();

          foreach( string value in m_cachedSearchedValues )
          {
            orFilterExpression.Add( new FilterExpression( filterFieldName, FilterOperator.ContainsAnyCaseInsensitive, value ) );
          }
          return orFilterExpression;
        }
        else //Only one SearchedValued
        {
          return new FilterExpression( filterFieldName, FilterOperator.ContainsAnyCaseInsensitive, m_cachedSearchedValues[0] );
        }
      }
    }
    #endregion

    #region Public API (IFilterExpressionProvider)

    System.Windows.Input.ICommand IFilterExpressionProvider.ClearFilterCommand
    {
      get
      {
        return this.ClearFilterCommand;
      }
    }

    FilterExpressionBase IFilterExpressionProvider.FilterExpression
    {
      get
      {
        return this.FilterExpression;
      }
      set
      {
        this.FilterExpression = value;
      }
    }

    FieldNameList IFilterExpressionProvider.FilteredFieldNames
    {
      get
      {
        return this.FilteredFieldNames;
      }
    }

    void IFilterExpressionProvider.ClearFilterExpression()
    {
      //This is a direct call to ClearFilter for
      //providers who can force the clearing of
      //their filtered values.
      if( this.ClearFilterCanExecute( null ) )
        this.ClearFilterExcecute( null );
    }
    #endregion

    #region IWeakEventListener

    bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      bool handled = false;

      if( managerType == typeof( NotifyCollectionChangedManager ) )
      {
        this.OnFilteredFieldNamesCollectionChanged( sender, ( NotifyCollectionChangedEventArgs )e );
        handled = true;
      }

      return handled;
    }
    #endregion

    #region Private methods
    private void RaiseClearFilterCanExecute()
    {
      Xceed.Silverlight.Utils.Command filterCommand = ClearFilterCommand as Xceed.Silverlight.Utils.Command;
      if( filterCommand != null )
        filterCommand.RaiseCanExecuteChanged();
    }

    private void UpdateCachedFilteredFieldNames()
    {
      FieldNameList filteredFieldNames = FilteredFieldNames;
      if( filteredFieldNames == null )
      {
        m_cachedFilterFieldNames = null;
        return;
      }

      m_cachedFilterFieldNames = new string[filteredFieldNames.Count];
      filteredFieldNames.CopyTo( m_cachedFilterFieldNames, 0 );
    }

    private void UpdateCachedSearchedValues()
    {
      m_cachedSearchedValues = null;

      string text = this.Text;

      if( Compatibility.StringHelper.IsNullOrWhiteSpace( text ) )
        return;

      List<string> list = ProvideSearchValues( text );
      m_cachedSearchedValues = list.ToArray();
    }

    private List<string> ProvideSearchValues( string searchedText )
    {
      List<string> searchedValues = new List<string>();
      List<int> quotePosition = new List<int>();
      int i = 0;

      foreach( var c in searchedText )
      {
        if( c == '\"' )
        {
          quotePosition.Add( i );
        }
        i++;
      }

      //There were no quotes, the searched text was split in searchedValues
      if( quotePosition.Count == 0 )
      {
        AddSeparatedValuesToSearchedValues( searchedText, searchedValues );
        return searchedValues;
      }

      //The first quote is not the first character this means that
      //The text was split before the first quotes
      if( quotePosition[0] != 0 )
      {
        AddSeparatedValuesToSearchedValues( searchedText.Substring( 0, quotePosition[0] ), searchedValues );
      }

      int j = 0;

      foreach( var currentQuote in quotePosition )
      {
        if( j % 2 == 0 )
        {
          //it is necessairy to handle the last quote as an exception when odd as there is no next quote
          if( currentQuote != quotePosition[quotePosition.Count - 1] )
          {
            int nextQuote = quotePosition[j + 1];
            int length = nextQuote - ( currentQuote + 1 );
            string valuesInQuote = searchedText.Substring( currentQuote + 1, length );

            //There is nothing in between quotes, so we do not do anything
            if( !Compatibility.StringHelper.IsNullOrWhiteSpace( valuesInQuote ) && !string.IsNullOrEmpty( valuesInQuote ) )
            {
              searchedValues.Add( valuesInQuote );
            }
          }
          else
          {
            //In that case there is text after the last quote opening
            int remainingStringLength = searchedText.Length - ( currentQuote + 1 );
            if( remainingStringLength > 0 )
            {
              AddSeparatedValuesToSearchedValues( searchedText.Substring( currentQuote + 1, remainingStringLength ), searchedValues );
            }
          }

        }
        else
        {
          //Last  quote is closing and there is text after it
          if( currentQuote != quotePosition[quotePosition.Count - 1] )
          {
            int nextQuote = quotePosition[j + 1];
            int length = nextQuote - ( currentQuote + 1 );
            AddSeparatedValuesToSearchedValues( searchedText.Substring( currentQuote + 1, length ), searchedValues );
          }
          else
          {
            int remainingStringLength = searchedText.Length - ( currentQuote + 1 );
            if( remainingStringLength > 0 )
            {
              AddSeparatedValuesToSearchedValues( searchedText.Substring( currentQuote + 1, remainingStringLength ), searchedValues );
            }
          }
        }
        j++;
      }
      return searchedValues;
    }



    private void AddSeparatedValuesToSearchedValues( string stringToSeparate, List<string> searchedValues )
    {
      string[] splitResult = null;

      splitResult = stringToSeparate.Split( this.SearchValueDelimiters, StringSplitOptions.RemoveEmptyEntries );
      foreach( string item in splitResult )
      {
        if( !Compatibility.StringHelper.IsNullOrWhiteSpace( item ) && !string.IsNullOrEmpty( item ) )
          searchedValues.Add( item.Trim() );
      }
    }

    private void UpdateIsEnabled()
    {
      if( !IsControlInitialized )
        return;

      FieldNameList fieldNameList = FilteredFieldNames;
      bool enabled = fieldNameList != null && fieldNameList.Count > 0;

      //There is, at least, one field name.
      this.IsEnabled = enabled;
    }

    private void UpdateFilterExpression()
    {
      if( !IsControlInitialized )
        return;

      try
      {
        m_explicitlyUpdatingFilterExpression = true;
        this.FilterExpression = CreateFilterExpression();
      }
      finally
      {
        m_explicitlyUpdatingFilterExpression = false;
      }
    }

    private void UpdateFilterStates( bool useTransitions )
    {
      if( this.FilterExpression != m_lastLocallyCreatedFilterExpression )
      {
        VisualStateManager.GoToState( this, "TooComplex", useTransitions );
        return;
      }

      if( m_cachedSearchedValues != null && m_cachedSearchedValues.Length > 0 )
      {
        VisualStateManager.GoToState( this, "HasFilter", useTransitions );
        return;
      }

      VisualStateManager.GoToState( this, "NoFilter", useTransitions );
    }
    #endregion

    #region Dependency Properties

    ///<summary>
    /// FilterExpressionProperty for FilterExpression.	
    ///</summary>
    public static readonly DependencyProperty FilterExpressionProperty =
       DependencyProperty.Register( "FilterExpression", typeof( FilterExpressionBase ), typeof( SearchTextBox ),
          new PropertyMetadata( null, OnFilterExpressionChanged ) );

    ///<summary>
    /// FilteredFieldNamesProperty for FilteredFieldNames.	
    ///</summary>
    public static readonly DependencyProperty FilteredFieldNamesProperty =
      DependencyProperty.RegisterAttached( "FilteredFieldNames", typeof( FieldNameList ), typeof( SearchTextBox ),
          new PropertyMetadata( null, OnFilteredFieldNamesChanged ) );

    ///<summary>
    /// TooComplexTextProperty for TooComplexText.	
    ///</summary>
    public static readonly DependencyProperty TooComplexTextProperty =
      DependencyProperty.RegisterAttached( "TooComplexText", typeof( string ), typeof( SearchTextBox ), new PropertyMetadata( "#######" ) );

    #region SearchValueDelimiters Property

    ///<summary>
    /// SearchValueDelimitersProperty for SearchValueDelimiters.
    ///</summary>
    public static readonly DependencyProperty SearchValueDelimitersProperty =
     DependencyProperty.Register( "SearchValueDelimiters", typeof( Char[] ), typeof( SearchTextBox ), new PropertyMetadata( GetDefaultSearchValueDelimiters() ) );

    private static char[] GetDefaultSearchValueDelimiters()
    {
      char[] initialValue = new char[] { ' ', ',' };
      char[] initialValueWithSystemListSeparator = initialValue;

      #region try to leverage system's list separator

      string system_listSeparatorString = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
      if( system_listSeparatorString.Length == 1 )
      {
        //Is not already part of the default separators
        char system_listSeparator = system_listSeparatorString[ 0 ];
        if( Array.IndexOf( initialValue, system_listSeparator ) == -1 )
        {
          //Not within it -> extend
          initialValueWithSystemListSeparator = new Char[initialValue.Length + 1];
          initialValue.CopyTo( initialValueWithSystemListSeparator, 0 );
          initialValueWithSystemListSeparator[ initialValueWithSystemListSeparator.Length - 1 ] = system_listSeparator;
        }
      }

      #endregion

      return initialValueWithSystemListSeparator;
    }

    #endregion SearchValueDelimiters Property


    #endregion Dependency Properties

    #region private fields

    private FilterExpressionBase m_lastLocallyCreatedFilterExpression;

    //this boolean is used to pervent a perfomance being run twice.
    //it also ensurs that cleaning the Filter won't generatew any new creation
    //of Filter
    private bool m_clearingFilterExpression;

    private string[] m_cachedFilterFieldNames;
    private string[] m_cachedSearchedValues;

    //Whether the FilterExpression are explicitly modified (using the property's accessor)
    //or if it is because its internal value has automatically changed
    //(because the SearchText has changed).
    private bool m_explicitlyUpdatingFilterExpression;
    #endregion
  }
}
