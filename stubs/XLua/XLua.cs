// Stand-in for the xLua plug-in (XLua): src/ only imports the namespace.
namespace XLua { }
