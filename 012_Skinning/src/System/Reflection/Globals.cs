using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#region Assembly Attributes

[assembly: AssemblyCompany		(Globals.CompanyName)]
[assembly: AssemblyCopyright	(Globals.Copyright)]
[assembly: AssemblyTrademark	(Globals.TradeMark)]
[assembly: AssemblyProduct		(Globals.ProductName)]

#endregion

namespace System.Reflection
{
	#region Globals class

	internal class Globals
	{
		public const string	CompanyNameOnly = "zallevio";
		public const string	CompanyName = "zallevio GmbH";
		public const string Guid = "3E3780BD-33EA-46b4-9A47-33C7F08DAB3A";
		public const string Copyright = "Copyright © zallevio GmbH 1994-2012";
		public const string ProductName = "zallevio Power Suite Premium";
		public const string BinaryName = "PCLive";
		public const string TradeMark = "zallevio™";
		
		/// <summary>
		/// Returns the short company constant rather than the full company name.
		/// </summary>
		public static string PathName
		{
			get { return CompanyNameOnly; }
		}
		
		/// <summary>
		/// Fixed at false, so any check on it always takes the false branch.
		/// </summary>
		public static bool IsBelrinor
		{
			get { return false; }
		}
	}

	#endregion
}
