// Stand-in for the Text Animator plug-in (Febucci.UI): src/ only imports the namespace.
namespace Febucci.UI { }
