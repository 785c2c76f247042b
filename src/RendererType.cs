/// <summary>
/// Renderer kinds; Nothing is -1, so the default value 0 is MeshRenderer, not Nothing.
/// </summary>
public enum RendererType
{
    Nothing = -1,
    MeshRenderer = 0,
    SkinnedMeshRenderer = 1,
    ParticleSystemRenderer = 2
}
