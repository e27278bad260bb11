// Stands in for UnityEngine.Shader: a named shader; there is no shader code here.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		internal Shader()
		{
		}

		// Geometry's queue unless the name says it draws transparent (sprites, UI, text).
		public int renderQueue
		{
			get
			{
				string n = name ?? "";
				return n.Contains("Sprites") || n.Contains("Transparent") || n.Contains("UI") || n.Contains("Text") ? 3000 : 2000;
			}
		}

		// The device runs the game's shaders (nothing draws here; image effects stay off: SystemInfo.supportsImageEffects).
		public bool isSupported { get { return true; } }

		// The same Shader for the same name.
		public static Shader Find(string name)
		{
			lock (found) {
				Shader s;
				if (!found.TryGetValue(name, out s) || s == null) {
					s = new Shader();
					s.name = name;
					found[name] = s;
				}
				return s;
			}
		}
	}
}
