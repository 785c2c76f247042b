// Stand-in for the Dravenex plug-in (Dravenex): src/ only imports the namespace.
namespace Dravenex { }
