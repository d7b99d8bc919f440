/*
 * Each time the object is enabled, it picks one random texture and puts it on chosen material
 * slots of its MeshRenderer.
 */
using UnityEngine;

public class ChangeTexture : MonoBehaviour {
	public Texture[] textures;
	public int arraynum;
	public int[] arrays; 

	void OnEnable () {
		MeshRenderer mr = GetComponent<MeshRenderer>();
		int rand = Random.Range(0, textures.Length);
		// A non-empty arrays list overrides arraynum, and every listed slot gets the same texture.
		if(arrays.Length > 0)
		{
			for(int i=0; i<arrays.Length; i++)
				mr.materials[arrays[i]].mainTexture = textures[rand];
			return;
		}
		mr.materials[arraynum].mainTexture = textures[rand];
	}
}
