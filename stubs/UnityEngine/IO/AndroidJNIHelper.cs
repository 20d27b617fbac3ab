// Part of the engine stand-in (the Android JNI bridge): stands in for UnityEngine.AndroidJNIHelper.
using System;

namespace UnityEngine {
    public static class AndroidJNIHelper {
        /// <summary>
        /// Converts a Java array, given by the raw pointer from AndroidJavaObject.GetRawObject, to a C#
        /// array such as AndroidJavaObject[] or string[].
        /// </summary>
        public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array) {
            return AndroidJavaObject.ConvertResult<ArrayType>(AndroidJavaObject.FromRaw(array), "array");
        }
    }
}
