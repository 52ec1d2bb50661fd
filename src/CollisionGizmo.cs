/*
 * Draws a debug mesh of a Collision's shape on this object every frame and prints the object's
 * world position as a red label at its screen spot. SetCollision must run before the first Update,
 * because Update reads the shape and sizes from the stored collision with no null check. Awake
 * adds the renderer and filter and creates the one mesh and material that Update rebuilds each
 * frame. OnDestroy frees that mesh and material by hand. The label style is static, so every gizmo
 * shares it, and the first SetCollision call builds it.
 */
using UnityEngine;

public class CollisionGizmo : MonoBehaviour {

	Collision collision;
	Mesh gizmo_mesh = null;

	/// <summary>
	/// Shared by all gizmos and built only once, so a later change to it shows on every label.
	/// </summary>
	static GUIStyle text_style = null;

	public void SetCollision(Collision collision) 
	{
		this.collision = collision;

		if (text_style == null) {
			text_style = new GUIStyle(CommonText.str30middleStyles[7]);
			text_style.richText = true;
			text_style.fontSize = 30;
			text_style.normal.textColor = Color.red;
		}
	}

	// Use this for initialization
	void Awake () {
	
		gameObject.AddComponent<MeshRenderer>();
		MeshFilter mf = gameObject.AddComponent<MeshFilter>();
		// The same Mesh object is kept and refilled by Update rather than replaced. MarkDynamic
		// tells Unity it will be rewritten often.
		gizmo_mesh = mf.mesh = new Mesh();
		gizmo_mesh.MarkDynamic();
		// The material is created here, so OnDestroy must destroy it along with the mesh.
		renderer.material = new Material(Shader.Find("Custom/EmitRange"));
		renderer.material.SetColor("_TintColor", Color.green);
	}
	
	/// <summary>
	/// The mesh and the material were created in code, so they are destroyed here by hand.
	/// </summary>
	void OnDestroy () {
		if (gizmo_mesh) {
			DestroyImmediate(gizmo_mesh);
		}

		if (renderer) {
			DestroyImmediate(renderer.material);
			renderer.enabled = false;
		}
	}

	void OnGUI () {
		if (!Camera.main) {
			return;
		}
		// WorldToScreenPoint counts y up from the bottom of the screen, while GUI rects count y
		// down from the top. So the label flips y with Screen.height and takes 15 off to centre
		// the 30-pixel-high box; pos.x - 200 centres the 400-pixel-wide box.
		Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);

