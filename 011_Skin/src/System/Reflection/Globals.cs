/*
 * Holds compile-time constant strings plus two static properties that return fixed values and keep
 * no state.
 */
using System;

namespace System.Reflection
{
    internal class Globals
    {
        public const string CompanyNameOnly = "zallevio";

        public const string CompanyName = "zallevio GmbH";

        public const string Guid = "3E3780BD-33EA-46b4-9A47-33C7F08DAB3A";

        /// <summary>
        /// Returns CompanyNameOnly, so the two always agree.
        /// </summary>
        public static string PathName
        {
            get
            {
                return CompanyNameOnly;
            }
        }

        /// <summary>
        /// Always returns false; it reads no configuration.
        /// </summary>
        public static bool IsBelrinor
        {
            get
            {
                return false;
            }
        }

        public const string Copyright = "Copyright © zallevio GmbH 1994-2012";
        public const string ProductName = "zallevio Power Suite Premium";
        public const string BinaryName = "PCLive";
        public const string TradeMark = "zallevio™";
    }
}
