namespace System.Data.SQLite
{
	/// <summary>
	/// The storage class of a value, as column_type and value_type return it (the engine's type codes).
	/// </summary>
	internal enum TypeAffinity
	{
		Int64 = 1,
		Double = 2,
		Text = 3,
		Blob = 4,
		Null = 5,
	}
}
