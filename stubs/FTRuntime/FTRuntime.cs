// Stand-in for the Flash Tools runtime (FTRuntime): src/ only imports the namespace.
namespace FTRuntime { }
