// Stand-in for Unity's Standard Assets input (UnityStandardAssets.CrossPlatformInput): virtual
// axes registered by name, which GetAxis reads.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

        /// <summary>
        /// Replaces an axis of the same name, where Standard Assets keeps the first and logs an
        /// error.
        /// </summary>
        public static void RegisterVirtualAxis(VirtualAxis axis) => axes[axis.name] = axis;
        public static float GetAxis(string name) => axes.TryGetValue(name, out var axis) ? axis.value : 0f;

        public class VirtualAxis
        {
            public readonly string name;
            internal float value;
            public VirtualAxis(string name) { this.name = name; }
            public void Update(float value) => this.value = value;
            public void Remove() => axes.Remove(name);
        }
    }
}
