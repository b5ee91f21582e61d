// Stands in for the grid library (SourceGrid2/SourceLibrary); written from the program's calls.
// Namespaces the program imports but takes nothing from.
namespace SourceLibrary { internal sealed class NamespaceAnchor { } }
namespace SourceLibrary.Reflection { internal sealed class NamespaceAnchor { } }
namespace SourceGrid2.Cells.Models { internal sealed class NamespaceAnchor { } }
