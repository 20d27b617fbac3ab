// Part of the engine stand-in (the Android JNI bridge): stands in for UnityEngine.AndroidJavaClass.
namespace UnityEngine {
    /// <summary>A Java class: GetStatic / CallStatic reach the static members of the C# class marked with its name.</summary>
    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(FindClass(className), null) {
        }
    }
}
