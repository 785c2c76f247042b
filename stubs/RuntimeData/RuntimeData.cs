// Stand-in for the runtime data plug-in (Game.RuntimeData): src/ only imports the namespace.
namespace Game.RuntimeData { }
