// Stand-in for UnityEngine.AndroidJavaClass / AndroidJavaObject and UnityEngine.Android.Permission (Unity engine): no Java VM exists here.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		// There is no Java side: every static field reads as the default value.
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.Android
{
	public struct Permission
	{
		public static void RequestUserPermission(string permission) { }
	}
}
