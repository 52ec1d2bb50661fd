/*
 * Keeps this object one unit along world -x from player_pos each frame and prints its world
 * position as a yellow label at its screen spot. It destroys itself once player_pos is gone.
 */
using UnityEngine;

public class DebugAsix : MonoBehaviour {

	public Transform player_pos;

	static GUIStyle text_style = null;

	// Use this for initialization
	void Start () {
		if (text_style == null) {
			text_style = new GUIStyle(CommonText.str30middleStyles[7]);
			text_style.richText = true;
			text_style.fontSize = 30;
			text_style.normal.textColor = Color.yellow;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (!player_pos) {
			// Once the followed transform has been destroyed, the marker removes itself instead of
			// staying where it was.
			DestroyImmediate(gameObject);
			return;
		}
		transform.position = player_pos.position + Vector3.left;
	}

	void OnGUI () {
		if (!Camera.main) {
			return;
		}
		Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
		
		GUI.Label(new Rect(pos.x - 200f, Screen.height - (pos.y + 15), 400, 30), transform.position.ToString(), text_style);
	}
}
