/*
 * Passes a sub-level ID from the city chunk to this field's level gate, and does nothing when the
 * field has none.
 */
using UnityEngine;

public class FieldScript : MonoBehaviour
{

    public LevelGateScript levelGate;


    public void setLevelID(int id) {
        if (levelGate != null) {
            levelGate.levelID = id;
        }
    }

}
