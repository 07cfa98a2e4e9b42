// Stands in for the CAD host, which can't be had here: it loads the subassembly library, creates the
// class by name and calls its four methods, and does no more.
using System;
using System.Reflection;
namespace Example {
/// <summary>
/// Does the host's part: the class is internal, so it is found by name as the host finds it.
/// </summary>
internal static class Program {
private static void Main() {
Type type = Assembly.Load("RStO12_Tafel_2_Zeile_2_V2020_1").GetType("Subassembly.RStO12_Tafel_2_Zeile_2_V2020_1", true);
object subassembly = Activator.CreateInstance(type);
foreach ( string name in new string[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" } ) {
type.GetMethod(name).Invoke(subassembly, null);
}
}
}
}
