// Stand-in for the CAD host's proxy template, which can't be had here: each call prints its own name,
// then the XAML file name and the version substituted in, and draws nothing.
using System;
namespace Autodesk.SubassemblyComposer.CivilRuntime {
public class %SubassemblyClassName_Proxy% {
public void Draw() { Print("Draw"); }
public void GetLogicalNames() { Print("GetLogicalNames"); }
public void GetInputParameters() { Print("GetInputParameters"); }
public void GetOutputParameters() { Print("GetOutputParameters"); }
private static void Print(string name) { Console.WriteLine(name + " %XamlFileName_Proxy% %Version_Proxy%"); }
}
}
