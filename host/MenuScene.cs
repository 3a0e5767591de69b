// Builds MenuScene in code, as the Unity scene of that name holds it.
using UnityEngine;

namespace Host
{
    public static class MenuScene
    {
        public static void Build()
        {
        }
    }
}
