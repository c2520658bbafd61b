/*
 * Builds a C# proxy library from a text template, then loads it and relays calls to it through
 * reflection. The static constructor compiles the template into a DLL when the DLL is missing or
 * older than the template, and then binds four methods of the proxy type. It also creates one
 * proxy instance, which lives in static fields shared by every wrapper object. The four public
 * methods pass calls to that instance, so the static setup must succeed before any of them works.
 */
using System;
using System.Windows.Forms;

namespace Subassembly
{
internal  class ViaductDeckTransation
{
  /// <summary>
  /// One proxy instance for the whole process, so state kept by the proxy is shared across all
  /// wrapper instances.
  /// </summary>
  private static Object _subassemblyProxy;
  private static System.Reflection.MethodInfo _DrawMethod;
  private static System.Reflection.MethodInfo _GetLogicalNamesMethod;
  private static System.Reflection.MethodInfo _GetInputParametersMethod;
  private static System.Reflection.MethodInfo _GetOutputParametersMethod;
  /// <summary>
  /// Runs once per process: rebuilds the proxy library when it is absent or older than the
  /// template, then binds its methods. If the library exists but the template does not, the existing
  /// library is bound as it is.
  /// </summary>
  static ViaductDeckTransation()
  {
    _subassemblyProxy=null;
    _DrawMethod=null;
    _GetLogicalNamesMethod=null;
    _GetInputParametersMethod=null;
    _GetOutputParametersMethod=null;
    // The DLL is looked for beside this assembly, while the template is looked for beside the host
    // executable.
    string assemblyDirectory=System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
    string dllPath=System.IO.Path.Combine(assemblyDirectory, "9e93fd2fce8243f589ac65ebae53489e_Proxy.dll");
    string executableDirectory=System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
    string templatePath=System.IO.Path.Combine(executableDirectory, "ProxyDllTemplate.tpl");
    // Example: if the DLL was last written before the template, the DLL is rebuilt; if the DLL
    // exists and the template is missing, no rebuild happens.
    bool isNeedForceUpdateCache=false;
    if (!System.IO.File.Exists(dllPath))
    {
      isNeedForceUpdateCache=true;
    }
    else
    {
      if (System.IO.File.Exists(templatePath))
      {
        DateTime dllWriteTime=System.IO.File.GetLastWriteTime(dllPath);
        DateTime templateWriteTime=System.IO.File.GetLastWriteTime(templatePath);
        if (dllWriteTime<templateWriteTime)
        {
          isNeedForceUpdateCache=true;
        }
      }
    }
    if (isNeedForceUpdateCache)
    {
      // The template is read without an existence check, so a rebuild needs the template to be
      // present.
      string codes= System.IO.File.ReadAllText(templatePath);
      // The filled-in source must declare the type name that InitializeMethods requests by its
      // full name.
      string strproxy_Class=codes.Replace("%SubassemblyClassName_Proxy%", "ViaductDeckTransation");
      strproxy_Class=strproxy_Class.Replace("%XamlFileName_Proxy%", "9e93fd2fce8243f589ac65ebae53489e");
      strproxy_Class=strproxy_Class.Replace("%Version_Proxy%", "13.5.131.0");
      string sReferenceDLLFile_windowsForms="System.Windows.Forms.dll";
      string sReferenceDLLFile_microsoftCSharp="Microsoft.CSharp.dll";
      string sReferenceDLLFile_System="System.dll";
      string[] assembliesReferenced=new string[] { sReferenceDLLFile_windowsForms, sReferenceDLLFile_microsoftCSharp, sReferenceDLLFile_System };
      if (System.IO.File.Exists(dllPath))
        System.IO.File.Delete(dllPath);
      CompileCodes(strproxy_Class, assembliesReferenced, dllPath);
    }
    InitializeMethods(dllPath);
  }
  private static void InitializeMethods(string dllFile)
  {
    // Load or binding failures are thrown with their cause rather than leaving the fields null.
    try
    {
      System.Reflection.Assembly proxyDLL= System.Reflection.Assembly.LoadFrom(dllFile);
      // Passing true makes GetType throw when the type is absent, and the catch below wraps that
      // error.
      Type proxyType=proxyDLL.GetType("Autodesk.SubassemblyComposer.CivilRuntime.ViaductDeckTransation", true);
      _DrawMethod=proxyType.GetMethod("Draw");
      _GetLogicalNamesMethod=proxyType.GetMethod("GetLogicalNames");
      _GetInputParametersMethod=proxyType.GetMethod("GetInputParameters");
      _GetOutputParametersMethod=proxyType.GetMethod("GetOutputParameters");
      _subassemblyProxy=System.Activator.CreateInstance(proxyType);
    }
    catch (Exception ex)
    {
      throw new System.ApplicationException("Failed to load the proxy library "+dllFile, ex);
    }
  }
  static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
  {
    // The third argument asks for debug information, and setting GenerateExecutable to false
    // produces a library.
    System.CodeDom.Compiler.CompilerParameters cp = new System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, outputDLLPath, true) { GenerateExecutable = false };
    using ( Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider ())
    {
      var result = provider.CompileAssemblyFromSource(cp, sourceCodes);
      if (result.Errors.HasErrors)
      {
        // Each compiler error is converted to text and placed on its own line after the header
        // message.
        throw new System.ApplicationException("Failed to compile assembly from source!"+Environment.NewLine+string.Join(Environment.NewLine, System.Linq.Enumerable.Cast<object>(result.Errors)));
      }
    }
  }
  /// <summary>
  /// Calls the shared proxy with no arguments. The value returned by Invoke is dropped, and the
  /// other three methods below do the same.
  /// </summary>
  public void Draw()
  {
    _DrawMethod.Invoke(_subassemblyProxy, null);
  }
  public void GetLogicalNames()
  {
    _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
  }
  public void GetOutputParameters()
  {
    _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
  }
  public void GetInputParameters()
  {
    _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
  }
}
}
