// Stand-in for the Weapons plug-in (Weapons): src/ only imports the namespace.
namespace Weapons { }
