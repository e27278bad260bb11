// Stands in for UnityEngine.AndroidJavaClass: there is no Java here; it logs each call and returns the default.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}

		public void CallStatic(string methodName, params object[] args) { Report(methodName, args); }

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			Report(methodName, args);
			return default(ReturnType);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			Report(fieldName, null);
			return default(FieldType);
		}
	}
}
