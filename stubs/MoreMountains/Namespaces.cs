// Stand-in for the MoreMountains engine asset: namespaces that src/ imports.
namespace MoreMountains.Tools { }
