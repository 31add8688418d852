// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Renderers only hold their materials.
namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;

		Material[] mats = new Material[0];
		bool instanced;

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set
			{
				if (mats.Length == 0)
					mats = new Material[1];
				mats[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])mats.Clone(); }
			set { mats = (Material[])value.Clone(); }
		}

		// The first read makes this renderer's own copies of its materials.
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; instanced = true; }
		}

		public Material[] materials
		{
			get { Instance(); return sharedMaterials; }
			set { sharedMaterials = value; instanced = true; }
		}

		void Instance()
		{
			if (instanced)
				return;
			for (int i = 0; i < mats.Length; i++)
				if (mats[i] != null)
				{
					Material copy = new Material(mats[i]);
					copy.name = mats[i].name + " (Instance)";
					mats[i] = copy;
				}
			instanced = true;
		}

		protected internal override void AfterClone()
		{
			mats = (Material[])mats.Clone();
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }
}
