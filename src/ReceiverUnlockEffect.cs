/*
 * Defines a post-processing effect drawn before the stack that renders a grayscale ring pulse
 * centred on a global position. Its renderer passes the blend, centre, radius, thickness and
 * screen aspect ratio to the shader.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[PostProcess(typeof(ReceiverUnlockRenderer), PostProcessEvent.BeforeStack, "Custom/ReceiverUnlock", true)]
public sealed class ReceiverUnlock : PostProcessEffectSettings
{
    [Range(0f, 1f), Tooltip("Grayscale effect intensity.")]
    public FloatParameter blend = new FloatParameter { value = 0.5f };

    [Tooltip("Thickness of the greyscale circle pulse")]
    public FloatParameter thickness = new FloatParameter();

    public override bool IsEnabledAndSupported(PostProcessRenderContext context)
    {
        // Active only while the radius is strictly between 0 and 4, so a radius of 0, or of 4 or
        // more, turns the pass off.
        return enabled.value && GlobalVariables.UnlockShaderRadius > 0f && GlobalVariables.UnlockShaderRadius < 4f;
    }
}

public sealed class ReceiverUnlockRenderer : PostProcessEffectRenderer<ReceiverUnlock>
{
    public override void Render(PostProcessRenderContext context)
    {
        var sheet = context.propertySheets.Get(Shader.Find("Hidden/Custom/ReceiverUnlock"));
        sheet.properties.SetFloat("_Blend", settings.blend);
        sheet.properties.SetVector("_Centre", GlobalVariables.UnlockShaderLocation);
        // The radius global is passed as the time value, so the pulse size follows
        // UnlockShaderRadius directly.
        sheet.properties.SetFloat("_TimeSinceStart", GlobalVariables.UnlockShaderRadius);
        sheet.properties.SetFloat("_Thickness", settings.thickness);
        // Width over height as a float; the cast prevents integer division, so 1920 by 1080 gives
        // about 1.78 rather than 1.
        sheet.properties.SetFloat("_ScreenAspect", (float)UnityEngine.Screen.width / UnityEngine.Screen.height);

        context.command.BlitFullscreenTriangle(context.source, context.destination, sheet, 0);
    }
}