		GUI.Label(new Rect(pos.x - 200f, Screen.height - (pos.y + 15), 400, 30), transform.position.ToString(), text_style);
	}
	
	// Update is called once per frame
	void Update () {
		// Circular and Fan use the default 0 to 360 degree sweep; Fan replaces it below.
		const int edges = 64;
		float start = 0;
		float end = 360;

		Vector3[] vertices = null;
		int[] indices = null;
		Vector2[] uvs = null;

		switch (collision.collide_shape) {
		case CollisionShape.Sphere:
			// Dividing by edges-1 puts the last of the 64 vertices at a full turn. The index pairs
			// then link each vertex to the next, and (i+1) % edges wraps the last back to the
			// first.
			float angle_delta = 2 * Mathf.PI / (edges-1);

			// Three rings of 64 vertices make 192 vertices; each ring has 64 segments of two
			// indices, giving 384 indices.
			vertices = new Vector3[edges * 3];
			indices = new int[edges*3 * 2];

			int index = 0;
			for (int i=0; i<edges; ++i) {
				// First ring lies in the XY plane, the next in XZ and the last in YZ, all with the
				// same radius.
				vertices[i] = new Vector3(Mathf.Sin(i * angle_delta) * collision.radius, Mathf.Cos(i * angle_delta) * collision.radius, 0);
				indices[index++] = i;
				indices[index++] = (i+1) % edges;
			}
			int ioffset = edges;
			for (int i=0; i<edges; ++i) {
				vertices[i+ioffset] = new Vector3(Mathf.Sin(i * angle_delta) * collision.radius, 0, Mathf.Cos(i * angle_delta) * collision.radius);
				indices[index++] = i+ioffset;
				indices[index++] = ioffset+(i+1) % edges;
			}
			ioffset = edges * 2;
			for (int i=0; i<edges; ++i) {
				vertices[i+ioffset] = new Vector3(0, Mathf.Sin(i * angle_delta) * collision.radius, Mathf.Cos(i * angle_delta) * collision.radius);
				indices[index++] = i+ioffset;
				indices[index++] = ioffset+(i+1) % edges;
			}
			gizmo_mesh.Clear();
			gizmo_mesh.vertices = vertices;
			// Line meshes need no texture mapping, so the UVs are an all-zero array of matching
			// length.
			gizmo_mesh.uv = new Vector2[vertices.Length];
			gizmo_mesh.SetIndices(indices, MeshTopology.Lines, 0);
			break;
		case CollisionShape.Square:
			vertices = new Vector3[4];
			uvs = new Vector2[4];
			indices = new int[6];

			// Flat rectangle on the XZ plane centred on the object, width along x and length along
			// z; triangles (0,1,2) and (2,1,3) cover it.
			vertices[0] = new Vector3(-collision.width * 0.5f, 0, -collision.length * 0.5f);
			vertices[1] = new Vector3(-collision.width * 0.5f, 0, collision.length * 0.5f);
			vertices[2] = new Vector3(collision.width * 0.5f, 0, -collision.length * 0.5f);
			vertices[3] = new Vector3(collision.width * 0.5f, 0, collision.length * 0.5f);
			uvs[0] = new Vector2(0, 0);
			uvs[1] = new Vector2(0, 1);
			uvs[2] = new Vector2(1, 0);
			uvs[3] = new Vector2(1, 1);
			indices[0] = 0;
			indices[1] = 1;
			indices[2] = 2;
			indices[3] = 2;
			indices[4] = 1;
			indices[5] = 3;
			gizmo_mesh.Clear();
			gizmo_mesh.vertices = vertices;
			gizmo_mesh.uv = uvs;
			gizmo_mesh.SetIndices(indices, MeshTopology.Triangles, 0);
			break;
		case CollisionShape.Circular:
		case CollisionShape.Fan:
			// A Fan sweeps fan_angle degrees centred on +z. For fan_angle 90, start is -45 and
			// each of the 64 steps adds 90/64 degrees.
			if (collision.collide_shape == CollisionShape.Fan) {
				end = collision.fan_angle;
				start = -collision.fan_angle * 0.5f;
			}
			// Dividing by edges, not edges-1, with edges+1 spokes makes the last spoke land
			// exactly at start + end.
			angle_delta = end * Mathf.Deg2Rad / edges;
			float angle_offset = start * Mathf.Deg2Rad;

			// Each spoke has an inner vertex at start_radius and an outer one at end_radius,
			// giving 130 vertices. The 64 quads between spokes take 6 indices each.
			vertices = new Vector3[(edges+1) * 2];
			indices = new int[edges * 6];
			uvs = new Vector2[(edges+1) * 2];
			
			index = 0;
			int uv_idx = 0;
			for (int i=0; i<edges+1; ++i) {
				float x = Mathf.Sin(i * angle_delta + angle_offset);
				float y = Mathf.Cos(i * angle_delta + angle_offset);
				vertices[index++] = new Vector3(x * collision.start_radius, 0, y * collision.start_radius);
				// Outer vertices get u = i/edges. Odd spokes move their inner u back toward the
				// previous spoke by the share (1 - start/end). For start_radius 1 and end_radius
				// 4, spoke 1 gets u = (1/64) × 0.25 = 0.00390625.
				if (i % 2 == 0) {
					uvs[uv_idx++] = new Vector2(((float)i) / edges, 0);
				} else {
					float _s = (i-1f) / edges;
					float _e = ((float)i) / edges;
					float _v = _s + (_e - _s) * (1f - collision.start_radius / collision.end_radius);
					uvs[uv_idx++] = new Vector2(_v, 0);
				}
				vertices[index++] = new Vector3(x * collision.end_radius, 0, y * collision.end_radius);
				uvs[uv_idx++] = new Vector2(((float)i) / edges, 1);
			}
			index = 0;
			for (int i=0; i<edges; ++i) {
				// Quad i joins inner i (2i), outer i (2i+1), inner i+1 (2i+2) and outer i+1 (2i+3)
				// as two triangles.
				indices[index++] = i * 2;
				indices[index++] = i * 2 + 1;
				indices[index++] = i * 2 + 2;
				indices[index++] = i * 2 + 2;
				indices[index++] = i * 2 + 1;
				indices[index++] = i * 2 + 3;
			}
			gizmo_mesh.Clear();
			gizmo_mesh.vertices = vertices;
			gizmo_mesh.uv = uvs;
			gizmo_mesh.SetIndices(indices, MeshTopology.Triangles, 0);
			break;
		}
	}
}
