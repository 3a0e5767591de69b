/*
 * Loads the MonsterViewer scene and checks that a monster button leaves one monster visible, that
 * clip buttons and number keys play a clip on every monster, and that a mouse drag orbits the
 * camera while the turntable keeps turning. Monsters reads the array that the scene's changeCh
 * component holds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>MonsterViewer, played through typed commands as the host builds the scene.</summary>
public class MonsterViewerTests
{
    static GameObject[] Monsters()
    {
        // First throws when no object carries a changeCh component.
        return Engine.Objects.Select(o => o.GetComponent<changeCh>()).First(c => c != null).Monster;
    }

    [Fact]
    public void AMonsterButtonShowsThatMonsterAlone()
    {
        Play.Load("MonsterViewer");
        Play.Run("click Monster3");
        string screen = Play.Screen();
        Assert.Contains("object Untagged Monster3 at", screen);
        // Exactly one screen line starts with "object", so every other monster is hidden.
        Assert.Single(screen.Split('\n'), line => line.StartsWith("object"));
        Play.Run("click Monster15");
        // The Monster15 button shows an object named PumpkinB.
        Assert.Contains("object Untagged PumpkinB at", Play.Screen());
        Assert.DoesNotContain("Monster3 at", Play.Screen());
    }

    [Fact]
    public void ClipButtonsAndKeysPlayOnEveryMonster()
    {
        Play.Load("MonsterViewer");
        Play.Run("click Die001");
        Assert.All(Monsters(), m => Assert.Equal("die1", m.GetComponent<Animation>().currentClip));
        Play.Run("key 2");
        Assert.All(Monsters(), m => Assert.Equal("walk", m.GetComponent<Animation>().currentClip));
    }

    [Fact]
    public void DraggingOrbitsTheCameraAndTheTurntableTurns()
    {
        Play.Load("MonsterViewer");
        var camera = Camera.main.transform;
        var target = Engine.Objects.First(o => o.name == "Target").transform.position;
        float distance = Vector3.Distance(camera.position, target);
        Play.Run("mouse 640 360 18");
        // The orbit keeps the camera's distance to Target (to 3 decimals) and ends at x = -4.
        Assert.Equal(distance, Vector3.Distance(camera.position, target), 3);
        Assert.Equal(-4f, camera.position.x, 2);
        Assert.Contains("object Untagged Monster1 at (640,", Play.Screen());

        var turntable = Engine.Objects.First(o => o.name == "Turntable").transform;
        float before = turntable.eulerAngles.y;
        Play.Frames(30);
        // Adding 360 before the modulo handles the wrap past 360: before 350, after 20 gives (20 -
        // 350 + 360) % 360 = 30.
        Assert.Equal(30f, (turntable.eulerAngles.y - before + 360) % 360, 1);
    }
}
