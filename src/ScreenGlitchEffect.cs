/*
 * Defines a glitch post-processing effect drawn before the stack. Its renderer distorts the screen
 * with a texture, using a global amount and a global time value.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[PostProcess(typeof(ScreenGlitchEffectRenderer), PostProcessEvent.BeforeStack, "Custom/GlitchEffect", true)]
public sealed class ScreenGlitchEffect : PostProcessEffectSettings
{
    public override bool IsEnabledAndSupported(PostProcessRenderContext context)
    {
        // Any non-zero amount, including a negative one, turns the pass on.
        return enabled.value && GlobalVariables.DistortAmount != 0;
    }

    [Range(0f, 1f), Tooltip("Texture to distort with.")]
    public TextureParameter distortTex = new TextureParameter { };
}

public sealed class ScreenGlitchEffectRenderer : PostProcessEffectRenderer<ScreenGlitchEffect>
{
    public override void Render(PostProcessRenderContext context)
    {
        var sheet = context.propertySheets.Get(Shader.Find("Hidden/Custom/GlitchEffect"));
        sheet.properties.SetTexture("_DistortTex", settings.distortTex);
        sheet.properties.SetFloat("_DistortAmount", GlobalVariables.DistortAmount);
        // Time comes from GlobalVariables rather than the engine clock, so whatever sets
        // DistortTime controls how the distortion moves.
        sheet.properties.SetFloat("_DistortTime", GlobalVariables.DistortTime);
        context.command.BlitFullscreenTriangle(context.source, context.destination, sheet, 0);
    }
}
