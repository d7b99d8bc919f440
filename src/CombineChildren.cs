/*
 * At Awake, merges the meshes of child objects into one combined mesh per material, skipping
 * objects whose name contains "Waypoint". It first collects the materials as dictionary keys. Then
 * it queues each child mesh under its renderer's material, with a transform relative to this
 * object, and destroys that child. Last, it creates one new child holding a MeshFilter and
 * MeshRenderer for each material.
 */
using UnityEngine;
using System.Collections.Generic; // to use lists

[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour {
	private void Awake (){
		// Multiplying by this object's world-to-local matrix puts the combined vertices in this
		// object's local space, which matches the new children placed at the local origin.
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		
		Dictionary<Material, List<CombineInstance>> combines = new Dictionary<Material, List<CombineInstance>>();
		
		// find all mesh renderers under self
		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();

		foreach (MeshRenderer messhRenderer in meshRenderers) {
			if(messhRenderer.gameObject.name.Contains("Waypoint"))
				continue;
			foreach (Material material in messhRenderer.sharedMaterials)
				if (material != null && !combines.ContainsKey(material))
					combines.Add(material, new List<CombineInstance>());
		}
		
		MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();

		foreach (MeshFilter filter in filters) {
			if (filter.sharedMesh == null || filter.renderer == null || filter.gameObject.name.Contains("Waypoint"))
				continue;
			CombineInstance ci = new CombineInstance();
			ci.mesh = filter.sharedMesh;
				    ci.transform = myTransform * filter.transform.localToWorldMatrix;
	                combines[filter.renderer.sharedMaterial].Add(ci);
	                Destroy(filter.gameObject);
		}
		
		// create a "Combined mesh" child object of the current object for each material used
		  foreach (Material m in combines.Keys)
		  {
		    GameObject go = new GameObject("Combined mesh");
		    go.transform.parent = transform;
		    go.transform.localPosition = Vector3.zero;
		    go.transform.localRotation = Quaternion.identity;
		    go.transform.localScale = Vector3.one;
		
		    MeshFilter filter = go.AddComponent<MeshFilter>();
		    // Because mergeSubMeshes is true, the result is a single submesh covered by the one
		    // material set below; because useMatrices is true, each queued transform is applied.
		    filter.mesh.CombineMeshes(combines[m].ToArray(), true, true);
		    MeshRenderer meshRender = go.AddComponent<MeshRenderer>();
		    meshRender.material = m;
		  }
	}
}
