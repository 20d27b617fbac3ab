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

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute {
    }

    /// <summary>AddComponent adds the named components first when the object lacks them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute {
        internal Type m_Type0, m_Type1, m_Type2;

        public RequireComponent(Type requiredComponent) {
            this.m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) {
            this.m_Type1 = requiredComponent2;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) {
            this.m_Type2 = requiredComponent3;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute {
        public readonly string header;

        public HeaderAttribute(string header) {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip) {
            this.tooltip = tooltip;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute {
        public readonly float min, max;

        public RangeAttribute(float min, float max) {
            this.min = min;
            this.max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute {
        public MultilineAttribute(int lines = 3) {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute {
        public TextAreaAttribute(int minLines = 3, int maxLines = 3) {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute {
        public SpaceAttribute(float height = 8) {
        }
    }
}
