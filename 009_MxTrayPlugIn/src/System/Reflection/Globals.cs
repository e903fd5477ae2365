using System;
using System.Runtime.InteropServices;

namespace System.Reflection
{
  class Globals
  {
		// globals for zallevio branding
		public const string CompanyNameOnly = "zallevio";
		public const string CompanyName = "zallevio GmbH";
		/// <summary>
		/// IsBelrinor always returns false, so this always yields the full company name.
		/// </summary>
		public static string PathName { get { return (IsBelrinor) ? CompanyNameOnly : CompanyName; } }
		public const string Guid = "3E3780BD-33EA-46b4-9A47-33C7F08DAB3A";
		public const string Copyright = "Copyright © zallevio GmbH 1994-2012";
		public const string ProductName = "zallevio Power Suite Premium";
    /// <summary>
    /// The file name is kept separate from the product name so existing binaries keep their name.
    /// </summary>
    public const string BinaryName = "PCLive";          //for compatibility Name of zallevio product file
		public const string TradeMark = "zallevio™";
		public static bool IsBelrinor { get { return (false); } }
  }
}
