// Builds GameScene in code, as the Unity scene of that name holds it.
using UnityEngine;

namespace Host
{
    public static class GameScene
    {
        public static void Build()
        {
        }
    }
}
