using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("UltraEncoder")]
[assembly: AssemblyProduct("UltraEncoder")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("UltraEncoder.Tests")]
