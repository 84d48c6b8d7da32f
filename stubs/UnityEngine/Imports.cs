// Stand-in for the Unity engine (UnityEngine.Networking, Unity.Collections.LowLevel.Unsafe): only imported by src; an internal type makes each namespace exist in the assembly.
namespace UnityEngine.Networking
{
    internal static class Imported { }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    internal static class Imported { }
}
