/*
 * Button handler that sends the player to the first active quest's target level; it needs at least
 * one active quest.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugPanel : MonoBehaviour
{

    public void Click_BeamToStory() {
        int level = PlayerProfile.current.activeQuests[0].targetLevel;
        LevelGateScript.changeLevel(level);
    }

}
