/*
 * Runs the built host under mono as a separate process in a fresh temp folder, then checks its
 * exit code, what it prints and the proxy DLL it leaves beside the template. Each test makes its
 * own folder, and file times are set by hand to control when the proxy counts as out of date.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Subassembly
{
public class HostTests
{
  const string ProxyName="9e93fd2fce8243f589ac65ebae53489e_Proxy.dll";
  /// <summary>
  /// Every expected output line is the called method's name followed directly by this text, which
  /// starts with a space.
  /// </summary>
  const string Values=" ViaductDeckTransation 9e93fd2fce8243f589ac65ebae53489e 13.5.131.0";
  static readonly DateTime Built=new DateTime(2020, 1, 1);

  // A new folder with the host, the subassembly and the template, as the host's install lays them.
  static string NewFolder()
  {
    string folder=Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    Directory.CreateDirectory(folder);
    foreach (string file in new[] { "Host.exe", "Subassembly.dll", "ProxyDllTemplate.tpl" })
      File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
    return folder;
  }

  static (int exitCode, string output) RunHost(string folder, params string[] methodNames)
  {
    var start=new ProcessStartInfo("mono", Path.Combine(folder, "Host.exe")+" "+string.Join(" ", methodNames)) { UseShellExecute=false, RedirectStandardOutput=true, RedirectStandardError=true };
    using (var process=Process.Start(start))
    {
      // Standard output comes before standard error in the combined text, so a test looking for an
      // error message can search all of it.
      string output=process.StandardOutput.ReadToEnd()+process.StandardError.ReadToEnd();
      process.WaitForExit();
      return (process.ExitCode, output);
    }
  }

  [Fact]
  public void EachCallPrintsItsLineFromTheCompiledProxy()
  {
    string folder=NewFolder();
    var (exitCode, output)=RunHost(folder, "Draw", "GetLogicalNames", "GetInputParameters", "GetOutputParameters");
    Assert.Equal(0, exitCode);
    // TrimEnd drops the final newline so the split yields no empty trailing entry; four calls give
    // four lines, in call order.
    Assert.Equal(new[] { "Draw"+Values, "GetLogicalNames"+Values, "GetInputParameters"+Values, "GetOutputParameters"+Values }, output.TrimEnd().Split('\n'));
    Assert.True(File.Exists(Path.Combine(folder, ProxyName)));
  }

  [Fact]
  public void ProxyIsRebuiltOnlyWhenOlderThanItsTemplate()
  {
    string folder=NewFolder();
    string proxy=Path.Combine(folder, ProxyName), template=Path.Combine(folder, "ProxyDllTemplate.tpl");
    Assert.Equal(0, RunHost(folder, "Draw").exitCode);
    File.SetLastWriteTime(proxy, Built);
    File.SetLastWriteTime(template, Built);
    // With equal times the proxy is not older than its template, so this run keeps it and its time
    // stays at Built.
    Assert.Equal(0, RunHost(folder, "Draw").exitCode);
    Assert.Equal(Built, File.GetLastWriteTime(proxy));
    File.SetLastWriteTime(template, Built.AddMinutes(1));
    Assert.Equal(0, RunHost(folder, "Draw").exitCode);
    Assert.True(File.GetLastWriteTime(proxy)>Built.AddMinutes(1));
    File.SetLastWriteTime(proxy, Built);
    // With no template the host keeps using the existing proxy instead of failing.
    File.Delete(template);
    var (exitCode, output)=RunHost(folder, "Draw");
    Assert.Equal(0, exitCode);
    Assert.Equal("Draw"+Values, output.TrimEnd());
    Assert.Equal(Built, File.GetLastWriteTime(proxy));
  }

  [Fact]
  public void TemplateThatDoesNotCompileFailsAndLeavesNoProxy()
  {
    string folder=NewFolder();
    Assert.Equal(0, RunHost(folder, "Draw").exitCode);
    // Backdating the proxy makes the broken template newer, which forces a rebuild.
    File.SetLastWriteTime(Path.Combine(folder, ProxyName), Built);
    File.WriteAllText(Path.Combine(folder, "ProxyDllTemplate.tpl"), "not C#");
    var (exitCode, output)=RunHost(folder, "Draw");
    Assert.NotEqual(0, exitCode);
    Assert.Contains("Failed to compile assembly from source!", output);
    Assert.False(File.Exists(Path.Combine(folder, ProxyName)));
  }
}
}
