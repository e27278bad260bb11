/*
 * Counts references to a named shared disposable object and disposes that object when the count
 * drops to zero.
 */
using System;

namespace AssetBundler
{
    public class DisposableReference<T> : IDisposable where T : class, IDisposable
    {
        int referencedCount;
        string name;
        T content;

        bool isDisposed;

        public DisposableReference(string name, T content)
        {
            this.name = name;
            this.content = content;
        }

        public int Reference
        {
            get
            {
                return referencedCount;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public T Content
        {
            get
            {
                return content; 
            }
        }

        public void Retain()
        {
            referencedCount++;
        }

        /// <summary>
        /// Example: after two Retain calls the count is 2. The first Release gives 1 and returns
        /// false; the second gives 0, disposes the content and returns true. A Release with no
        /// prior Retain also disposes, since 0 becomes -1.
        /// </summary>
        public bool Release()
        {
            if (--referencedCount <= 0)
            {
                Dispose();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Marks the reference as disposed, then disposes and clears the content, so Content is
        /// null afterwards and a second call does nothing more.
        /// </summary>
        public void Dispose()
        {
            isDisposed = true;
            if (content != null)
            {
                content.Dispose();
                content = null;
            }
        }

        public bool IsDisposed 
        {
            get
            {
                return isDisposed;
            }
        }
    }
}
