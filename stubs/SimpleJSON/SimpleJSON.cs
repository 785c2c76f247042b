// Stand-in for the SimpleJSON library (SimpleJSON): src/ only imports the namespace.
namespace SimpleJSON { }
