// Part of the engine stand-in (the Android JNI bridge): stands in for UnityEngine.AndroidJavaObject.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine {
    /// <summary>
    /// A Java object. Its calls go to the C# class marked [JavaClass] with its Java name, found in the
    /// stand-in assembly: overloads are matched by name, argument count and argument types; wrapped
    /// objects passed as arguments are handed over unwrapped. A missing class, method or field, and an
    /// exception thrown inside the call, surface as AndroidJavaException, as JNI errors do.
    /// </summary>
    public class AndroidJavaObject : IDisposable {
        private static Dictionary<string, Type> sClasses;
        /// <summary>Objects handed out by GetRawObject; a raw pointer is an index here (0 is null).</summary>
        private static readonly List<object> sRawObjects = new List<object> { null };

        private Type mClass;
        private object mObject;
        private int mRaw;

        public AndroidJavaObject(string className, params object[] args) {
            this.mClass = FindClass(className);
            object[] a = Unwrap(args);
            // The first public constructor whose parameters fit the unwrapped arguments is taken,
            // in the order reflection lists them, whereas Unity looks up the constructor by the
            // JNI signature built from the argument types.
            ConstructorInfo ctor = this.mClass.GetConstructors().FirstOrDefault(c => Fits(c.GetParameters(), a));
            if (ctor == null) {
                throw this.NoSuch("method", "<init>");
            }
            this.mObject = Run(() => ctor.Invoke(a));
        }

        internal AndroidJavaObject(Type type, object obj) {
            this.mClass = type;
            this.mObject = obj;
        }

        public void Call(string methodName, params object[] args) {
            this.Invoke(false, methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) {
            return ConvertResult<ReturnType>(this.Invoke(false, methodName, args), methodName);
        }

        public void CallStatic(string methodName, params object[] args) {
            this.Invoke(true, methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) {
            return ConvertResult<ReturnType>(this.Invoke(true, methodName, args), methodName);
        }

        public FieldType Get<FieldType>(string fieldName) {
            return ConvertResult<FieldType>(this.Field(false, fieldName), fieldName);
        }

        public FieldType GetStatic<FieldType>(string fieldName) {
            return ConvertResult<FieldType>(this.Field(true, fieldName), fieldName);
        }

        /// <summary>The raw pointer of the wrapped object, IntPtr.Zero when there is none.</summary>
        public IntPtr GetRawObject() {
            if (this.mObject == null) {
                return IntPtr.Zero;
            }
            if (this.mRaw == 0) {
                sRawObjects.Add(this.mObject);
                this.mRaw = sRawObjects.Count - 1;
            }
            return new IntPtr(this.mRaw);
        }

        /// <summary>
        /// Here Dispose only frees the slot that GetRawObject took, so the pointer then gives null
        /// through FromRaw, while Unity's Dispose also deletes the object's global JNI reference.
        /// </summary>
        public void Dispose() {
            if (this.mRaw != 0) {
                sRawObjects[this.mRaw] = null;
                this.mRaw = 0;
            }
        }

        internal static object FromRaw(IntPtr raw) {
            long i = raw.ToInt64();
            return i > 0 && i < sRawObjects.Count ? sRawObjects[(int)i] : null;
        }

        internal static Type FindClass(string className) {
            if (sClasses == null) {
                sClasses = new Dictionary<string, Type>();
                foreach (Type t in typeof(JavaClassAttribute).Assembly.GetTypes()) {
                    var attr = t.GetCustomAttribute<JavaClassAttribute>();
                    if (attr != null) {
                        sClasses[attr.name] = t;
                    }
                }
            }
            Type type;
            if (!sClasses.TryGetValue(className, out type)) {
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className, string.Empty);
            }
            return type;
        }

        private object Invoke(bool isStatic, string methodName, object[] args) {
            object[] a = Unwrap(args);
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            MethodInfo method = (isStatic || this.mObject != null)
                ? this.mClass.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && !m.ContainsGenericParameters && Fits(m.GetParameters(), a))
                : null;
            if (method == null) {
                throw this.NoSuch("method", methodName);
            }
            return Run(() => method.Invoke(isStatic ? null : this.mObject, a));
        }

        private object Field(bool isStatic, string fieldName) {
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            object target = isStatic ? null : this.mObject;
            if (isStatic || target != null) {
                FieldInfo field = this.mClass.GetField(fieldName, flags);
                if (field != null) {
                    return field.GetValue(target);
                }
                // A readable public property also answers Get and GetStatic in this stub, while
                // Unity's Get reads only Java fields.
                PropertyInfo prop = this.mClass.GetProperty(fieldName, flags);
                if (prop != null && prop.CanRead) {
                    return Run(() => prop.GetValue(target));
                }
            }
            throw this.NoSuch("field", fieldName);
        }

        private AndroidJavaException NoSuch(string kind, string name) {
            var attr = this.mClass.GetCustomAttribute<JavaClassAttribute>();
            string className = attr != null ? attr.name : this.mClass.FullName;
            string error = kind == "field" ? "java.lang.NoSuchFieldError" : "java.lang.NoSuchMethodError";
            return new AndroidJavaException(error + ": no " + kind + " with name='" + name + "' in class " + className, string.Empty);
        }

        private static object[] Unwrap(object[] args) {
            return (args ?? new object[0]).Select(a => a is AndroidJavaObject j ? j.mObject : a).ToArray();
        }

        private static bool Fits(ParameterInfo[] parameters, object[] args) {
            if (parameters.Length != args.Length) {
                return false;
            }
            for (int i = 0; i < args.Length; i++) {
                Type p = parameters[i].ParameterType;
                if (args[i] == null ? p.IsValueType : !p.IsInstanceOfType(args[i])) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Runs a call into the Java side; an exception thrown there becomes an AndroidJavaException.</summary>
        private static object Run(Func<object> call) {
            try {
                return call();
            } catch (TargetInvocationException e) {
                Exception inner = e.InnerException;
                if (inner is AndroidJavaException) {
                    ExceptionDispatchInfo.Capture(inner).Throw();
                }
                throw new AndroidJavaException(inner.GetType().FullName + ": " + inner.Message, inner.StackTrace);
            }
        }

        /// <summary>
        /// Gives a result as the type asked for: an object wrapped in AndroidJavaObject when that is
        /// asked, arrays element by element; a result of another type fails as a JNI signature would.
        /// </summary>
        internal static T ConvertResult<T>(object result, string name) {
            return result == null ? default(T) : (T)ConvertTo(result, typeof(T), name);
        }

        private static object ConvertTo(object result, Type type, string name) {
            if (result == null) {
                return null;
            }
            if (type == typeof(AndroidJavaObject)) {
                return result as AndroidJavaObject ?? new AndroidJavaObject(result.GetType(), result);
            }
            if (type.IsInstanceOfType(result)) {
                return result;
            }
            if (type.IsArray && result is Array source) {
                Array array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) {
                    array.SetValue(ConvertTo(source.GetValue(i), type.GetElementType(), name), i);
                }
                return array;
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: '" + name + "' gives " +
                result.GetType().Name + ", not " + type.Name, string.Empty);
        }
    }
}
