// Stand-in for the procedural image plug-in (ProceduralImage, ProceduralImageBrains): src/ only
// imports the namespaces.
namespace ProceduralImage { }
namespace ProceduralImageBrains { }
