// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Renderers only hold their material.
namespace UnityEngine
{
	public class Material : Object
	{
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public Material sharedMaterial;
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }
}
