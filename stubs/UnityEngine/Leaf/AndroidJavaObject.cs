// Stands in for UnityEngine.AndroidJavaObject: there is no Java here; it logs each call and returns the default.
using System;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			Report("new", args);
		}

		protected void Report(string member, object[] args)
		{
			string list = args == null ? "" : string.Join(", ", args.Select(a => a == null ? "null" : a.ToString()).ToArray());
			Debug.Log(string.Format("[AndroidJava] {0}.{1}({2}): no Java here", className, member, list));
		}

		public void Call(string methodName, params object[] args) { Report(methodName, args); }

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			Report(methodName, args);
			return default(ReturnType);
		}

		public FieldType Get<FieldType>(string fieldName)
		{
			Report(fieldName, null);
			return default(FieldType);
		}

		public void Dispose() { }
	}
}
