using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Skinning.Tests")]
