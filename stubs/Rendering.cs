// Stand-in for the render pipeline's volumes (UnityEngine.Rendering and
// UnityEngine.Rendering.Universal): values only, nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        VolumeProfile _profile;
        public VolumeProfile profile => _profile ??= new VolumeProfile();
    }

    public class VolumeProfile : ScriptableObject
    {
        readonly List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>Host side: adds an override, as the profile asset would hold it.</summary>
        public T Add<T>() where T : VolumeComponent, new()
        {
            var c = new T();
            components.Add(c);
            return c;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class VolumeComponent : ScriptableObject { }

    public class VolumeParameter<T>
    {
        public virtual T value { get; set; }
    }

    /// <summary>
    /// Any value is stored as given, unlike the package's ClampedFloatParameter and
    /// MinFloatParameter, which clamp it to their minimum (and maximum) when set.
    /// </summary>
    public class ClampedFloatParameter : VolumeParameter<float> { }
    public class MinFloatParameter : VolumeParameter<float> { }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class Vignette : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter();
    }

    public sealed class DepthOfField : VolumeComponent
    {
        public MinFloatParameter focusDistance = new MinFloatParameter { value = 10f };
    }
}
