// Stand-in for Unity's bridge to Java on the phone. AndroidJavaClass(name) / AndroidJavaObject(name, args) find the
// stand-in class whose full .NET name is the Java class name (stubs/Phone/, namespace = Java package) and call its
// static method, constructor or instance method of the called name by reflection. Java's own java.lang.String and
// java.lang.reflect.Array hold plain values. With no stand-in for a class the phone has no such SDK: the call is
// logged and answers the default.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        internal readonly Type type;
        internal object instance;
        static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();

        public AndroidJavaObject(string className, params object[] args) : this(className, true)
        {
            if (className == "java.lang.String") { instance = args != null && args.Length > 0 ? Unwrap(args[0])?.ToString() : ""; return; }
            if (type == null) return;
            instance = Invoke(type, null, ".ctor", args);
        }
        internal AndroidJavaObject(string className, bool isClass)
        {
            this.className = className;
            type = Find(className);
        }
        internal AndroidJavaObject(object value, string className) { instance = value; this.className = className; type = value?.GetType(); }

        static Type Find(string name)
        {
            if (name == "java.lang.String" || name == "java.lang.reflect.Array") return null;
            if (classes.TryGetValue(name, out var t)) return t;
            t = View.FindType(name);
            if (t != null && t.FullName != name) t = null;
            if (t == null) Debug.Log("AndroidJava: no Java class " + name + " on this phone");
            return classes[name] = t;
        }

        public T Call<T>(string methodName, params object[] args) => Convert<T>(CallInstance(methodName, args));
        public void Call(string methodName, params object[] args) => CallInstance(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => Convert<T>(Static(methodName, args));
        public void CallStatic(string methodName, params object[] args) => Static(methodName, args);
        public T Get<T>(string fieldName) => Convert<T>(Field(fieldName, instance, false, null));
        public void Set<T>(string fieldName, T value) => Field(fieldName, instance, true, value);
        public T GetStatic<T>(string fieldName) => Convert<T>(Field(fieldName, null, false, null));
        public void SetStatic<T>(string fieldName, T value) => Field(fieldName, null, true, value);
        /// <summary>
        /// Disposing frees nothing here; in Unity it releases the Java reference.
        /// </summary>
        public void Dispose() { }

        object CallInstance(string name, object[] args)
        {
            if (instance is string s && name == "toString") return s;
            if (instance == null) { Debug.Log("AndroidJava: " + className + "." + name + " has no object on this phone"); return null; }
            return Invoke(instance.GetType(), instance, name, args);
        }

        object Static(string name, object[] args)
        {
            if (className == "java.lang.reflect.Array") return JavaArray(name, args);
            if (type == null) { Debug.Log("AndroidJava: " + className + "." + name + " isn't on this phone"); return null; }
            return Invoke(type, null, name, args);
        }

        // java.lang.reflect.Array.newInstance(class, n), set(array, i, value), get(array, i), getLength(array).
        static object JavaArray(string name, object[] args)
        {
            switch (name)
            {
                case "newInstance":
                    var cls = args[0] as AndroidJavaObject;
                    Type et = cls == null ? typeof(object) : cls.className == "java.lang.String" ? typeof(string) : cls.type ?? typeof(object);
                    return new AndroidJavaObject(Array.CreateInstance(et, System.Convert.ToInt32(args[1])), "[" + cls?.className);
                case "set": ((Array)Unwrap(args[0])).SetValue(Unwrap(args[2]), System.Convert.ToInt32(args[1])); return null;
                case "get": return ((Array)Unwrap(args[0])).GetValue(System.Convert.ToInt32(args[1]));
                case "getLength": return ((Array)Unwrap(args[0])).Length;
            }
            Debug.Log("AndroidJava: java.lang.reflect.Array." + name + " isn't supported");
            return null;
        }

        // A field, or failing that a property, of the stand-in (static when target is null).
        object Field(string name, object target, bool set, object value)
        {
            var t = target?.GetType() ?? type;
            if (t == null) { Debug.Log("AndroidJava: " + className + "." + name + " isn't on this phone"); return null; }
            var flags = BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            var f = t.GetField(name, flags);
            if (f != null) { if (set) f.SetValue(target, Unwrap(value)); return set ? null : f.GetValue(target); }
            var p = t.GetProperty(name, flags);
            if (p != null) { if (set) p.SetValue(target, Unwrap(value)); return set ? null : p.GetValue(target); }
            // A missing field or property logs an error and reads as null here, where Unity
            // throws.
            Debug.LogError("AndroidJava: no field " + t.FullName + "." + name);
            return null;
        }

        static object Unwrap(object a) => a is AndroidJavaObject j ? j.instance : a;

        static object Invoke(Type t, object target, string name, object[] args)
        {
            args ??= new object[0];
            var flags = BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            MethodBase[] candidates = name == ".ctor" ? t.GetConstructors(flags & ~BindingFlags.Static | BindingFlags.Instance) : Array.FindAll(t.GetMethods(flags), m => m.Name == name);
            foreach (var m in candidates)
            {
                var ps = m.GetParameters();
                if (ps.Length != args.Length) continue;
                var call = new object[args.Length];
                bool ok = true;
                for (int i = 0; i < args.Length && ok; i++) ok = TryArg(args[i], ps[i].ParameterType, out call[i]);
                if (!ok) continue;
                try { return m is ConstructorInfo c ? c.Invoke(call) : m.Invoke(target, call); }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            // With no method of that name and argument count whose parameters accept the
            // arguments, the call logs an error and gives null; Unity throws for a missing Java
            // method.
            Debug.LogError("AndroidJava: no method " + t.FullName + "." + name + " taking " + args.Length + " argument(s)");
            return null;
        }

        static bool TryArg(object a, Type p, out object v)
        {
            v = a;
            if (a == null) return !p.IsValueType;
            if (p.IsInstanceOfType(a)) return true;
            v = Unwrap(a);
            if (v == null) return !p.IsValueType;
            if (p.IsInstanceOfType(v)) return true;
            if (v is IConvertible && (p.IsPrimitive || p == typeof(string) || p.IsEnum))
            {
                try { v = p.IsEnum ? Enum.ToObject(p, v) : System.Convert.ChangeType(v, p); return true; } catch (Exception) { }
            }
            return false;
        }

        static T Convert<T>(object r)
        {
            if (r == null) return default;
            if (r is T t) return t;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(r, r.GetType().FullName);
            if (r is AndroidJavaObject j && j.instance is T u) return u;
            return (T)System.Convert.ChangeType(r, typeof(T));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
