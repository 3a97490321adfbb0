// Stand-in for the Unity engine's camera, renderers, animations and UI, written from the game's own
// calls. Nothing is drawn: the start prints what the game shows, and animations are kept as lines
// for it to print.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum DepthTextureMode
    {
        None,
        Depth
    }

    public class Camera : Behaviour
    {
        public DepthTextureMode depthTextureMode;

        /// <summary>The active camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var camera in Engine.objects.ToArray())
                    if (camera.activeInHierarchy && camera.CompareTag("MainCamera") && camera.GetComponent<Camera>() is Camera found)
                        return found;
                return null;
            }
        }
    }

    public class Renderer : Component
    {
        /// <summary>Set by the scene, since nothing is drawn here to measure.</summary>
        public Bounds bounds;
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>Nothing is drawn, so there is no trail to clear.</summary>
        public void Clear()
        {
        }
    }

    public class Animation : Behaviour
    {
        public bool Play()
        {
            Engine.Log("animation " + name);
            return true;
        }

        public bool Play(string animation)
        {
            Engine.Log("animation " + animation);
            return true;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => parameters[name] = value;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
    }
}
