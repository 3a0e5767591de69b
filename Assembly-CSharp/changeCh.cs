/*
 * Draws an immediate-mode menu for previewing animated characters one at a time. The left column
 * of fifteen buttons shows exactly one character. Each of the first fourteen activates the
 * matching Monster entry and hides the other thirteen and pumpkinB, while the fifteenth shows
 * pumpkinB and hides all fourteen. The right column of six buttons cross-fades every Monster
 * entry, shown or hidden, to one named clip, and pumpkinB is never animated here. Until a
 * left-column button is pressed, the scene's own active states decide what is visible.
 */
using UnityEngine; 

[System.Serializable]
public class changeCh : MonoBehaviour
{

	/// <summary>
	/// Must hold at least fourteen entries, since the selection buttons index 0 to 13 directly;
	/// with fewer, the first press throws. Entries past index 13 are never shown or hidden by the
	/// buttons but still receive every cross-fade. Each entry needs an Animation component or the
	/// right-column loops throw.
	/// </summary>
	public GameObject[] Monster;
	/// <summary>
	/// Fifteenth selectable character, kept outside the array so the animation buttons skip it.
	/// </summary>
	public GameObject pumpkinB;
 
 	/// <summary>
 	/// GUI.Button returns true only on the event that completes a click, so each block runs once
 	/// per press even though OnGUI is called several times per frame.
 	/// </summary>
 	public void OnGUI ()
	{

		// Left-column buttons sit at x 20 and step 50 pixels down: button n has its top at 40 + 50
		// × (n − 1), so Monster1 is at 40 and Monster15 at 740. Each block sets all fifteen
		// candidates in the same pass, so the result never depends on which character was shown
		// before.
		if (GUI.Button (new Rect (20, 40, 80, 40), "Monster1")) {
			// Button n activates Monster[n − 1]; here Monster1 maps to index 0.
			Monster [0].active = true; 
			Monster [1].active = false; 
			Monster [2].active = false; 
			Monster [3].active = false; 
			Monster [4].active = false; 
			Monster [5].active = false; 
			Monster [6].active = false; 
			Monster [7].active = false;
			Monster [8].active = false; 
			Monster [9].active = false; 
			Monster [10].active = false; 
			Monster [11].active = false; 
			Monster [12].active = false; 
			Monster [13].active = false; 
			// Every Monster button hides pumpkinB, because the array writes do not cover it.
			pumpkinB.active = false;
		} 

		if (GUI.Button (new Rect (20, 90, 80, 40), "Monster2")) {
			Monster [0].active = false; 
			Monster [1].active = true; 
			Monster [2].active = false; 
			Monster [3].active = false; 
			Monster [4].active = false; 
			Monster [5].active = false; 
			Monster [6].active = false; 
			Monster [7].active = false;
			Monster [8].active = false; 
			Monster [9].active = false; 
			Monster [10].active = false; 
			Monster [11].active = false; 
			Monster [12].active = false; 
			Monster [13].active = false;
			pumpkinB.active = false;
		} 

		if (GUI.Button (new Rect (20, 140, 80, 40), "Monster3")) {
			Monster [0].active = false; 
			Monster [1].active = false; 
			Monster [2].active = true; 
			Monster [3].active = false; 
			Monster [4].active = false; 
			Monster [5].active = false; 
			Monster [6].active = false; 
			Monster [7].active = false;
			Monster [8].active = false; 
			Monster [9].active = false; 
			Monster [10].active = false; 
			Monster [11].active = false; 
			Monster [12].active = false; 
			Monster [13].active = false;
			pumpkinB.active = false;
		} 

		if (GUI.Button (new Rect (20, 190, 80, 40), "Monster4")) {
			Monster [0].active = false; 
			Monster [1].active = false; 
			Monster [2].active = false; 
			Monster [3].active = true; 
			Monster [4].active = false; 
			Monster [5].active = false; 
			Monster [6].active = false; 
			Monster [7].active = false;
			Monster [8].active = false; 
			Monster [9].active = false; 
			Monster [10].active = false; 
			Monster [11].active = false; 
			Monster [12].active = false; 
			Monster [13].active = false;
			pumpkinB.active = false;
		} 

		if (GUI.Button (new Rect (20, 240, 80, 40), "Monster5")) {
			Monster [0].active = false; 
			Monster [1].active = false; 
			Monster [2].active = false; 
			Monster [3].active = false; 
			Monster [4].active = true; 
			Monster [5].active = false; 
			Monster [6].active = false; 
			Monster [7].active = false;
			Monster [8].active = false; 
			Monster [9].active = false; 
			Monster [10].active = false; 
			Monster [11].active = false; 
			Monster [12].active = false; 
			Monster [13].active = false;
			pumpkinB.active = false;
		} 

		if (GUI.Button (new Rect (20, 290, 80, 40), "Monster6")) {
			Monster [0].active = false; 
			Monster [1].active = false; 
			Monster [2].active = false; 
			Monster [3].active = false; 
			Monster [4].active = false; 
			Monster [5].active = true; 
			Monster [6].active = false; 
			Monster [7].active = false;
			Monster [8].active = false; 
			Monster [9].active = false; 
			Monster [10].active = false; 
			Monster [11].active = false; 
			Monster [12].active = false; 
			Monster [13].active = false;
			pumpkinB.active = false;
		} 

		if (GUI.Button (new Rect (20, 340, 80, 40), "Monster7")) {
			Monster [0].active = false; 
			Monster [1].active = false; 
			Monster [2].active = false; 
			Monster [3].active = false; 
			Monster [4].active = false; 
			Monster [5].active = false; 
			Monster [6].active = true; 
			Monster [7].active = false;
			Monster [8].active = false; 
			Monster [9].active = false; 
			Monster [10].active = false; 
			Monster [11].active = false; 
			Monster [12].active = false; 
			Monster [13].active = false;
			pumpkinB.active = false;
		} 

		if (GUI.Button (new Rect (20, 390, 80, 40), "Monster8")) {
			Monster [0].active = false; 
			Monster [1].active = false; 
			Monster [2].active = false; 
			Monster [3].active = false; 
			Monster [4].active = false; 
			Monster [5].active = false; 
			Monster [6].active = false; 
			Monster [7].active = true;
			Monster [8].active = false; 
			Monster [9].active = false; 
			Monster [10].active = false; 
			Monster [11].active = false; 
			Monster [12].active = false; 
			Monster [13].active = false;
			pumpkinB.active = false;
		} 

		if (GUI.Button (new Rect (20, 440, 80, 40), "Monster9")) {
			Monster [0].active = false; 
			Monster [1].active = false; 
			Monster [2].active = false; 
			Monster [3].active = false; 
			Monster [4].active = false; 
			Monster [5].active = false; 
			Monster [6].active = false; 
			Monster [7].active = false;
			Monster [8].active = true; 
			Monster [9].active = false; 
			Monster [10].active = false; 
			Monster [11].active = false; 
			Monster [12].active = false; 
			Monster [13].active = false;
			pumpkinB.active = false;
		} 

		// Monster10 writes true to index 9 and false to the other thirteen indices and pumpkinB.
		if (GUI.Button (new Rect (20, 490, 80, 40), "Monster10")) {
			Monster [0].active = false; 
			Monster [1].active = false; 
			Monster [2].active = false; 
			Monster [3].active = false; 
			Monster [4].active = false; 
			Monster [5].active = false; 
			Monster [6].active = false; 
			Monster [7].active = false;
			Monster [8].active = false; 
			Monster [9].active = true; 
			Monster [10].active = false; 
			Monster [11].active = false; 
			Monster [12].active = false; 
			Monster [13].active = false;
			pumpkinB.active = false;
		} 

		if (GUI.Button (new Rect (20, 540, 80, 40), "Monster11")) {
			Monster [0].active = false; 
			Monster [1].active = false; 
			Monster [2].active = false; 
			Monster [3].active = false; 
			Monster [4].active = false; 
			Monster [5].active = false; 
			Monster [6].active = false; 
			Monster [7].active = false;
			Monster [8].active = false; 
			Monster [9].active = false; 
			Monster [10].active = true; 
			Monster [11].active = false; 
			Monster [12].active = false; 
			Monster [13].active = false;
			pumpkinB.active = false;
		} 

		if (GUI.Button (new Rect (20, 590, 80, 40), "Monster12")) {
			Monster [0].active = false; 
			Monster [1].active = false; 
			Monster [2].active = false; 
			Monster [3].active = false; 
			Monster [4].active = false; 
			Monster [5].active = false; 
			Monster [6].active = false; 
			Monster [7].active = false;
			Monster [8].active = false; 
			Monster [9].active = false; 
			Monster [10].active = false; 
			Monster [11].active = true; 
			Monster [12].active = false; 
			Monster [13].active = false;
			pumpkinB.active = false;
		} 

		if (GUI.Button (new Rect (20, 640, 80, 40), "Monster13")) {
			Monster [0].active = false; 
			Monster [1].active = false; 
			Monster [2].active = false; 
			Monster [3].active = false; 
			Monster [4].active = false; 
			Monster [5].active = false; 
			Monster [6].active = false; 
			Monster [7].active = false;
			Monster [8].active = false; 
			Monster [9].active = false; 
			Monster [10].active = false; 
			Monster [11].active = false; 
			Monster [12].active = true; 
			Monster [13].active = false;
			pumpkinB.active = false;
		} 

		// Monster14 reaches the last index written, 13, which is why the array needs fourteen
		// entries.
		if (GUI.Button (new Rect (20, 690, 80, 40), "Monster14")) {
			Monster [0].active = false; 
			Monster [1].active = false; 
			Monster [2].active = false; 
			Monster [3].active = false; 
			Monster [4].active = false; 
			Monster [5].active = false; 
			Monster [6].active = false; 
			Monster [7].active = false;
			Monster [8].active = false; 
			Monster [9].active = false; 
			Monster [10].active = false; 
			Monster [11].active = false; 
			Monster [12].active = false; 
			Monster [13].active = true;
			pumpkinB.active = false;
		} 

		// This is the only selection that leaves every Monster entry hidden: all fourteen indices
		// are set false and pumpkinB alone is shown.
		if (GUI.Button (new Rect (20, 740, 80, 40), "Monster15")) {
			Monster [0].active = false; 
			Monster [1].active = false; 
			Monster [2].active = false; 
			Monster [3].active = false; 
			Monster [4].active = false; 
			Monster [5].active = false; 
			Monster [6].active = false; 
			Monster [7].active = false;
			Monster [8].active = false; 
			Monster [9].active = false; 
			Monster [10].active = false; 
			Monster [11].active = false; 
			Monster [12].active = false; 
			Monster [13].active = false;
			pumpkinB.active = true;
		} 

		// Right-column buttons share the left column's rows at x 150. Each one loops over the
		// whole array, including hidden entries, not just the character currently shown.
		if (GUI.Button (new Rect (150, 40, 80, 40), "idle")) {
			// GetComponent is looked up again for every entry on every press; an entry without an
			// Animation component throws and ends the loop partway.
			for (int i = 0; i < Monster.Length; i++) Monster [i].GetComponent<Animation> ().CrossFade ("idle");
		}

		if (GUI.Button (new Rect (150, 90, 80, 40), "walk")) {
			for (int i = 0; i < Monster.Length; i++) Monster [i].GetComponent<Animation> ().CrossFade ("walk");
		}

		if (GUI.Button (new Rect (150, 140, 80, 40), "attack")) {
			for (int i = 0; i < Monster.Length; i++) Monster [i].GetComponent<Animation> ().CrossFade ("attack");
		}

		// Button labels and clip names differ here: Die001 plays the clip die1 and Die002 plays
		// die2, so renaming a clip means editing the string, not the label.
		if (GUI.Button (new Rect (150, 190, 80, 40), "Die001")) {
			for (int i = 0; i < Monster.Length; i++) Monster [i].GetComponent<Animation> ().CrossFade ("die1");
		}

		if (GUI.Button (new Rect (150, 240, 80, 40), "Die002")) {
			for (int i = 0; i < Monster.Length; i++) Monster [i].GetComponent<Animation> ().CrossFade ("die2");
		}

		// For these buttons to play anything, each Animation component needs clips under these
		// exact lowercase names.
		if (GUI.Button (new Rect (150, 290, 80, 40), "Damage")) {
			for (int i = 0; i < Monster.Length; i++) Monster [i].GetComponent<Animation> ().CrossFade ("damage");
		}
 
	}
}
