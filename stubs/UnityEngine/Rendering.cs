// Stand-in for Unity's rendering, camera and particle types. Nothing is drawn: each keeps what the
// game sets on it so it can be read back. Renderer.material hands out a per-renderer copy, as
// Unity does; sharedMaterial is shared. Particle systems with stopAction Destroy remove their
// object when they finish.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name gives a shader in this stub, made on first request and then reused; Unity
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            lock (shaders)
            {
                if (!shaders.TryGetValue(name, out Shader shader))
                {
                    shader = new Shader { name = name };
                    shaders[name] = shader;
                }
                return shader;
            }
        }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        private Color32[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels[y * width + x] = color;
            }
        }

        public void SetPixels32(Color32[] colors)
        {
            pixels = (Color32[])colors.Clone();
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[y * width + x];
        }

        /// <summary>
        /// Does nothing in this stub, where set pixels are kept at once; in Unity this uploads the
        /// pixel changes to the GPU.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(string name)
        {
            return new Sprite { name = name };
        }
    }

    public class TextAsset : Object
    {
        private readonly string content;

        public TextAsset(string text)
        {
            content = text;
        }

        public string text
        {
            get { return content; }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader;
        public Texture mainTexture;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "Material";
        }

        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string property, Color value)
        {
            colors[property] = value;
        }

        public Color GetColor(string property)
        {
            return colors.TryGetValue(property, out Color c) ? c : Color.white;
        }

        public void SetFloat(string property, float value)
        {
            floats[property] = value;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }

        internal MaterialPropertyBlock Copy()
        {
            MaterialPropertyBlock copy = new MaterialPropertyBlock();
            foreach (KeyValuePair<string, object> pair in values)
            {
                copy.values[pair.Key] = pair.Value;
            }
            return copy;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        private bool ownsMaterial;
        private MaterialPropertyBlock block;

        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    sharedMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
                    ownsMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                // Reading it back afterwards hands out the renderer's own copy, as in Unity.
                sharedMaterial = value;
                ownsMaterial = false;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block = properties == null ? null : properties.Copy();
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector3[] normals = new Vector3[0];

        /// <summary>
        /// Every normal becomes Vector3.back, whatever the triangles are; Unity works each normal
        /// out from the faces that share the vertex.
        /// </summary>
        public void RecalculateNormals()
        {
            normals = new Vector3[vertices.Length];
            for (int i = 0; i < normals.Length; i++)
            {
                normals[i] = Vector3.back;
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        private bool ownsMesh;

        public Mesh mesh
        {
            get
            {
                if (!ownsMesh)
                {
                    Mesh copy = new Mesh();
                    if (sharedMesh != null)
                    {
                        copy.vertices = (Vector3[])sharedMesh.vertices.Clone();
                        copy.triangles = (int[])sharedMesh.triangles.Clone();
                        copy.normals = (Vector3[])sharedMesh.normals.Clone();
                    }
                    sharedMesh = copy;
                    ownsMesh = true;
                }
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                ownsMesh = true;
            }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public Color backgroundColor = Color.black;

        /// <summary>The first live camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.LiveObjects())
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        private float UnitsPerPixel
        {
            get { return 2f * orthographicSize / Screen.height; }
        }

        /// <summary>
        /// Always maps as an unrotated orthographic camera looking down z, ignoring orthographic
        /// and the transform's rotation, unlike Unity; e.g. with orthographicSize 5 and
        /// Screen.height 600 a pixel is 10/600 world units, so a point 60 pixels right of centre
        /// lies 1 unit right of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            return new Vector3(cam.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                               cam.y + (position.y - Screen.height / 2f) * UnitsPerPixel,
                               cam.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            return new Vector3((position.x - cam.x) / UnitsPerPixel + Screen.width / 2f,
                               (position.y - cam.y) / UnitsPerPixel + Screen.height / 2f,
                               position.z - cam.z);
        }
    }

    public enum ParticleSystemStopAction
    {
        None,
        Destroy
    }

    public class ParticleSystem : Component, ITicking
    {
        public float duration = 5f;
        public bool loop = true;
        public bool prewarm;
        public float startDelay;
        public ParticleSystemStopAction stopAction;
        private bool playing;
        private float playedFor;

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration { get { return system.duration; } set { system.duration = value; } }
            public bool loop { get { return system.loop; } set { system.loop = value; } }
            public bool prewarm { get { return system.prewarm; } set { system.prewarm = value; } }
            public MinMaxCurve startDelay { get { return system.startDelay; } set { system.startDelay = value.constant; } }
            public ParticleSystemStopAction stopAction { get { return system.stopAction; } set { system.stopAction = value; } }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public bool isEmitting
        {
            get { return playing && playedFor >= startDelay && (loop || playedFor < startDelay + duration); }
        }

        public void Play()
        {
            playing = true;
            playedFor = 0f;
        }

        void ITicking.Tick(float deltaTime)
        {
            if (!playing)
            {
                return;
            }
            playedFor += deltaTime;
            if (!loop && playedFor >= startDelay + duration)
            {
                playing = false;
                Finished();
            }
        }

        private void Finished()
        {
            if (stopAction == ParticleSystemStopAction.Destroy)
            {
                Destroy(gameObject);
            }
        }
    }
}
