/*
 * Drives a map window with a close view of the 3×3 block of 60-unit city chunks around the player
 * and a far view of the city scaled over 6000 units. Each Update reads the player's world position
 * from the current level. It rebuilds the nine tile images and their safehouse markers only when
 * the player's chunk changes, but repositions the player marker and up to five quest markers in
 * both views every frame. The zoom buttons only flip zoomIn, and Update turns that into which
 * panel is shown and which button is clickable.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapScript : MonoBehaviour {

	static string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

	public Button btn_ZoomIn;
	public Button btn_ZoomOut;
	public Sprite[] chunkSprites;
	public Image[] chunks;
	public Text[] chunkLabelsX;
	public Text[] chunkLabelsY;
	public RectTransform marker_Close;
	public RectTransform marker_Far;
	public GameObject panel_Close;
	public GameObject panel_Far;

	public bool zoomIn = true;
	public ChunkedCityScript city;

	public RectTransform[] questmarker_near;
	public RectTransform[] questmarker_far;

	public GameObject prefab_SafehouseMarker;

	/// <summary>
	/// These start at -1 so the first Update always builds the tiles for a chunk inside the city.
	/// </summary>
	int lastChunkX = -1;
	int lastChunkY = -1;

	void Update () {

		Vector3 p = LevelGateScript.worldPositionByLevelID (PlayerProfile.current.worldLevel);

		int cx = Mathf.FloorToInt (p.x / 60f);
		int cz = Mathf.FloorToInt (p.z / 60f);

		if (lastChunkX != cx || lastChunkY != cz) {
			for (int dx = -1; dx <= 1; dx++) {
				int xx = cx + dx;
				for (int dz = -1; dz <= 1; dz++) {
					int yy = cz + dz;
					if (xx >= 0 && xx < ChunkedCityScript.SIZE && yy >= 0 && yy < ChunkedCityScript.SIZE) {
						Chunk c = city.getChunk (xx, yy);
						// The index runs row by z, then column by x: dx=-1, dz=1 gives 6, and the
						// player's own chunk is 4.
						Image im = chunks [(dz + 1) * 3 + (dx + 1)];
						im.sprite = chunkSprites [c.chunkType];
						im.color = Color.white;
						if (c.type == ChunkType.Church) {
							im.sprite = chunkSprites [9];
						} else if (c.type == ChunkType.Water) {
							im.color = new Color (0, 0.2f, 0.3f, 1);
						}

						// Clears safehouse markers from the previous build before new ones are
						// added; Destroy is deferred to the end of the frame, so the loop over
						// children is not disturbed.
						foreach (Transform t in im.transform)
							Object.Destroy (t.gameObject);

						if (c.type == ChunkType.Default) {
							if (c.fieldType1 == ChunkedCityScript.FIELD_SAFEHOUSE) {
								Image im2 = Object.Instantiate (prefab_SafehouseMarker, im.transform).GetComponent<Image> ();
								// Each of the four fields places its marker at 1/6 or 5/6 across
								// the tile: field 1 low x and low y, field 2 low x and high y,
								// field 3 high and high, field 4 high x and low y.
								im2.rectTransform.anchorMin = new Vector2 (1f / 6f, 1f / 6f);
								im2.rectTransform.anchorMax = im2.rectTransform.anchorMin;
							}
							if (c.fieldType2 == ChunkedCityScript.FIELD_SAFEHOUSE) {
								Image im2 = Object.Instantiate (prefab_SafehouseMarker, im.transform).GetComponent<Image> ();
								im2.rectTransform.anchorMin = new Vector2 (1f / 6f, 5f / 6f);
								im2.rectTransform.anchorMax = im2.rectTransform.anchorMin;
							}
							if (c.fieldType3 == ChunkedCityScript.FIELD_SAFEHOUSE) {
								Image im2 = Object.Instantiate (prefab_SafehouseMarker, im.transform).GetComponent<Image> ();
								im2.rectTransform.anchorMin = new Vector2 (5f / 6f, 5f / 6f);
								im2.rectTransform.anchorMax = im2.rectTransform.anchorMin;
							}
							if (c.fieldType4 == ChunkedCityScript.FIELD_SAFEHOUSE) {
								Image im2 = Object.Instantiate (prefab_SafehouseMarker, im.transform).GetComponent<Image> ();
								im2.rectTransform.anchorMin = new Vector2 (5f / 6f, 1f / 6f);
								im2.rectTransform.anchorMax = im2.rectTransform.anchorMin;
							}
						}
					} else {
						// Chunks outside the city become fully transparent and lose their markers,
						// but the image stays active.
						Image im = chunks [(dz + 1) * 3 + (dx + 1)];
						im.color = new Color (0, 0, 0, 0);
						foreach (Transform t in im.transform)
							Object.Destroy (t.gameObject);
					}
					chunkLabelsY [dz + 1].text = yy.ToString ();
				}
				// Labels the column with its x chunk, e.g. 3 becomes "BD"; columns outside the
				// city are labelled too.
				chunkLabelsX [dx + 1].text = getChunkNumberX (xx);
			}
			lastChunkX = cx;
			lastChunkY = cz;
		}

		for (int i = 0; i < 5; i++) {
			if (i < PlayerProfile.current.activeQuests.Count) {
				Vector3 questPos = PlayerProfile.current.activeQuests [i].GetDestinationCityCoords ();
				questmarker_far [i].anchorMin = new Vector2 (questPos.x / 6000f, questPos.z / 6000f);
				questmarker_far [i].anchorMax = questmarker_far [i].anchorMin;
				questmarker_far [i].gameObject.SetActive (true);

				// The near view spans 180 units from the left edge of chunk cx-1: with cx=10 and a
				// quest at x=650, (650-540)/180 ≈ 0.61; values outside 0..1 hide the near marker.
				Vector2 cp = new Vector2 ((questPos.x - (cx - 1) * 60) / 180f, (questPos.z - (cz - 1) * 60) / 180f);
				questmarker_near [i].anchorMin = cp;
				questmarker_near [i].anchorMax = cp;
				questmarker_near [i].gameObject.SetActive (cp.x >= 0 && cp.x <= 1 && cp.y >= 0 && cp.y <= 1);
			} else {
				questmarker_far [i].gameObject.SetActive (false);
				questmarker_near [i].gameObject.SetActive (false);
			}
		}

		//close:
		cx -= 1;
		cz -= 1;

		// cx and cz were shifted to the near view's origin chunk, so the player always lands in
		// the middle third, e.g. x=615 with chunk 10 gives (615-540)/180 ≈ 0.42.
		float px = (p.x - cx * 60) / 180f;
		float pz = (p.z - cz * 60) / 180f;
		marker_Close.anchorMin = new Vector2 (px, pz);
		marker_Close.anchorMax = new Vector2 (px, pz);
		//far:
		px = p.x / 6000f;
		pz = p.z / 6000f;
		marker_Far.anchorMin = new Vector2 (px, pz);
		marker_Far.anchorMax = new Vector2 (px, pz);
		//button states:
		panel_Close.SetActive (zoomIn);
		panel_Far.SetActive (!zoomIn);
		btn_ZoomIn.interactable = !zoomIn;
		btn_ZoomOut.interactable = zoomIn;
	}

	public void Click_Zoom_In(){
		zoomIn = true;
		GuiScript.current.audio_click.Play ();
	}

	public void Click_Zoom_Out(){
		zoomIn = false;
		GuiScript.current.audio_click.Play ();
	}

	public void Click_Close(){
		GuiScript.current.closeWindows();
		GuiScript.current.audio_click.Play ();
	}

	public void Click_Show(){
		GuiScript.current.closeWindows();
		// activeSelf is read after closeWindows, so the toggle acts on whatever state closing the
		// windows left.
		gameObject.SetActive(!gameObject.activeSelf);
		GuiScript.current.audio_click.Play ();
	}

	/// <summary>
	/// Builds a two-letter column code: xf = x+26, c1 = floor(xf/26), and c2 is the remainder
	/// clamped to 0..25. For example, x=0 gives "BA", x=3 gives "BD" and x=-1 gives "AZ".
	/// </summary>
	static string getChunkNumberX(int x){
		float xf = x + chars.Length;
		int c1 = (int)Mathf.Floor (xf / chars.Length);
		int c2 = (int)Mathf.Clamp (xf - (c1 * chars.Length), 0, chars.Length - 1);
		return "" + chars [c1] + chars [c2];
	}

	/// <summary>
	/// Joins the column code and the row number, e.g. (3, 7) becomes "BD-7".
	/// </summary>
	public static string GetChunkAddress(int x, int z){
		return getChunkNumberX (x) + "-" + z;
	}

}
