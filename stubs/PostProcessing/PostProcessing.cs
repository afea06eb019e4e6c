// Stand-in for Unity's Post Processing Stack v2: a volume whose profile holds one settings object per
// effect (ambient occlusion, bloom, colour grading, depth of field), each a plain holder of its values.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T> { public T value; }
    public class BoolParameter : ParameterOverride<bool> { }
    public class FloatParameter : ParameterOverride<float> { }
    public class ColorParameter : ParameterOverride<Color> { }

    public class PostProcessEffectSettings { public BoolParameter enabled = new BoolParameter { value = true }; }
    public class AmbientOcclusion : PostProcessEffectSettings { }
    public class Bloom : PostProcessEffectSettings { public FloatParameter intensity = new FloatParameter(); }
    public class ColorGrading : PostProcessEffectSettings
    {
        public ColorParameter colorFilter = new ColorParameter { value = Color.white };
        public FloatParameter contrast = new FloatParameter(), saturation = new FloatParameter();
    }
    public class DepthOfField : PostProcessEffectSettings
    {
        public FloatParameter aperture = new FloatParameter(), focalLength = new FloatParameter(), focusDistance = new FloatParameter();
    }

    public class PostProcessProfile
    {
        readonly Dictionary<Type, PostProcessEffectSettings> efectos = new Dictionary<Type, PostProcessEffectSettings>();
        /// <summary>
        /// Always returns true, creating and storing the effect on first request, unlike Post
        /// Processing Stack v2, where a profile without that effect gives false and null.
        /// </summary>
        public bool TryGetSettings<T>(out T efecto) where T : PostProcessEffectSettings, new()
        {
            if (!efectos.TryGetValue(typeof(T), out PostProcessEffectSettings e)) efectos[typeof(T)] = e = new T();
            efecto = (T)e;
            return true;
        }
    }

    public class PostProcessVolume : MonoBehaviour { public PostProcessProfile profile = new PostProcessProfile(); }
}
