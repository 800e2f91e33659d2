using UnityEngine;

/// <summary>
/// holds an object and destroys it when its reference count drops to zero
/// </summary>
internal class RefCountObj<T> where T : Object
{
    public RefCountObj(T obj)
    {
        this.obj = obj;
        RefCount = 0;
    }

    public T obj { get; private set; }

    public int RefCount { get; private set; }

    public void AddRef()
    {
        RefCount++;
    }

    /// <summary>
    /// The count never drops below zero. When it reaches zero, the object is destroyed and obj is
    /// cleared, so obj is null afterwards.
    /// </summary>
    public int DecRef()
    {
        RefCount--;
        if (RefCount < 0)
        {
            RefCount = 0;
        }
        if (RefCount == 0)
        {
            Object.Destroy(obj);
            obj = null;
        }
        return RefCount;
    }
}

/// <summary>
/// holds an object and destroys it immediately (assets allowed) when its reference count drops to zero
/// </summary>
internal class RefCountObjImmediate<T> where T : Object
{
    public RefCountObjImmediate(T obj)
    {
        this.obj = obj;
        RefCount = 0;
    }

    public T obj { get; private set; }

    public int RefCount { get; private set; }

    public int AddRef()
    {
        RefCount++;
        return RefCount;
    }

    public int DecRef()
    {
        RefCount--;
        if (RefCount < 0)
        {
            RefCount = 0;
        }
        if (RefCount == 0)
        {
            // The true flag lets DestroyImmediate remove assets as well as scene objects, unlike
            // the deferred Destroy in RefCountObj.
            Object.DestroyImmediate(obj, true);
            obj = null;
        }
        return RefCount;
    }
}
