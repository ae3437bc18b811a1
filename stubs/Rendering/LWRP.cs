// Stand-in for Unity's scriptable render pipeline settings (UnityEngine.Rendering.RenderPipelineAsset,
// GraphicsSettings) and the Lightweight Render Pipeline asset (UnityEngine.Rendering.LWRP). Not
// Unity's code: written from what the game calls. The assets hold nothing and nothing is rendered;
// GraphicsSettings only remembers which asset was chosen.
namespace UnityEngine.Rendering
{
    public abstract class RenderPipelineAsset : ScriptableObject
    {
    }

    public static class GraphicsSettings
    {
        /// <summary>The pipeline asset in use; null means the built-in pipeline.</summary>
        public static RenderPipelineAsset renderPipelineAsset { get; set; }
    }
}

namespace UnityEngine.Rendering.LWRP
{
    public class LightweightRenderPipelineAsset : RenderPipelineAsset
    {
    }
}
