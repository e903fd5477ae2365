using System;
using System.Reflection;
using System.Runtime.CompilerServices;

// Allgemeine Informationen über eine Assembly werden über die folgenden 
// Attribute gesteuert. Ändern Sie diese Attributwerte, um die Informationen zu ändern,
// die einer Assembly zugeordnet sind.
[assembly: AssemblyTitle("zallevio Powersuite Premium Content Menu Manager")]
[assembly: AssemblyDescription("zallevio Powersuite Premium Content Menu Manager")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("zallevio GmbH")]
[assembly: AssemblyProduct("zallevio Powersuite Premium")]
[assembly: AssemblyCopyright("Copyright © zallevio GmbH 1994-2012")]
[assembly: AssemblyTrademark("zallevio™")]
[assembly: AssemblyCulture("")]

namespace System.Reflection
{
    class FileInfos
    {
        //Company Name
        public const string CompanyNameOnly = @"zallevio";
        public const string CompanyName = "zallevio GmbH";
        //Copyright
        public const string Copyright = "Copyright © zallevio GmbH 1994-2012";
        //Product name
        public const string ProductName = "zallevio Power Suite Premium";
        //Trademark
        public const string TradeMark = "zallevio™";
    }
}
