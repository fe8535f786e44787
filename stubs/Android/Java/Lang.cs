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
        public static Class ForName(string name) => new Class(System.Type.GetType(name));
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
            var m = type.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                .FirstOrDefault(x => string.Equals(x.Name, name, System.StringComparison.OrdinalIgnoreCase) && x.GetParameters().Length == count);
            if (m == null) throw new NoSuchMethodException(name);
            return new Method(m);
        }

        public string Name => method.Name;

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

    public class NoSuchMethodException : Java.Lang.Exception
    {
        public NoSuchMethodException(string message) : base(message) { }
    }
}
