// Stands in for the host program's proxy template, which ships with the host and is not rebuilt
// here. The subassembly fills in the placeholders and compiles it; each method prints one line.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
public class %SubassemblyClassName_Proxy%
{
  const string Values=" %SubassemblyClassName_Proxy% %XamlFileName_Proxy% %Version_Proxy%";
  public void Draw()
  {
    Console.WriteLine("Draw"+Values);
  }
  public void GetLogicalNames()
  {
    Console.WriteLine("GetLogicalNames"+Values);
  }
  public void GetInputParameters()
  {
    Console.WriteLine("GetInputParameters"+Values);
  }
  public void GetOutputParameters()
  {
    Console.WriteLine("GetOutputParameters"+Values);
  }
}
}
