/*
 * A typed wrapper over the framework WeakReference, letting callers read the target as T without
 * casting. It does not keep the object alive; Target turns null once the object has been
 * collected.
 */
namespace WelneTro.Theme.Helper
{
    using System;

    public class WeakReference<T> where T: class
    {
        private WeakReference m_InnerWeakReference;

        public WeakReference(T instance) : this(instance, false)
        {
        }

        /// <summary>
        /// The flag is passed straight to the inner reference; the one-argument constructor passes
        /// false.
        /// </summary>
        public WeakReference(T instance, bool trackResurection)
        {
            this.InnerWeakReference = new WeakReference(instance, trackResurection);
        }

        private WeakReference InnerWeakReference
        {
            get
            {
                return this.m_InnerWeakReference;
            }
            set
            {
                this.m_InnerWeakReference = value;
            }
        }

        public bool IsAlive
        {
            get
            {
                return this.InnerWeakReference.IsAlive;
            }
        }

        public T Target
        {
            get
            {
                // Returns null once the object has been collected; IsAlive can change between
                // calls, so check this result for null instead of relying on IsAlive first.
                return (this.InnerWeakReference.Target as T);
            }
        }

        public bool TrackResurrections
        {
            get
            {
                return this.InnerWeakReference.TrackResurrection;
            }
        }
    }
}
