/*
 * Holds the per-property deltas of one layout change for a container, with NaN meaning that a
 * property does not change. The constructor sets every double to NaN, so a new instance stays
 * empty until a caller assigns the changes it needs, and IsEmpty tells whether any delta was set.
 * AngleChange folds each assigned angle into the shorter rotation.
 */
using System.Windows;


namespace Xceed.Silverlight.ListBox
{
	internal class LayoutChangeInfo
	{
		internal LayoutChangeInfo()
		{
			this.XChange = double.NaN;
			this.YChange = double.NaN;
			this.WidthChange = double.NaN;
			this.HeightChange = double.NaN;
			this.MaximumHeightChange = double.NaN;
			this.MaximumWidthChange = double.NaN;
			this.OpacityChange = double.NaN;
			this.AngleChange = double.NaN;
			this.ScaleChange = double.NaN;
		}

		internal ChangeType ChangeType
		{
			get;
			set;
		}

		internal double XChange
		{
			get;
			set;
		}

		internal double YChange
		{
			get;
			set;
		}

		internal double WidthChange
		{
			get;
			set;
		}

		internal double HeightChange
		{
			get;
			set;
		}

		internal double MaximumWidthChange
		{
			get;
			set;
		}

		internal double MaximumHeightChange
		{
			get;
			set;
		}

		internal double OpacityChange
		{
			get;
			set;
		}

		private double m_angleChange;
		internal double AngleChange
		{
			get
			{
				return m_angleChange;
			}
			set
			{
				// A value outside -180 to 180 by at most one turn is wrapped: 270 becomes -(360 -
				// 270) = -90, and -270 becomes 360 - 270 = 90. NaN never equals itself, so an
				// assigned NaN is always stored and passes through both tests unchanged.
				if( this.m_angleChange != value )
				{
					m_angleChange = value;
					//Optimization, get the minimal rotation

					if( m_angleChange > 180.0 )
					{
						m_angleChange = ( -1 ) * ( 360.0 - m_angleChange );
					}

					if( m_angleChange < -180.0 )
					{
						m_angleChange = 360.0 + m_angleChange;
					}
				}
			}
		}

		internal double ScaleChange
		{
			get;
			set;
		}

		internal bool IsEmpty
		{
			get
			{
				return ( double.IsNaN( XChange ) && double.IsNaN( YChange ) &&
							double.IsNaN( WidthChange ) && double.IsNaN( HeightChange ) &&
							double.IsNaN( MaximumWidthChange ) && double.IsNaN( MaximumHeightChange ) &&
							double.IsNaN( AngleChange ) && double.IsNaN( OpacityChange ) && double.IsNaN( ScaleChange ) );
			}
		}

		internal static LayoutChangeInfo CreateDefaultLayoutChangeInfo()
		{
			return new LayoutChangeInfo();
		}
	}
}
