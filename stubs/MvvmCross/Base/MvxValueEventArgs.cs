// Stand-in for MvvmCross: event arguments carrying one value.
using System;

namespace MvvmCross.Base
{
    public class MvxValueEventArgs<T> : EventArgs
    {
        public MvxValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
