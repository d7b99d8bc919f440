/*
 * Draws a soft quad shadow under a car by casting rays down from four corner points and moving the
 * quad's vertices to where they hit. Awake builds the quad mesh and hands carLength to a parent
 * AIDriverController. OnEnable starts a coroutine that waits for a physics step, writes new
 * vertices and vertex colours, then starts itself again after 0.04 seconds. Each corner's opacity
 * fades as its distance to the ground grows.
 */
using UnityEngine;
using System.Collections;

public class FakeCarShadow : MonoBehaviour {
	public float carWidth;
	public float carLength;
	public LayerMask layerMask;
	MeshFilter meshFilter;
	Mesh mesh;
	Color[] colors = new Color[4];
	Vector3[] verts = new Vector3[4];
	int maxDistance = 8;// max plane/wheel distance to floor for shadow
	float minDistanceForFullOpacity = 0.01f;
	float posAboveGround;
	void Awake () {
		AIDriverController controller = transform.parent.GetComponent<AIDriverController>();
		if(controller)
			controller.carLength = carLength;
		// A length over 20 lifts the shadow 0.1 above the hit point and a length over 25 lifts it
		// 0.3; otherwise it sits on the hit point.
		if(carLength > 20)
			posAboveGround = 0.1f;
		if(carLength > 25)
			posAboveGround = 0.3f;

		for (int i = 0; i < 4; i++)
		{
			colors[i] = new Color();
			verts[i] = new Vector3();
		}
		
		mesh = new Mesh();
		mesh.name = "shadow";
		mesh.vertices = new Vector3[] {new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, -0.5f, 0)};
		mesh.triangles = new int[] {0, 1, 2, 2, 3, 0};
		mesh.uv = new Vector2[] {new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0)};
		mesh.RecalculateNormals ();
		mesh.RecalculateBounds();
		mesh.Optimize();
		mesh.MarkDynamic();
		
		meshFilter = GetComponent<MeshFilter>();
		meshFilter.mesh = mesh;
	}
	
	void OnDestroy () {
		Destroy(mesh);
	}
	
	void OnEnable () {
		StartCoroutine("ShadowUpdate");
	}
	IEnumerator ShadowUpdate () {
		yield return new WaitForFixedUpdate ();
			
		for (int i = 0; i < 4; i++)
		{
			Vector3 initPosLocal = Vector3.zero;
			 
			switch (i) {
			case 0:
					initPosLocal.x = -carWidth * 0.5f;
					initPosLocal.y = 0.5f;
					initPosLocal.z = carLength * 0.5f;
					break;
			case 1:		
					initPosLocal.x = carWidth * 0.5f;
					initPosLocal.y = 0.5f;
					initPosLocal.z = carLength * 0.5f;
					break;
			case 2:
					initPosLocal.x = carWidth * 0.5f;
					initPosLocal.y = 0.5f;
					initPosLocal.z = -carLength * 0.5f;
					break;
			case 3:
					initPosLocal.x = -carWidth * 0.5f;
					initPosLocal.y = 0.5f;
					initPosLocal.z = -carLength * 0.5f;
					break;
			}
			
			// On CarLayer objects the corner points are pulled in 10%; on any other layer they are
			// pushed out 10%.
			if(gameObject.layer == LayerMask.NameToLayer("CarLayer"))
				initPosLocal *= 0.9f;
			else
				initPosLocal *= 1.1f;
				
			Vector3 raycastIni = transform.TransformPoint (initPosLocal);

			Vector3 groundPos = Vector3.zero;
			RaycastHit hit;
			float alpha = 0;
			bool hitGround = false;
			while(true)
			{
				if (Physics.Raycast(raycastIni, Vector3.down, out hit, maxDistance, layerMask.value))
				{
					// Alpha is 1 at a distance of 0.01 or less and falls linearly to 0 at 8; a hit
					// at 4.005 gives (3.995/7.99) = 0.5.
					alpha = 1 - Mathf.Clamp01((hit.distance-minDistanceForFullOpacity)/(maxDistance-minDistanceForFullOpacity));
					groundPos = hit.point;
					groundPos.y += posAboveGround;
					hitGround = true;
					break;
				}
				else
				{
					// On a miss, the corner moves 1% toward the centre and the ray is cast again,
					// until the local offset is shorter than 0.5.
					initPosLocal *= 0.99f;
					raycastIni = transform.TransformPoint (initPosLocal);
					if(initPosLocal.magnitude < 0.5f)
					{
						break;
					}
				}
			}

			// If no ground was found, the vertex sits maxDistance below the last ray start and is
			// fully transparent.
			if(!hitGround)
			{
				Vector3 maxDrop = Vector3.zero;
				maxDrop.y = -maxDistance;
				groundPos = raycastIni+maxDrop;
				alpha = 0;
			}
			// Pushes each vertex outward along its corner direction by 2 divided by the x scale,
			// which is 2 world units when the scale is uniform.
			verts[i] = transform.InverseTransformPoint(groundPos) + initPosLocal.normalized*2 / transform.lossyScale.x;
			colors[i] = new Color (alpha, alpha, alpha, alpha);
			
			
		}

		meshFilter.mesh.vertices = verts;
		meshFilter.mesh.colors = colors;
		yield return new WaitForSeconds(0.04f);
		// Each pass starts a fresh coroutine by name, so updates repeat every 0.04 s plus a
		// fixed-step wait.
		StartCoroutine("ShadowUpdate");
		
	}
}
