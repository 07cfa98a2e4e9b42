/*
 * Forwards four calls to a subassembly object that lives in a separately compiled proxy assembly.
 * The static constructor runs once, before first use. It rebuilds the proxy DLL from a text
 * template when the DLL is absent or older than the template, then loads it and caches the object
 * and its method handles in static fields. Each public instance method invokes its cached method
 * by reflection on that one shared object, passing no arguments and dropping any result.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
namespace Subassembly {
internal class RStO12_Tafel_2_Zeile_2_V2020_1 {

private static object _subassemblyProxy;
private static MethodInfo _DrawMethod;
private static MethodInfo _GetLogicalNamesMethod;
private static MethodInfo _GetInputParametersMethod;
private static MethodInfo _GetOutputParametersMethod;
static RStO12_Tafel_2_Zeile_2_V2020_1() {
_subassemblyProxy = null;
_DrawMethod = null;
_GetLogicalNamesMethod = null;
_GetInputParametersMethod = null;
_GetOutputParametersMethod = null;

string assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
string proxyFilePath = Path.Combine(assemblyFolder, "76a73f1e725142d39c6330d397b9fbc3_Proxy.dll");

string startupPath = Path.GetDirectoryName(Application.ExecutablePath);
string templatePath = Path.Combine(startupPath, "ProxyDllTemplate.tpl");
// The write times are compared only when both files exist. A template edited after the DLL was
// built is newer and forces a rebuild.
bool needToCreate = false;
if ( !File.Exists(proxyFilePath) ) {
needToCreate = true;
}
else {
if ( File.Exists(templatePath) ) {
DateTime dllTime = File.GetLastWriteTime(proxyFilePath);
DateTime templateTime = File.GetLastWriteTime(templatePath);
if ( dllTime < templateTime ) {
needToCreate = true;
}
}
else {
// Just use the current proxy dll if the template file can not be found.
}
}
if ( needToCreate ) {
string sourceTemplate = File.ReadAllText(templatePath);
// Placeholders are filled by plain text substitution, so every occurrence of each token gets this
// class's name, the proxy file name or the version string.
string sourceCodes = sourceTemplate.Replace("%SubassemblyClassName_Proxy%", "RStO12_Tafel_2_Zeile_2_V2020_1");
sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "76a73f1e725142d39c6330d397b9fbc3");
sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.0.1361.0");
string[] assembliesReferenced = new string[] { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };
// The old DLL is removed before compiling so the output path is free for the new build.
if ( File.Exists(proxyFilePath) ) {
File.Delete(proxyFilePath);
}
CompileCodes(sourceCodes, assembliesReferenced, proxyFilePath);
}
// This runs whether or not a rebuild happened, so the fields come from whatever DLL is now on
// disk.
InitializeMethods(proxyFilePath);
}

private static void InitializeMethods(string dllFile) {
// Any load or lookup failure is thrown on with its cause, so the class fails to load instead of
// leaving the fields null.
try {
Assembly assem = Assembly.LoadFrom(dllFile);
// Passing true makes a missing type throw, which the catch below wraps.
Type classType = assem.GetType("Autodesk.SubassemblyComposer.CivilRuntime.RStO12_Tafel_2_Zeile_2_V2020_1", true);
_DrawMethod = classType.GetMethod("Draw");
_GetLogicalNamesMethod = classType.GetMethod("GetLogicalNames");
_GetInputParametersMethod = classType.GetMethod("GetInputParameters");
_GetOutputParametersMethod = classType.GetMethod("GetOutputParameters");
_subassemblyProxy = Activator.CreateInstance(classType);
}
catch( Exception ex ) {
throw new ApplicationException("Failed to load the proxy from " + dllFile + "!", ex);
}
}

private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath) {
// The third argument asks for debug information, and GenerateExecutable set to false makes the
// output a library rather than an executable.
CompilerParameters compilerParams = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
compilerParams.GenerateExecutable = false;
using ( CSharpCodeProvider codeProvider = new CSharpCodeProvider() ) {
CompilerResults results = codeProvider.CompileAssemblyFromSource(compilerParams, new string[] { sourceCodes });
if ( results.Errors.HasErrors ) {
// All compiler errors are joined into the message, one per line, so the cause is visible to the
// caller.
throw new ApplicationException("Failed to compile assembly from source!" + Environment.NewLine + string.Join(Environment.NewLine, results.Errors.Cast<CompilerError>()));
}
}
}

public void Draw() {
// Every instance shares the same static proxy object, and the null argument list means the target
// method is called with no parameters.
_DrawMethod.Invoke(_subassemblyProxy, null);
}

public void GetLogicalNames() {
_GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
}

public void GetOutputParameters() {
_GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
}

public void GetInputParameters() {
_GetInputParametersMethod.Invoke(_subassemblyProxy, null);
}

}
}
