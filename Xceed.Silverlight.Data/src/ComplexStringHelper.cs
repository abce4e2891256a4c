/*
 * Turns property paths with bracketed indexers, such as "Lines[0].Text", into reflection lookups
 * or LINQ expression trees. Each path is split on '.' and '[', so that example becomes "Lines",
 * "0]" and "Text": a segment is either a member name or index text ending in ']'. GetPropertyField
 * walks these segments from a starting expression up to a chosen segment.
 * GetExpressionWithNullCheck wraps each prefix of the path in try/catch blocks, so evaluation
 * yields null instead of throwing. GetIndexer supplies the indexer property for bracketed
 * segments.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Xceed.Silverlight.Data
{
	internal static class ComplexStringHelper
	{
		/// <summary>
		/// An indexer segment only moves currentType forward, so the result is the last named
		/// property seen: for "Items[2]" it is the Items property. Returns null as soon as a name
		/// or an indexer cannot be found.
		/// </summary>
		internal static PropertyInfo GetPropertyInfo( Type currentType, string data )
		{
			PropertyInfo propertyInfo = null;
			var array = data.Split( m_separators );
			foreach( var currentString in array )
			{
				if( currentString.Contains( "]" ) )
				{
					Type indexerParameterType;
					var indexerPi = GetIndexer( currentType, out indexerParameterType );
					if( indexerPi == null )
						return null;
					currentType = indexerPi.PropertyType;
				}
				else
				{
					propertyInfo = currentType.GetProperty( currentString );
					if( propertyInfo == null )
						return null;
					currentType = propertyInfo.PropertyType;
				}
			}
			return propertyInfo;
		}

		internal static Type GetExpressionTypeFromString( string stringToEvaluate, Type dataType )
		{
			bool isNullableType;
			// The tree is built against an untyped object parameter only to learn the type it
			// produces; it is not compiled here.
			Expression expression = Expression.Parameter( typeof( object ), null );
			expression = GetExpressionFromString( stringToEvaluate, dataType, expression, false, out isNullableType );

			if( ( expression == null ) || ( expression.Type == null ) )
				return null;

			// When an indexer or a member that DataUtils.IsNullableType accepts appeared along the
			// path, a result type that check rejects is wrapped in Nullable<>, so int becomes
			// int?.
			if( isNullableType && !DataUtils.IsNullableType( expression.Type ) )
				return typeof( Nullable<> ).MakeGenericType( new Type[] { expression.Type } );

			return expression.Type;
		}

		internal static Expression GetExpressionFromString( string stringToEvaluate, Type dataType, Expression intialExpression, bool isCheckingNull, out bool isNullableExpression )
		{
			isNullableExpression = false;
			Expression dataExpression = intialExpression;
			// A cast is added when the initial expression's type is not assignable to dataType, so
			// members are looked up on dataType rather than on the parameter's static type.
			if( !dataType.IsAssignableFrom( intialExpression.Type ) )
				dataExpression = Expression.Convert( intialExpression, dataType );

			var array = stringToEvaluate.Split( m_separators );

			if( isCheckingNull )
			{
				dataExpression = GetExpressionWithNullCheck( array, dataType, dataExpression );
			}
			else
			{
				// Passing the last segment's position makes GetPropertyField walk the whole path.
				dataExpression = GetPropertyField( dataExpression, array, array.Length - 1, out isNullableExpression );
			}

			return dataExpression;
		}

		/// <summary>
		/// Builds one block per segment, from the last to the first, and each block rebuilds its
		/// prefix from dataExpression. Block i evaluates the path up to segment i. If that throws,
		/// or if the value is null, the block returns null through endLabel; otherwise it runs
		/// block i+1, and the last block returns the value. For "A.B", block 0 evaluates A and,
		/// when it is non-null, runs block 1, which returns A.B. An empty segment array gives an
		/// expression that evaluates to null.
		/// </summary>
		private static Expression GetExpressionWithNullCheck( string[] stringArray, Type dataType, Expression dataExpression )
		{
			Expression exceptionExpression = Expression.Constant( null );
			exceptionExpression = Expression.Convert( exceptionExpression, typeof( object ) );

			if( stringArray.Length == 0 )
				return exceptionExpression;

			///initialise
			var blockExpressionArray = new BlockExpression[stringArray.Length];
			var gotoExpression = Expression.Label( typeof( object ), "endLabel" );
			var sampleVar = Expression.Variable( typeof( object ), "sampleVar" );
			Expression assignExpression;
			Expression tempValueAssignExpression;
			bool isNullableExpression;
			///Get the last property.
			var valueExpression = GetPropertyField( dataExpression, stringArray, stringArray.Length - 1, out isNullableExpression );
			assignExpression = valueExpression;
			var valueAssignExpression = Expression.Convert( assignExpression, typeof( object ) );
			tempValueAssignExpression = valueAssignExpression;

			var tryBlock = Expression.Block( valueExpression, valueAssignExpression, Expression.Assign( sampleVar, tempValueAssignExpression ) );
			var catchBlock = Expression.Catch( typeof( Exception ), Expression.Assign( sampleVar, exceptionExpression ) );
			var tryCatchExpression = Expression.TryCatch( tryBlock, catchBlock );
			var condition = Expression.IfThenElse( Expression.ReferenceEqual( sampleVar, exceptionExpression ), Expression.Return( gotoExpression, exceptionExpression ), Expression.Return( gotoExpression, sampleVar ) );

			blockExpressionArray[blockExpressionArray.Length - 1] = Expression.Block( new[] { sampleVar }, tryCatchExpression, condition );

			///set the else blocks after
			for( int iStringArray = stringArray.Length - 2; iStringArray >= 0; iStringArray-- )
			{
				///begin of new try catch block
				assignExpression = GetPropertyField( dataExpression, stringArray, iStringArray, out isNullableExpression );
				valueAssignExpression = Expression.Convert( assignExpression, typeof( object ) );
				tempValueAssignExpression = valueAssignExpression;

				tryBlock = Expression.Block( assignExpression, valueAssignExpression, Expression.Assign( sampleVar, tempValueAssignExpression ) );
				catchBlock = Expression.Catch( typeof( Exception ), Expression.Assign( sampleVar, exceptionExpression ) );
				tryCatchExpression = Expression.TryCatch( tryBlock, catchBlock );
				condition = Expression.IfThenElse( Expression.ReferenceEqual( sampleVar, exceptionExpression ), Expression.Return( gotoExpression, exceptionExpression ), blockExpressionArray[iStringArray + 1] );
				blockExpressionArray[iStringArray] = Expression.Block( new[] { sampleVar }, tryCatchExpression, condition );
			}

			// The label after the first block is the single exit that every Return jumps to; its
			// default value is used only if no Return runs.
			var finalBlock = Expression.Block( blockExpressionArray[0], Expression.Label( gotoExpression, exceptionExpression ) );

			return finalBlock;
		}

		/// <summary>
		/// Rebuilds the access chain from dataExpression on each call and returns it after the
		/// segment at the zero-based position index; an index past the last segment throws. For a
		/// bracket segment, the text before ']' is converted with Convert.ChangeType to the type of
		/// the indexer's first parameter, and a comma in that text makes the method return null.
		/// isNullableExpression turns true once an indexer, or a member that
		/// DataUtils.IsNullableType accepts, has been passed.
		/// </summary>
		private static Expression GetPropertyField( Expression dataExpression, string[] stringArray, int index, out bool isNullableExpression )
		{
			isNullableExpression = false;
			var currentIndex = 0;
			foreach( var currentString in stringArray )
			{
				if( currentString.IndexOf( ']' ) != -1 )
				{
					var bracketStopIndex = currentString.IndexOf( ']' );
					var indexValueAsString = currentString.Substring( 0, bracketStopIndex );
					if( indexValueAsString.IndexOf( ',' ) != -1 )
						return null;
					Type indexerParameterType;
					var indexerPi = GetIndexer( dataExpression.Type, out indexerParameterType );
					if( indexerPi == null )
						throw new InvalidOperationException( "Unable to retrieve the indexer." );
					var convertedValue = System.Convert.ChangeType( indexValueAsString, indexerParameterType, null );
					dataExpression = Expression.Property( dataExpression, indexerPi, new Expression[] { Expression.Constant( convertedValue ) } );
					isNullableExpression = true;
				}
				else
				{
					dataExpression = Expression.PropertyOrField( dataExpression, currentString );
					if( DataUtils.IsNullableType( dataExpression.Type ) )
						isNullableExpression = true;
				}
				if( currentIndex++ == index )
					return dataExpression;
			}
			throw new InvalidOperationException( "Unable to retrieve the selected property or field." );
		}

		/// <summary>
		/// Returns the first property from type.GetProperties() that has index parameters, along
		/// with the type of its first parameter, or null when the type has none. When a type has
		/// several indexers, the choice follows the order reflection returns them in.
		/// </summary>
		private static PropertyInfo GetIndexer( Type type, out Type indexerParameterType )
		{
			indexerParameterType = null;
			var gListPi = new ObservableCollection<PropertyInfo>();
			var typePiArray = type.GetProperties();
			if( ( typePiArray != null ) && ( typePiArray.Length > 0 ) )
			{
				foreach( var currentPi in typePiArray )
				{
					if( currentPi.GetIndexParameters().Length > 0 )
					{
						gListPi.Add( currentPi );
					}
				}
				if( gListPi.Count > 0 )
				{
					var index = 0;
					var indexerParameterArray = gListPi[index].GetIndexParameters();
					var indexerParameterIndex = 0;
					indexerParameterType = indexerParameterArray[indexerParameterIndex].ParameterType;
					return gListPi[index];
				}
			}
			return null;
		}

		/// <summary>
		/// '.' separates member names, and '[' splits off the index text while leaving its ']' on
		/// the segment, which is how index segments are recognised.
		/// </summary>
		static readonly char[] m_separators = new char[] { '.', '[' };
	}
}
