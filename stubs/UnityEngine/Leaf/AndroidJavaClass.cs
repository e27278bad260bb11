// Stands in for UnityEngine.AndroidJavaClass: there is no Java here; it logs each call and
// returns what the stand-in device (AndroidDevice) answers, else the default.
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
			return Answer<ReturnType>(methodName, args);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return Answer<FieldType>(fieldName, null);
		}
	}
}
