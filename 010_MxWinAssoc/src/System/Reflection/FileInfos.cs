namespace System.Reflection
{
	class FileInfos
	{
		public const string CompanyNameOnly = "zallevio";
		public const string CompanyName = "zallevio GmbH";
		public const string Copyright = "Copyright © "+CompanyName+" 1994-2012";
		public const string ProductName = "zallevio Power Suite Premium";
		public const string TradeMark = "zallevio™";
	};
}
