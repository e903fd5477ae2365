namespace System.Compressing.ZLib
{
	/// <summary>
	/// Compression levels.
	/// </summary>
	/// <remarks>
	/// A very thin wrapper around predefine constants.
	/// </remarks>
	public enum CompressingLevel
	{
		/// <summary>
		/// none compressing.
		/// </summary>
		None = 0,

		/// <summary>
		/// none compressing, same as none.
		/// </summary>
		Level0 = 0,

		/// <summary>
		/// Fastest, fastest compression but memory costs is higher and size may larger.
		/// </summary>
		Fastest = 1,

		/// <summary>
		/// Fastest, the same as Fastest.
		/// </summary>
		Level1 = 1,

		/// <summary>
		/// level 2
		/// </summary>
		Level2 = 2,

		/// <summary>
		/// level 3
		/// </summary>
		Level3 = 3,

		/// <summary>
		/// level 4
		/// </summary>
		Level4 = 4,

		/// <summary>
		/// level 5
		/// </summary>
		Level5 = 5,

		/// <summary>
		/// default compression.
		/// </summary>
		Default = 6,

		/// <summary>
		/// default, same as default.
		/// </summary>
		Level6 = 6,

		/// <summary>
		/// level 7
		/// </summary>
		Level7 = 7,

		/// <summary>
		/// level 8
		/// </summary>
		Level8 = 8,
		
		/// <summary>
		/// best size.
		/// </summary>
		Maximum = 9,

		/// <summary>
		/// best size, the same as maximum.
		/// </summary>
		Level9 = 9
		
	}
}
