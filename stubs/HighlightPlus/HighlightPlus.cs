// Stand-in for the Highlight Plus plug-in: src/ only imports the namespace.
namespace HighlightPlus { }
