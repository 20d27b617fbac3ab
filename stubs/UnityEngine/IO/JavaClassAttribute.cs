// Part of the engine stand-in (the Android JNI bridge): marks a C# class as the Java class of that name.
using System;

namespace UnityEngine {
    /// <summary>
    /// AndroidJavaClass / AndroidJavaObject with this Java name reach the marked class: its public
    /// static members for the class, its public instance members on an object of it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class JavaClassAttribute : Attribute {
        public readonly string name;

        public JavaClassAttribute(string name) {
            this.name = name;
        }
    }
}
