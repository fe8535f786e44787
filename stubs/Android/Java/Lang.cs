// Stand-in for Java: java.lang (Object, Runnable, Throwable and the exceptions).
using System;
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject
    {
        static long nextHandle;
        IntPtr handle;

        public Object() { handle = new IntPtr(Interlocked.Increment(ref nextHandle)); }
        public Object(IntPtr handle, JniHandleOwnership transfer) { this.handle = handle != IntPtr.Zero ? handle : new IntPtr(Interlocked.Increment(ref nextHandle)); }

        public IntPtr Handle => handle;
        public bool IsDisposed { get; private set; }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { IsDisposed = true; }

        public virtual T JavaCast<T>() where T : class => this as T;

        public Class Class => Class.FromType(GetType());

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => new Long(value);
        public static implicit operator Object(double value) => new Double(value);
        public static implicit operator Object(float value) => new Float(value);
        public static implicit operator Object(bool value) => new Boolean(value);

        public static explicit operator float(Object value) => System.Convert.ToSingle(Unwrap(value));
        public static explicit operator int(Object value) => System.Convert.ToInt32(Unwrap(value));
        public static explicit operator long(Object value) => System.Convert.ToInt64(Unwrap(value));
        public static explicit operator double(Object value) => System.Convert.ToDouble(Unwrap(value));
        public static explicit operator bool(Object value) => System.Convert.ToBoolean(Unwrap(value));
        public static explicit operator string(Object value) => value?.ToString();

        /// <summary>A Java array holding the .NET array.</summary>
        public static Object FromArray<T>(T[] value) => value == null ? null : new ArrayHolder(value);
        /// <summary>The .NET array a Java array holds.</summary>
        public T[] ToArray<T>() => this is ArrayHolder a ? (T[])a.Value : throw new System.InvalidCastException(GetType().Name + " is no array");

        sealed class ArrayHolder : Object, IBoxed
        {
            public ArrayHolder(System.Array value) { Value = value; }
            public object Value { get; }
        }

        /// <summary>The .NET value a boxed Java value holds (the object itself otherwise).</summary>
        public static object Unwrap(Object value) => value is IBoxed b ? b.Value : value;
    }

    public sealed class Class : Object
    {
        Class(System.Type type) { Type = type; }
        public System.Type Type { get; }
        public string Name => Type.FullName;
        public string SimpleName => Type.Name;
        public string CanonicalName => Type.FullName;
        public static Class FromType(System.Type type) => new Class(type);
        /// <summary>
        /// An unknown name gives a Class whose Type is null here, where Java's Class.forName throws
        /// ClassNotFoundException.
        /// </summary>
        public static Class ForName(string name) => new Class(System.Type.GetType(name));
        public Reflect.Field GetDeclaredField(string name) => Reflect.Field.Find(Type, name);
        /// <summary>
        /// Both lookups here search all members, public or not, up through the base types, unlike
        /// Java, where getField sees only public members and getDeclaredField only this class's
        /// own.
        /// </summary>
        public Reflect.Field GetField(string name) => Reflect.Field.Find(Type, name);
        public Reflect.Method GetMethod(string name, params Class[] parameterTypes) => Reflect.Method.Find(Type, name, parameterTypes);
        public Reflect.Method GetDeclaredMethod(string name, params Class[] parameterTypes) => Reflect.Method.Find(Type, name, parameterTypes);
        public override bool Equals(object obj) => obj is Class c && c.Type == Type;
        public override int GetHashCode() => Type.GetHashCode();
    }

    interface IBoxed { object Value { get; } }

    public abstract class Number : Object
    {
        public abstract object Boxed { get; }
        public int IntValue() => System.Convert.ToInt32(Boxed);
        public long LongValue() => System.Convert.ToInt64(Boxed);
        public double DoubleValue() => System.Convert.ToDouble(Boxed);
        public float FloatValue() => System.Convert.ToSingle(Boxed);
        public override string ToString() => System.Convert.ToString(Boxed, System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Number n && Equals(n.Boxed, Boxed);
        public override int GetHashCode() => Boxed.GetHashCode();
    }

    public sealed class Integer : Number, IBoxed
    {
        public Integer(int value) { Value = value; }
        public int Value { get; }
        object IBoxed.Value => Value;
        public override object Boxed => Value;
        public static Integer ValueOf(int i) => new Integer(i);
        public static int ParseInt(string s) => int.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
        public static explicit operator int(Integer i) => i.Value;
        public static Class Type => Class.FromType(typeof(int));
    }

    public sealed class Long : Number, IBoxed
    {
        public Long(long value) { Value = value; }
        public long Value { get; }
        object IBoxed.Value => Value;
        public override object Boxed => Value;
        public static explicit operator long(Long i) => i.Value;
    }

    public sealed class Double : Number, IBoxed
    {
        public Double(double value) { Value = value; }
        public double Value { get; }
        object IBoxed.Value => Value;
        public override object Boxed => Value;
        public static explicit operator double(Double i) => i.Value;
    }

    public sealed class Float : Number, IBoxed
    {
        public Float(float value) { Value = value; }
        public float Value { get; }
        object IBoxed.Value => Value;
        public override object Boxed => Value;
        public static explicit operator float(Float i) => i.Value;
    }

    public sealed class Boolean : Object, IBoxed
    {
        public Boolean(bool value) { Value = value; }
        public bool Value { get; }
        object IBoxed.Value => Value;
        public override string ToString() => Value ? "true" : "false";
        public override bool Equals(object obj) => obj is Boolean b && b.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public static explicit operator bool(Boolean b) => b.Value;
        public static Class Type => Class.FromType(typeof(bool));
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public static class Math
    {
        public static int Abs(int a) => System.Math.Abs(a);
        public static float Abs(float a) => System.Math.Abs(a);
        public static double Abs(double a) => System.Math.Abs(a);
        public static int Min(int a, int b) => System.Math.Min(a, b);
        public static float Min(float a, float b) => System.Math.Min(a, b);
        public static double Min(double a, double b) => System.Math.Min(a, b);
        public static int Max(int a, int b) => System.Math.Max(a, b);
        public static float Max(float a, float b) => System.Math.Max(a, b);
        public static double Max(double a, double b) => System.Math.Max(a, b);
        public static double Ceil(double a) => System.Math.Ceiling(a);
        public static double Floor(double a) => System.Math.Floor(a);
        public static long Round(double a) => (long)System.Math.Floor(a + 0.5);
        public static int Round(float a) => (int)System.Math.Floor(a + 0.5f);
        public static double Sqrt(double a) => System.Math.Sqrt(a);
        public static double Pow(double a, double b) => System.Math.Pow(a, b);
        public static double Sin(double a) => System.Math.Sin(a);
        public static double Cos(double a) => System.Math.Cos(a);
        public static double Atan2(double y, double x) => System.Math.Atan2(y, x);
        public static double ToRadians(double angdeg) => angdeg * System.Math.PI / 180;
        public static double ToDegrees(double angrad) => angrad * 180 / System.Math.PI;
        public const double Pi = System.Math.PI;
    }

    public class ClassLoader : Object { }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action action;
        public Runnable() { }
        public Runnable(Action handler) { action = handler; }
        public virtual void Run() => action?.Invoke();
    }

    public interface ICharSequence : IJavaObject
    {
        int Length();
        char CharAt(int index);
    }

    public sealed class String : Object, ICharSequence, IBoxed
    {
        readonly string value;
        public String(string value) { this.value = value ?? ""; }
        object IBoxed.Value => value;
        public int Length() => value.Length;
        public char CharAt(int index) => value[index];
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s && s.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
        public Throwable(IntPtr handle, JniHandleOwnership transfer) { }
        /// <summary>
        /// The stub's Throwable has no Java peer: Handle is always zero and Dispose does nothing,
        /// unlike Xamarin's, which wraps a live Java object.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { }
        public virtual string LocalizedMessage => Message;
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
        public Exception(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
        public RuntimeException(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class NumberFormatException : IllegalArgumentException
    {
        public NumberFormatException() { }
        public NumberFormatException(string message) : base(message) { }
    }

    public class SecurityException : RuntimeException
    {
        public SecurityException() { }
        public SecurityException(string message) : base(message) { }
    }

    /// <summary>A thread that runs the runnable (or action) when started.</summary>
    public class Thread : Object, IRunnable
    {
        readonly System.Action action;
        System.Threading.Thread thread;
        public Thread() { }
        public Thread(IRunnable runnable) { action = runnable.Run; }
        public Thread(System.Action runnable) { action = runnable; }
        public string Name { get; set; }
        public bool IsAlive => thread?.IsAlive == true;
        public virtual void Run() => action?.Invoke();
        public void Start()
        {
            // Started threads are background threads, so they never keep the process alive,
            // whereas a Java thread inherits its creator's daemon flag, which for the main thread
            // is false.
            thread = new System.Threading.Thread(Run) { IsBackground = true, Name = Name };
            thread.Start();
        }
        public void Join() => thread?.Join();
        public void Interrupt() => thread?.Interrupt();
        /// <summary>
        /// Each call returns a fresh, unstarted Thread rather than the running thread's object as
        /// Java does, so Name or IsAlive on it tells nothing about the caller.
        /// </summary>
        public static Thread CurrentThread() => new Thread();
        public static void Sleep(long millis) => System.Threading.Thread.Sleep((int)millis);
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }
}

namespace Java.Lang.Reflect
{
    using System.Linq;

    /// <summary>A method found by its Java name on the stand-in's .NET class.</summary>
    public sealed class Method : Java.Lang.Object
    {
        readonly System.Reflection.MethodInfo method;
        Method(System.Reflection.MethodInfo method) { this.method = method; }

        internal static Method Find(System.Type type, string name, Class[] parameterTypes)
        {
            var count = parameterTypes?.Length ?? 0;
            // Matching ignores case and parameter types, taking the first public method with the
            // right name and parameter count, whereas Java requires the exact name and parameter
            // types.
            var m = type.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                .FirstOrDefault(x => string.Equals(x.Name, name, System.StringComparison.OrdinalIgnoreCase) && x.GetParameters().Length == count);
            if (m == null) throw new NoSuchMethodException(name);
            return new Method(m);
        }

        public string Name => method.Name;
        public bool Accessible { get; set; }

        public Java.Lang.Object Invoke(Java.Lang.Object obj, params Java.Lang.Object[] args)
        {
            var parameters = method.GetParameters();
            var values = new object[parameters.Length];
            for (int i = 0; i < values.Length; i++)
            {
                var v = Java.Lang.Object.Unwrap(args[i]);
                values[i] = parameters[i].ParameterType.IsEnum && v is int n ? System.Enum.ToObject(parameters[i].ParameterType, n) : v;
            }
            var result = method.Invoke(obj, values);
            // A double, float or any other result type gives null here, unlike Java, which boxes
            // every primitive return value.
            return result switch
            {
                null => null,
                Java.Lang.Object o => o,
                string s => s,
                bool b => b,
                int n => n,
                long l => l,
                _ => null,
            };
        }
    }

    /// <summary>A field found by its Java name: a .NET field or property of the stand-in class.</summary>
    public sealed class Field : Java.Lang.Object
    {
        readonly System.Reflection.MemberInfo member;
        Field(System.Reflection.MemberInfo member) { this.member = member; }
        const System.Reflection.BindingFlags All = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;

        internal static Field Find(System.Type type, string name)
        {
            // The requested name matches case-insensitively, also without an m prefix before a
            // capital letter or without its underscores, and members also match without leading
            // underscores; Java needs the exact name.
            var bare = name.StartsWith("m") && name.Length > 1 && char.IsUpper(name[1]) ? name.Substring(1) : name;
            for (var t = type; t != null; t = t.BaseType)
            {
                var m = t.GetMembers(All).FirstOrDefault(x => (x is System.Reflection.FieldInfo || x is System.Reflection.PropertyInfo) &&
                    (string.Equals(x.Name, name, System.StringComparison.OrdinalIgnoreCase) || string.Equals(x.Name, bare, System.StringComparison.OrdinalIgnoreCase) || string.Equals(x.Name.TrimStart('_'), bare, System.StringComparison.OrdinalIgnoreCase) || string.Equals(x.Name, name.Replace("_", ""), System.StringComparison.OrdinalIgnoreCase)));
                if (m != null) return new Field(m);
            }
            throw new NoSuchFieldException(name);
        }

        public string Name => member.Name;
        /// <summary>
        /// Accessible is stored but never read, so non-public fields are read and written without
        /// it, where Java throws IllegalAccessException.
        /// </summary>
        public bool Accessible { get; set; }
        public int GetInt(Java.Lang.Object obj) => System.Convert.ToInt32(member is System.Reflection.FieldInfo f ? f.GetValue(obj) : ((System.Reflection.PropertyInfo)member).GetValue(obj));
        public Java.Lang.Object Get(Java.Lang.Object obj) => (member is System.Reflection.FieldInfo f ? f.GetValue(obj) : ((System.Reflection.PropertyInfo)member).GetValue(obj)) as Java.Lang.Object;
        public void Set(Java.Lang.Object obj, Java.Lang.Object value)
        {
            if (member is System.Reflection.FieldInfo f) f.SetValue(obj, value);
            else ((System.Reflection.PropertyInfo)member).SetValue(obj, value);
        }
    }

    public class NoSuchFieldException : Java.Lang.Exception
    {
        public NoSuchFieldException(string message) : base(message) { }
    }

    public class NoSuchMethodException : Java.Lang.Exception
    {
        public NoSuchMethodException(string message) : base(message) { }
    }
}
