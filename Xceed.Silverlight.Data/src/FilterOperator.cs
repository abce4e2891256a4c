namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Identifies the relational operator used in comparing two values.
	/// </summary>
	public enum FilterOperator
	{
		/// <summary>
		/// A relational operator that compares if two values are equal.
		/// </summary>
		Equal,

		/// <summary>
		/// A relational operator that compares if two values are not equal.
		/// </summary>
		NotEqual,

		/// <summary>
		/// A relational operator that compares if one value is less than another.
		/// </summary>
		LessThan,

		/// <summary>
		/// A relational operator that compares if one value is less than or equal to another.
		/// </summary>
		LessThanOrEqual,

		/// <summary>
		/// A relational operator that compares if one value is greater than another.
		/// </summary>
		GreaterThan,

		/// <summary>
		/// A relational operator that compares if one value is greater than or equal to another.
		/// </summary>
		GreaterThanOrEqual,

		/// <summary>
		/// A relational operator that compares if a string value starts with another string value.
		/// </summary>
		StartsWith,

		/// <summary>
		/// A relational operator that compares if a string value ends with another string value.
		/// </summary>
		EndsWith,

		/// <summary>
		/// A relational operator that compares if a string value contains another string value.
		/// </summary>
		Contains,

		/// <summary>
		/// A relational operator that compares if a value is within a collection.
		/// </summary>
		ContainedIn,
	}
}
