// Stand-in for the HighlightingSystem plug-in: src/ only imports the namespace.
namespace HighlightingSystem { }
