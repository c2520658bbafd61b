// Stands in for the corridor-design CAD host, which can't run here: it creates the subassembly
// class by its name and calls each method named on the command line, in order, with no arguments.
using System;

namespace Subassembly
{
internal class Host
{
  static void Main(string[] args)
  {
    Type subassemblyType=Type.GetType("Subassembly.ViaductDeckTransation, Subassembly", true);
    object subassembly=Activator.CreateInstance(subassemblyType);
    foreach (string methodName in args)
      subassemblyType.GetMethod(methodName).Invoke(subassembly, null);
  }
}
}
