namespace Brinotec.Common
{
	/// Provide conversions and equality operations on <seealso cref="DateTimeApprox"/>.
	public struct DateTimeApprox
	{
		public DateTimeApprox (int year, int? month = null, int? day = null) : this ()
		{
			Year = year;
			Month = month;
			Day = day;
			Precision = CalculatePrecision ();
		}

		public int? Day { get; set; }

		public int? Month { get; set; }

		public int Year { get; set; }

		public DateTimePrecision Precision { get; set; }

		/// <summary>
		/// A day outranks a month. A day gives Precise, a month alone gives MonthAndYear, and
		/// neither gives YearOnly.
		/// </summary>
		DateTimePrecision CalculatePrecision ()
		{
			var precision = DateTimePrecision.YearOnly;
			if (Month.HasValue)
			{
				precision = DateTimePrecision.MonthAndYear;
			}
			if (Day.HasValue)
			{
				precision = DateTimePrecision.Precise;
			}
			return precision;
		}

		/// <summary>
		/// Missing parts become 1. For example, (2001, 7) converts to 1 July 2001 and (2001)
		/// converts to 1 January 2001.
		/// </summary>
		public static implicit operator System.DateTime (DateTimeApprox dateTimeApprox)
		{
			switch (dateTimeApprox.Precision)
			{
				case DateTimePrecision.Precise:
					return new System.DateTime (dateTimeApprox.Year, dateTimeApprox.Month.Value, dateTimeApprox.Day.Value);
				case DateTimePrecision.YearOnly:
					return new System.DateTime (dateTimeApprox.Year, 1, 1);
				case DateTimePrecision.MonthAndYear:
					return new System.DateTime (dateTimeApprox.Year, dateTimeApprox.Month.Value, 1);
				default:
					throw new System.ArgumentOutOfRangeException ();
			}
		}

		/// <summary>
		///   Compares the two approximate dates at the precision of <paramref name="x"/>.
		/// </summary>
		/// <param name = "x">The first date; its precision decides which parts are compared.</param>
		/// <param name = "y">The second date.</param>
		/// <returns>
		///   <c>true</c> if the compared parts are equal, otherwise <c>false</c>.
		/// </returns>
		public static bool operator == ( DateTimeApprox x, DateTimeApprox y )
		{
			// The comparison is not symmetric because only x's precision counts. For example,
			// (2001) == (2001, 5, 3) is true, but the reverse is false.
			switch (x.Precision)
			{
				case DateTimePrecision.Precise:
					return x.Year == y.Year
						&& x.Month == y.Month
						&& x.Day == y.Day;
				case DateTimePrecision.YearOnly:
					return x.Year == y.Year;
				case DateTimePrecision.MonthAndYear:
					return x.Year == y.Year
						&& x.Month == y.Month;
				// An unknown precision falls back to comparing every part.
				default:
					return x.Year == y.Year
						&& x.Month == y.Month
						&& x.Day == y.Day;
			}
		}
		public static bool operator != ( DateTimeApprox x, DateTimeApprox y )
		{
			return !(x == y);
		}

	}
}
