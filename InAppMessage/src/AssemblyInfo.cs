using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Resources;
using System.Runtime.InteropServices;

[assembly: AssemblyCopyright("Copyright ©  2010")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("15.0.6.1")]
[assembly: AssemblyTitle("InAppMessage")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
