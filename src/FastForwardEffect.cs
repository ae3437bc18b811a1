/*
 * Defines a post-processing effect drawn after the stack that distorts the screen with a texture
 * while a fast-forward amount is set. Its renderer feeds the shader that texture, the amount and
 * real time.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[PostProcess(typeof(FastForwardEffectRenderer), PostProcessEvent.AfterStack, "Custom/ChromaticAberrationNoise", true)]
public sealed class FastForwardEffect : PostProcessEffectSettings
{
    public override bool IsEnabledAndSupported(PostProcessRenderContext context)
    {
        // Skipped entirely when the amount is exactly zero or when the VHS effects are switched
        // off globally.
        return enabled.value && GlobalVariables.FastForwardAmount != 0 && !GlobalVariables.VHSDisabled;
      }
    [Range(0f, 1f), Tooltip("Texture to distort with.")]
    public TextureParameter distortTex = new TextureParameter { };
}

public sealed class FastForwardEffectRenderer : PostProcessEffectRenderer<FastForwardEffect>
{
    public override void Render(PostProcessRenderContext context)
    {
        var sheet = context.propertySheets.Get(Shader.Find("Hidden/Custom/ChromaticAberrationNoise"));
        sheet.properties.SetTexture("_DistortTex", settings.distortTex);
        sheet.properties.SetFloat("_DistortAmount", GlobalVariables.FastForwardAmount);
        // Uses real time rather than scaled game time, so the distortion keeps moving whatever the
        // time scale is.
        sheet.properties.SetFloat("_DistortTime", UnityEngine.Time.realtimeSinceStartup);
        
        context.command.BlitFullscreenTriangle(context.source, context.destination, sheet, 0);
      }
}
