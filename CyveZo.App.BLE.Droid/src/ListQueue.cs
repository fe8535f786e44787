/*
 * First-in, first-out queue built on List<T>. Items enter only through Enqueue at the end and
 * leave from index 0 through Dequeue, so they come out in arrival order. The hidden Add, Insert,
 * Reverse and Sort overloads throw NotSupportedException. Because they use new rather than
 * override, that applies only to calls made through a ListQueue<T> reference; through a List<T> or
 * IList<T> reference, the base methods run.
 */
using System;
using System.Collections.Generic;

namespace CyveZo.App.BLE.Droid
{
    /// <summary>
    /// Supporting class that implements queue on top of list (<see cref="List{T}"/>)
    /// to provide dequeue function that differs from <see cref="Queue{T}"/>
    /// by returning the default value when the collection is empty.
    /// </summary>
    internal class ListQueue<T> : List<T>
    {
        new public void Add(T item)
        {
            throw new NotSupportedException();
        }

        new public void AddRange(IEnumerable<T> collection)
        {
            throw new NotSupportedException();
        }

        new public void Insert(int index, T item)
        {
            throw new NotSupportedException();
        }

        new public void InsertRange(int index, IEnumerable<T> collection)
        {
            throw new NotSupportedException();
        }

        new public void Reverse()
        {
            throw new NotSupportedException();
        }

        new public void Reverse(int index, int count)
        {
            throw new NotSupportedException();
        }

        new public void Sort()
        {
            throw new NotSupportedException();
        }

        new public void Sort(Comparison<T> comparison)
        {
            throw new NotSupportedException();
        }

        new public void Sort(IComparer<T> comparer)
        {
            throw new NotSupportedException();
        }

        new public void Sort(int index, int count, IComparer<T> comparer)
        {
            throw new NotSupportedException();
        }

        public void Enqueue(T item)
        {
            base.Add(item);
        }

        /// <summary>
        /// On an empty queue this returns default(T), such as null or 0, which cannot be told apart
        /// from a stored default value.
        /// </summary>
        public T Dequeue()
        {
            if (Count > 0)
            {
                T front = this[0];
                // RemoveAt(0) shifts every remaining element down one place, so each dequeue costs
                // time in proportion to Count.
                RemoveAt(0);
                return front;
            }

            return default(T);
        }

        public T Peek()
        {
            // Unlike Dequeue, this does not check for an empty queue: this[0] throws
            // ArgumentOutOfRangeException when Count is 0.
            return this[0];
        }
    }
}
