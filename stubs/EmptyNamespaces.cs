// Stand-in for the namespaces of MiniJSON, SimpleJSON, BraveUI and com.mitevia.gluepro (third-party, not rebuilt): src only imports them.
// C# has no empty namespaces: a namespace exists only through a type, so each holds one empty internal class that makes the using compile.
namespace MiniJSON { internal static class NamespaceHolder { } }
namespace SimpleJSON { internal static class NamespaceHolder { } }
namespace BraveUI { internal static class NamespaceHolder { } }
namespace com.mitevia.gluepro { internal static class NamespaceHolder { } }
