using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("System.Data.SQLite.Tests")]
