// Stand-in for the rounded corners plug-in demo (RoundedCorners.Demo): src/ only imports the namespace.
namespace RoundedCorners.Demo { }
