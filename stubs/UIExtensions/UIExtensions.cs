// Stand-in for the UI extensions plug-in (Coffee.UIExtensions): src/ only imports the namespace.
namespace Coffee.UIExtensions { }
