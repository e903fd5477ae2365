using System;

namespace System.Reflection
{
  /// <summary>
  /// Versioning for all the binaries.
  /// </summary>
  internal class Globals
  {
    public const string CompanyNameOnly     = "zallevio";
    public const string CompanyName         = "zallevio GmbH";
    public const string Guid                = "3E3780BD-33EA-46b4-9A47-33C7F08DAB3A";
    public const string Copyright           = "Copyright © zallevio GmbH 1994-2012";
    public const string ProductName         = "zallevio Power Suite Premium";
    public const string BinaryName          = "PCLive";
    public const string TradeMark           = "zallevio™";

    /// <summary>
    /// PathName mirrors CompanyNameOnly, so changing that constant also changes PathName.
    /// </summary>
    public static string PathName
    {
      get { return CompanyNameOnly; }
    }


    #region Derived one off properties
    /// <summary>
    /// Always false; any branch on it is fixed.
    /// </summary>
    public static bool IsBelrinor
    {
      get { return false; }
    }
    #endregion
  }
}
