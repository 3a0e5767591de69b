// Builds MonsterViewer in code, as the Unity scene of that name holds it: 14 monsters and the
// pumpkin on a turntable (rotate), each with an Animation, the viewer's buttons (changeCh) and
// keys (ani_play), and the main camera orbiting the target (lookatobj). The models are blank
// placeholders with a collider so that `show` lists the one that is shown.
using UnityEngine;

namespace Host
{
    public static class MonsterViewer
    {
        public static void Build()
        {
            var turntable = new GameObject("Turntable");
            turntable.AddComponent<rotate>().speed = 30;
            var monsters = new GameObject[14];
            for (int i = 0; i < monsters.Length; i++)
                monsters[i] = Monster(turntable, "Monster" + (i + 1), i == 0);

            var viewer = new GameObject("Viewer");
            var buttons = viewer.AddComponent<changeCh>();
            buttons.Monster = monsters;
            buttons.pumpkinB = Monster(turntable, "PumpkinB", false);
            viewer.AddComponent<ani_play>().monsters = monsters;

            var target = new GameObject("Target").transform;
            target.position = new Vector3(0, 1, 0);
            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 1.5f, -4);
            camera.transform.LookAt(target);
            var orbit = camera.AddComponent<lookatobj>();
            orbit.target = target;
        }

        static GameObject Monster(GameObject turntable, string name, bool shown)
        {
            var monster = new GameObject(name, typeof(Animation), typeof(BoxCollider));
            monster.transform.SetParent(turntable.transform);
            monster.SetActive(shown);
            return monster;
        }
    }
}
