// Engine stand-in: the inspector and component attributes of UnityEngine that the scripts carry.
using System;

namespace UnityEngine {
    /// <summary>Marks a private field as saved: the view loader sets it and Instantiate copies it.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute {
    }

    /// <summary>AddComponent adds the named component first when the object lacks it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute {
        internal Type m_Type;

        public RequireComponent(Type requiredComponent) {
            this.m_Type = requiredComponent;
        }
    }
}
