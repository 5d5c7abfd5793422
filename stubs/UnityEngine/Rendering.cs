// Stand-in for the Unity engine (not the engine itself): cameras, materials, the skybox and the
// animator. There is no renderer; these keep the values that would be drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        /// <summary>
        /// The first active camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.objects
            .Where(o => o.activeInHierarchy && o.CompareTag("MainCamera"))
            .Select(o => o.GetComponent<Camera>())
            .FirstOrDefault(c => c != null);

        /// <summary>
        /// A perspective ray from the camera through a screen point, (0, 0) being bottom left.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            float aspect = (float)Screen.width / Screen.height;
            Vector3 local = new Vector3(
                (2f * position.x / Screen.width - 1f) * tan * aspect,
                (2f * position.y / Screen.height - 1f) * tan,
                1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    /// <summary>
    /// Named colour and float properties. The stand-in has no shaders: a material holds the
    /// properties that were set on it when it was made.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<string, object> properties;

        public Material(string name)
        {
            this.name = name;
            properties = new Dictionary<string, object>();
        }

        public Material(Material source)
        {
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        public bool HasProperty(string name) => properties.ContainsKey(name);
        public Color GetColor(string name) => properties.TryGetValue(name, out object value) ? (Color)value : default;
        public float GetFloat(string name) => properties.TryGetValue(name, out object value) ? (float)value : 0f;
        public void SetColor(string name, Color value) => properties[name] = value;
        public void SetFloat(string name, float value) => properties[name] = value;
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    /// <summary>
    /// Keeps the parameters set on it; a trigger stays set, as no state machine consumes it.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetTrigger(string name) => bools[name] = true;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }
}
