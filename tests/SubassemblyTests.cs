/*
 * Runs the example program under mono in a fresh temporary folder for each test, then checks what
 * it prints, its exit code and the proxy library it leaves there. The constructor copies the
 * program, the subassembly library and the proxy template into the folder, and Dispose deletes it.
 * Between runs, tests change the template's text and last write time to show when it is compiled
 * into the proxy and what happens when compiling or loading fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;
namespace Tests {
/// <summary>
/// The static constructor runs once a process, so each run is the example program started by mono in
/// a fresh folder holding a copy of its output.
/// </summary>
public class SubassemblyTests : IDisposable {

/// <summary>
/// {0} is the text expected after each of the four method names, in the order they are called.
/// </summary>
private const string Lines = "GetLogicalNames {0}\nGetInputParameters {0}\nGetOutputParameters {0}\nDraw {0}\n";
private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
private readonly string _proxy;
private readonly string _template;

public SubassemblyTests() {
Directory.CreateDirectory(_folder);
foreach ( string file in new string[] { "Example.exe", "RStO12_Tafel_2_Zeile_2_V2020_1.dll", "ProxyDllTemplate.tpl" } ) {
File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(_folder, file));
}
// The proxy is not copied in: the first run creates it here.
_proxy = Path.Combine(_folder, "76a73f1e725142d39c6330d397b9fbc3_Proxy.dll");
_template = Path.Combine(_folder, "ProxyDllTemplate.tpl");
}

public void Dispose() {
Directory.Delete(_folder, true);
}

private string Run(int expectedExitCode) {
ProcessStartInfo start = new ProcessStartInfo("mono", "Example.exe");
start.WorkingDirectory = _folder;
start.UseShellExecute = false;
start.RedirectStandardOutput = true;
start.RedirectStandardError = true;
using ( Process process = Process.Start(start) ) {
// Standard output and error are joined so that a failed exit-code check shows both as its message.
string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
process.WaitForExit();
Assert.True(expectedExitCode == process.ExitCode, output);
return output;
}
}

private void WriteTemplate(string text, int minutesAfterProxy) {
File.WriteAllText(_template, text);
// The proxy must already exist, so callers run the program first. A negative number of minutes
// dates the template before the proxy.
File.SetLastWriteTimeUtc(_template, File.GetLastWriteTimeUtc(_proxy).AddMinutes(minutesAfterProxy));
}

[Fact]
public void FirstLoadBuildsTheProxyAndForwardsTheFourCalls() {
Assert.Equal(string.Format(Lines, "76a73f1e725142d39c6330d397b9fbc3 13.0.1361.0"), Run(0));
Assert.True(File.Exists(_proxy));
}

[Fact]
public void OnlyATemplateNewerThanTheProxyIsCompiledIn() {
string first = Run(0);
string changed = File.ReadAllText(_template).Replace("%Version_Proxy%", "changed");
// The template is one minute older than the proxy, so the run reuses the proxy and prints the same
// as the first run.
WriteTemplate(changed, -1);
Assert.Equal(first, Run(0));
File.Delete(_template);
Assert.Equal(first, Run(0));
WriteTemplate(changed, 1);
// The template is newer than the proxy, so it is compiled in and the replaced token's text appears
// where the version text was.
Assert.Equal(string.Format(Lines, "76a73f1e725142d39c6330d397b9fbc3 changed"), Run(0));
}

[Fact]
public void ATemplateThatDoesNotCompileDeletesTheProxyAndThrows() {
Run(0);
WriteTemplate("not C#", 1);
string output = Run(1);
Assert.Contains("Failed to compile assembly from source!", output);
Assert.Contains("error CS", output);
Assert.False(File.Exists(_proxy));
}

[Fact]
public void AProxyWithoutTheClassFailsToLoadWithTheCause() {
// No proxy exists yet, so the first run compiles this edited template, and renaming the namespace
// leaves the proxy without the class it must load.
File.WriteAllText(_template, File.ReadAllText(_template).Replace("namespace Autodesk.SubassemblyComposer.CivilRuntime", "namespace Other"));
string output = Run(1);
Assert.Contains("Failed to load the proxy", output);
Assert.Contains("TypeLoadException", output);
}

}
}
