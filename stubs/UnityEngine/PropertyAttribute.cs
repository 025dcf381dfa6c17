// Stand-in for Unity's UnityEngine.PropertyAttribute, the one Unity member the library uses.
// Unity is the host and is not rebuilt; in a game, Unity's own UnityEngine.dll takes its place.
using System;

namespace UnityEngine {
    public abstract class PropertyAttribute : Attribute {
    }
}
