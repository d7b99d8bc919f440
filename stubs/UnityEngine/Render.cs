// A plain stand-in for the Unity engine's render, audio and Android bridge types, written for this
// project. Nothing is drawn or heard: meshes, materials and particles are data, sounds print one line.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Sprite : Object { }
	public class AudioClip : Object { }

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
		public Material() { }
		public Material(Material source) { mainTexture = source.mainTexture; color = source.color; name = source.name; }
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
		public void Optimize() { }
		public void MarkDynamic() { }
		// Joins the meshes into this one, each vertex moved by its instance's matrix.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> verts = new List<Vector3>();
			List<int> tris = new List<int>();
			List<Vector2> uvs = new List<Vector2>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				int offset = verts.Count;
				foreach (Vector3 v in ci.mesh.vertices) verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
				foreach (int t in ci.mesh.triangles) tris.Add(t + offset);
				uvs.AddRange(ci.mesh.uv);
			}
			vertices = verts.ToArray();
			triangles = tris.ToArray();
			uv = uvs.ToArray();
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		[NonSerialized] bool ownMesh;
		// As in Unity, the first read gives this filter a copy of its own.
		public Mesh mesh
		{
			get
			{
				if (!ownMesh) { sharedMesh = sharedMesh == null ? new Mesh() : (Mesh)sharedMesh.CloneShallow(); ownMesh = true; }
				return sharedMesh;
			}
			set { sharedMesh = value; ownMesh = true; }
		}
	}

	public class Renderer : Component
	{
		public Material[] sharedMaterials = new Material[0];
		[NonSerialized] bool ownMaterials;
		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { sharedMaterials = new[] { value }; ownMaterials = false; }
		}
		// As in Unity, reading materials gives this renderer copies of its own.
		public Material[] materials
		{
			get
			{
				if (!ownMaterials)
				{
					Material[] copies = new Material[sharedMaterials.Length];
					for (int i = 0; i < copies.Length; i++) copies[i] = sharedMaterials[i] == null ? null : new Material(sharedMaterials[i]);
					sharedMaterials = copies;
					ownMaterials = true;
				}
				return sharedMaterials;
			}
			set { sharedMaterials = value; ownMaterials = true; }
		}
		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { sharedMaterial = value; }
		}
	}
	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public float startSpeed = 5f, startSize = 1f, duration = 1f;
		[NonSerialized] double startedAt;
		internal override void OnActivated() { startedAt = Engine.now; }
		// Alive for its duration after its object was last enabled.
		public bool IsAlive(bool withChildren)
		{
			if (gameObject.activeInHierarchy && Engine.now - startedAt < duration) return true;
			if (withChildren)
				foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
					if (ps != this && ps.IsAlive(false)) return true;
			return false;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float pitch = 1f;
		public bool isPlaying { get; private set; }
		static string Name(AudioClip c) { return c == null ? "(no clip)" : c.name; }
		public void Play() { isPlaying = true; EngineHost.Print("[sound] play " + Name(clip) + (loop ? " (loop)" : "")); }
		public void Pause() { if (isPlaying) EngineHost.Print("[sound] pause " + Name(clip)); isPlaying = false; }
		public void Stop() { if (isPlaying) EngineHost.Print("[sound] stop " + Name(clip)); isPlaying = false; }
		public void PlayOneShot(AudioClip c) { EngineHost.Print("[sound] effect " + Name(c)); }
	}

	// The bridge to the Java side of an Android app. Here it reaches the phone-app stand-in (stubs/Phone).
	public class AndroidJavaObject
	{
		public AndroidJavaObject() { }
		public virtual void Call(string methodName, params object[] args) { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		static readonly AndroidJavaObject activity = new PhoneApp.PhoneActivity();
		readonly string className;
		public AndroidJavaClass(string className) { this.className = className; }
		public T GetStatic<T>(string fieldName)
		{
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity") return (T)(object)activity;
			return default(T);
		}
	}
}
