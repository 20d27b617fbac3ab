// Part of the engine stand-in (the Android JNI bridge): stands in for UnityEngine.AndroidJavaException.
using System;

namespace UnityEngine {
    /// <summary>A Java-side error (missing class, method or field, or an exception thrown by the call).</summary>
    public sealed class AndroidJavaException : Exception {
        private string mJavaStackTrace;

        internal AndroidJavaException(string message, string javaStackTrace) : base(message) {
            this.mJavaStackTrace = javaStackTrace;
        }

        public override string StackTrace {
            get { return this.mJavaStackTrace + base.StackTrace; }
        }
    }
}
