// Stand-in for NetOffice's core (NetOffice.dll): NuGet does not serve NetOffice and Office cannot run
// here. COMObject is a plain object; collections hold the in-memory objects of the stand-in Office.
using System;
using System.Collections;
using System.Collections.Generic;

namespace NetOffice
{
    public interface ICOMObject : IDisposable
    {
    }

    public class COMObject : ICOMObject
    {
        public Invoker Invoker
        {
            get { return Invoker.Default; }
        }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>Late-bound calls, by reflection on the stand-in's objects.</summary>
    public class Invoker
    {
        public static readonly Invoker Default = new Invoker();

        public object PropertyGet(object comObject, string name, object[] paramsArray)
        {
            return comObject.GetType().GetProperty(name).GetValue(comObject, paramsArray);
        }
    }

    public class Core
    {
        public static readonly Core Default = new Core();

        /// <summary>The stand-in's objects need no wrapper: the proxy is the object.</summary>
        public COMObject CreateObjectFromComProxy(ICOMObject caller, object comProxy)
        {
            return comProxy as COMObject;
        }
    }

    public class Collection : COMObject, IEnumerable
    {
        protected readonly ArrayList items = new ArrayList();

        public int Count
        {
            get { return items.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class Collection<T> : Collection, IEnumerable<T>
    {
        /// <summary>One-based, as in Office.</summary>
        public T this[int index]
        {
            get { return (T)items[index - 1]; }
        }

        public void Add(T item)
        {
            items.Add(item);
        }

        public void Insert(int index, T item)
        {
            items.Insert(index, item);
        }

        public void Remove(T item)
        {
            items.Remove(item);
        }

        public new IEnumerator<T> GetEnumerator()
        {
            foreach (T item in items.ToArray())
                yield return item;
        }
    }
}
