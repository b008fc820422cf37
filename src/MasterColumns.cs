// Masters.cs has "using Mst.MasterColumns;" but uses nothing from it; C# needs a type for a namespace to exist.
namespace Mst.MasterColumns {
	internal static class MasterColumnsNamespace { }
}
