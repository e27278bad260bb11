// Stands in for UnityEngine.Renderer: keeps its materials and sorting, draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		bool m_Instanced;

		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public bool receiveShadows { get; set; } = true;
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
				m_Instanced = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = false; }
		}

		// This renderer's own copy of its first material, made on first use.
		public Material material
		{
			get
			{
				if (!m_Instanced && sharedMaterial != null) {
					var copy = new Material(sharedMaterial);
					copy.name = sharedMaterial.name + " (Instance)";
					m_Materials[0] = copy;
					m_Instanced = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; m_Instanced = true; }
		}

		// The world box around what it would draw; a point at its position when it has no shape.
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		// The world box around a local box of the transform.
		internal Bounds WorldBounds(Vector3 localMin, Vector3 localMax)
		{
			var b = new Bounds(transform.TransformPoint(localMin), Vector3.zero);
			for (int i = 1; i < 8; i++) {
				b.Encapsulate(transform.TransformPoint(new Vector3(
					(i & 1) != 0 ? localMax.x : localMin.x, (i & 2) != 0 ? localMax.y : localMin.y, (i & 4) != 0 ? localMax.z : localMin.z)));
			}
			return b;
		}
	}
}
