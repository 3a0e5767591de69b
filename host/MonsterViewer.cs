// Builds MonsterViewer in code, as the Unity scene of that name holds it.
using UnityEngine;

namespace Host
{
    public static class MonsterViewer
    {
        public static void Build()
        {
        }
    }
}
