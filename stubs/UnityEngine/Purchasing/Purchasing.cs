// Stand-in for Unity IAP's namespace UnityEngine.Purchasing (engine service, not rebuilt): DeployManager.cs only imports it.
namespace UnityEngine.Purchasing
{
	// C# has no empty namespaces: a namespace exists only through a type, so this empty class makes the using compile.
	internal static class NamespaceHolder { }
}
