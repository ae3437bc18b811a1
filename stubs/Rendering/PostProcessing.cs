// Stand-in for Unity's Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing), plus the
// CommandBuffer and RenderTargetIdentifier it draws through. Not Unity's code: written from what
// the game calls. It holds state only: profiles keep their effect settings, parameters keep their
// values, property sheets keep what a renderer sets on them, and nothing is ever drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    /// <summary>A list of rendering commands. Nothing is recorded or run.</summary>
    public class CommandBuffer
    {
    }

    /// <summary>Names a render target; here it only remembers the texture it was made from, if any.</summary>
    public struct RenderTargetIdentifier
    {
        private readonly Texture target;

        public RenderTargetIdentifier(Texture texture)
        {
            target = texture;
        }

        public static implicit operator RenderTargetIdentifier(Texture texture)
        {
            return new RenderTargetIdentifier(texture);
        }
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>Where in the stack a custom effect runs.</summary>
    public enum PostProcessEvent
    {
        BeforeStack,
        AfterStack
    }

    /// <summary>Marks a settings class as a custom effect and names the renderer that draws it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class PostProcessAttribute : Attribute
    {
        public readonly Type renderer;
        public readonly PostProcessEvent eventType;
        public readonly string menuItem;
        public readonly bool allowInSceneView;

        public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem, bool allowInSceneView = true)
        {
            this.renderer = renderer;
            this.eventType = eventType;
            this.menuItem = menuItem;
            this.allowInSceneView = allowInSceneView;
        }
    }

    /// <summary>A value an effect exposes in the inspector. Reads as its value where a T is wanted.</summary>
    [Serializable]
    public class ParameterOverride<T>
    {
        public T value;

        public static implicit operator T(ParameterOverride<T> parameter)
        {
            return parameter.value;
        }
    }

    [Serializable]
    public sealed class FloatParameter : ParameterOverride<float>
    {
    }

    [Serializable]
    public sealed class BoolParameter : ParameterOverride<bool>
    {
    }

    [Serializable]
    public sealed class TextureParameter : ParameterOverride<Texture>
    {
    }

    /// <summary>The settings of one effect in a profile.</summary>
    [Serializable]
    public class PostProcessEffectSettings : ScriptableObject
    {
        public BoolParameter enabled = new BoolParameter { value = true };

        public virtual bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            return enabled.value;
        }
    }

    /// <summary>A set of effect settings, at most one of each type.</summary>
    public class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings s in settings)
            {
                if (s is T found)
                {
                    outSetting = found;
                    return true;
                }
            }
            outSetting = null;
            return false;
        }

        /// <summary>Adds a new effect of type T with its default values; for the host building profiles.</summary>
        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            T added = ScriptableObject.CreateInstance<T>();
            added.name = typeof(T).Name;
            settings.Add(added);
            return added;
        }
    }

    [Serializable]
    public sealed class ChromaticAberration : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
    }

    [Serializable]
    public sealed class Bloom : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
    }

    /// <summary>Draws one effect using its settings.</summary>
    public abstract class PostProcessEffectRenderer<T> where T : PostProcessEffectSettings
    {
        /// <summary>The effect being drawn.</summary>
        public T settings { get; }

        public abstract void Render(PostProcessRenderContext context);
    }

    /// <summary>What a renderer draws with: the command buffer, the source and target, and the property sheets.</summary>
    public sealed class PostProcessRenderContext
    {
        public CommandBuffer command { get; set; } = new CommandBuffer();
        public RenderTargetIdentifier source { get; set; }
        public RenderTargetIdentifier destination { get; set; }
        public PropertySheetFactory propertySheets { get; set; } = new PropertySheetFactory();
    }

    /// <summary>Hands out one property sheet per shader, the same one each time.</summary>
    public sealed class PropertySheetFactory
    {
        private readonly Dictionary<Shader, PropertySheet> sheets = new Dictionary<Shader, PropertySheet>(ReferenceEqualityComparer.Instance);

        public PropertySheet Get(Shader shader)
        {
            if (shader is null)
            {
                throw new ArgumentNullException(nameof(shader));
            }
            if (!sheets.TryGetValue(shader, out PropertySheet sheet))
            {
                sheet = new PropertySheet();
                sheets[shader] = sheet;
            }
            return sheet;
        }
    }

    /// <summary>The shader properties a renderer sets for its pass.</summary>
    public sealed class PropertySheet
    {
        internal PropertySheet()
        {
        }

        public MaterialPropertyBlock properties { get; } = new MaterialPropertyBlock();
    }

    public static class RuntimeUtilities
    {
        /// <summary>Would draw a full-screen pass with the sheet; nothing is drawn here.</summary>
        public static void BlitFullscreenTriangle(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination, PropertySheet propertySheet, int pass)
        {
        }
    }
}
