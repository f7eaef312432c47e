/*
 * Wraps a WeakReference; the implicit conversions let a field be assigned a T, read as a T, and
 * tested in an if for a live target.
 */
using System;

// weak link to a Unity object: a destroyed target reads as null
public struct Weak<T> where T : UnityEngine.Object
{
    private WeakReference m_ref;

    public Weak(T target)
    {
        m_ref = new WeakReference(target);
    }

    public T Target
    {
        get
        {
            T target = (m_ref == null) ? null : (T)m_ref.Target;
            // Unity's == null holds for a destroyed object, so such an object is returned as a
            // real null.
            return (target == null) ? null : target;
        }
    }

    public static implicit operator Weak<T>(T target) { return new Weak<T>(target); }
    public static implicit operator T(Weak<T> weak) { return weak.Target; }
    public static implicit operator bool(Weak<T> weak) { return weak.Target != null; }
}
