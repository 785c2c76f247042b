// Stand-in for the Spine runtime (Spine, Spine.Unity): src/ only imports these namespaces.
namespace Spine { }
namespace Spine.Unity { }
