// Stands in for UnityEngine.Material: keeps its shader, render queue and the property values it is given.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		int m_RenderQueue = -1;
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, Matrix4x4> m_Matrices = new Dictionary<string, Matrix4x4>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		internal Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_RenderQueue = source.m_RenderQueue;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }

		// The shader's queue unless one was set.
		public int renderQueue
		{
			get { return m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000); }
			set { m_RenderQueue = value; }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
		public Vector4 GetVector(string name) { Vector4 v; return m_Vectors.TryGetValue(name, out v) ? v : Vector4.zero; }
		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		public Color GetColor(string name) { Color v; return m_Colors.TryGetValue(name, out v) ? v : Color.white; }
		public void SetMatrix(string name, Matrix4x4 value) { m_Matrices[name] = value; }
		public Matrix4x4 GetMatrix(string name) { Matrix4x4 v; return m_Matrices.TryGetValue(name, out v) ? v : Matrix4x4.identity; }
		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
		public Texture GetTexture(string name) { Texture v; return m_Textures.TryGetValue(name, out v) ? v : null; }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			m_Floats = new Dictionary<string, float>(mat.m_Floats);
			m_Vectors = new Dictionary<string, Vector4>(mat.m_Vectors);
			m_Colors = new Dictionary<string, Color>(mat.m_Colors);
			m_Matrices = new Dictionary<string, Matrix4x4>(mat.m_Matrices);
			m_Textures = new Dictionary<string, Texture>(mat.m_Textures);
		}
	}
}
