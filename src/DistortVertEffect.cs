/*
 * Adds a full-screen post-processing effect that runs after the post-processing stack, using the
 * hidden ChromaticAberrationNoiseVert shader. The renderer passes the distortion texture,
 * GlobalVariables.FastForwardAmount as the strength, and the real elapsed time to the shader, then
 * blits the source image through it.
 */
using UnityEngine;
using System;
using UnityEngine.Rendering.PostProcessing;
using TMPro;
using UnityEngine.UI;

[Serializable]
[PostProcessAttribute(typeof(DistortVertEffectRenderer), PostProcessEvent.AfterStack, "Custom/ChromaticAberrationNoiseVert")]
public sealed class DistortVertEffect : PostProcessEffectSettings
{
    public override bool IsEnabledAndSupported(PostProcessRenderContext context)
    {
        // The effect is skipped whenever FastForwardAmount is 0, even if it is enabled.
        return enabled.value && GlobalVariables.FastForwardAmount != 0;
    }

    [Range(0.0f, 1.0f), Tooltip("Texture to distort with.")]
    public TextureParameter distortTex = new TextureParameter { };
}

public sealed class DistortVertEffectRenderer : PostProcessEffectRenderer<DistortVertEffect>
{
    public override void Render(PostProcessRenderContext context)
    {
        var sheet = context.propertySheets.Get(Shader.Find("Hidden/Custom/ChromaticAberrationNoiseVert"));
        sheet.properties.SetTexture("_DistortTex", settings.distortTex);
        sheet.properties.SetFloat("_DistortAmount", GlobalVariables.FastForwardAmount);
        // realtimeSinceStartup advances regardless of Time.timeScale, so the distortion keeps
        // animating while game time is scaled.
        sheet.properties.SetFloat("_DistortTime", Time.realtimeSinceStartup);
        context.command.BlitFullscreenTriangle(context.source, context.destination, sheet, 0);
    }
}
