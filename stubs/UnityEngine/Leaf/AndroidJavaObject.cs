// Stands in for UnityEngine.AndroidJavaObject: there is no Java here; it logs each call and
// returns what the stand-in device (AndroidDevice) answers, else the default.
using System;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string className;
		internal string path;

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

		protected T Answer<T>(string member, object[] args)
		{
			Report(member, args);
			object answer = AndroidDevice.Answer(this, className, member, args);
			return answer is T ? (T)answer : default(T);
		}

		public void Call(string methodName, params object[] args) { Report(methodName, args); }

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return Answer<ReturnType>(methodName, args);
		}

		public FieldType Get<FieldType>(string fieldName)
		{
			return Answer<FieldType>(fieldName, null);
		}

		public void Dispose() { }
	}
}
