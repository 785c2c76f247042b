// Stand-in for the Master Audio plug-in (DarkTonic.MasterAudio): src/ only imports the namespace.
namespace DarkTonic.MasterAudio { }
