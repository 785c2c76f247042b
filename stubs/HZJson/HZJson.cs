// Stand-in for the HZJson library (HZJson): src/ only imports the namespace.
namespace HZJson { }
