// Small working stand-in for the (modified) AI-driver asset class SplinePathWaypoints, written for this
// project from its callers: a path of waypoint children along a Catmull-Rom curve through tile points.
using UnityEngine;
using System.Collections.Generic;

public class SplinePathWaypoints : MonoBehaviour {
	public List<Transform> path = new List<Transform>();
	public int playerWaypoint;
	public float spacing = 20f;
	Transform reached;

	// points[0] is the path's last waypoint when the path is not empty; it is not added again.
	public int AddNewWaypoints (List<Transform> points) {
		int c = path.Count, n = points.Count;
		if (n == 0 || (c > 0 && n < 2))
			return 0;
		List<Vector3> p = new List<Vector3>();
		foreach (Transform t in points)
			p.Add(t.position);
		if (c == 0)
			Add(p[0]);
		for (int i = 0; i + 1 < n; i++) {
			Vector3 p0 = i > 0 ? p[i - 1] : c > 1 ? path[c - 2].position : 2f * p[0] - p[1];
			Vector3 p3 = i + 2 < n ? p[i + 2] : 2f * p[i + 1] - p[i];
			int k = Mathf.Max(1, Mathf.RoundToInt(Vector3.Distance(p[i], p[i + 1]) / spacing));
			for (int j = 1; j <= k; j++)
				Add(CatmullRom(p0, p[i], p[i + 1], p3, (float)j / k));
		}
		// Each waypoint faces the next; the last keeps the direction it came from.
		for (int i = Mathf.Max(c - 1, 0); i < path.Count; i++) {
			Vector3 d = i + 1 < path.Count ? path[i + 1].position - path[i].position : i > 0 ? path[i].position - path[i - 1].position : Vector3.zero;
			if (d.sqrMagnitude > 1e-6f)
				path[i].rotation = Quaternion.LookRotation(d);
		}
		return path.Count - c;
	}

	void Add (Vector3 pos) {
		Transform t = new GameObject("Waypoint_" + path.Count).transform;
		t.parent = transform;
		t.position = pos;
		path.Add(t);
	}

	static Vector3 CatmullRom (Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
		return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t * t + (3f * p1 - p0 - 3f * p2 + p3) * t * t * t);
	}

	void Update () {
		CarMain cm = GameManager.Instance().carMain;
		if (path.Count == 0 || cm == null || cm.m_Car == null)
			return;
		// The remembered waypoint keeps the index right when TileMagager removes waypoints from the
		// front; if it was removed itself, the search starts again from the first one.
		int i = (object)reached != null ? path.IndexOf(reached) : Mathf.Min(playerWaypoint, path.Count - 1);
		if (i < 0)
			i = 0;
		Vector3 pos = cm.m_Car.transform.position;
		while (i + 1 < path.Count && Vector3.Dot(pos - path[i + 1].position, path[i + 1].forward) > 0f)
			i++;
		playerWaypoint = i;
		reached = path[i];
	}
}
