// Stand-in for Unity's post-processing package (UnityEngine.Rendering.PostProcessing): src/ only
// imports the namespace.
namespace UnityEngine.Rendering.PostProcessing { }
