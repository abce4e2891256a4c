using System;
using System.Windows.Data;
using System.Globalization;

namespace Xceed.Silverlight.ListBox.Converters
{
	/// <summary>
	/// Takes the result of the ScrolledTo property and returns an approximation of the 
	/// opacity for the current scroll offset, based on the specified transition range.
	/// </summary>
	public class RatioToOpacityConverter : IValueConverter
	{
		private const double m_decreaseCap = 0.6666666666666666;
		private const double m_increaseCap = 0.9333333333333333;

		public object Convert( object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture )
		{
			var currentValue = ( double )value;
			var range = System.Convert.ToDouble( parameter );
			// The parameter is in degrees, so a range of 90 gives a unit of 0.25, which shifts the
			// incoming ratio.
			var unit = range / 360;
			// Wraps the shifted value into 0 to 1 when it would go negative.
			var relativeValue = currentValue > unit ? ( currentValue - unit ) : ( currentValue - unit + 1 );

			// Opacity falls linearly from 1 to 0 over the first two thirds.
			if( relativeValue < m_decreaseCap )
				return 1 - ( ( relativeValue / m_decreaseCap ) );

			// Opacity rises again past the upper cap; the factor 15 is about 1 divided by the
			// remaining 1/15, so it reaches 1 at a ratio of 1.
			if( relativeValue > m_increaseCap )
				return ( relativeValue - m_increaseCap ) * 15;

			return 0;
		}

		public object ConvertBack( object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture )
		{
			throw new NotSupportedException();
		}
	}
}
