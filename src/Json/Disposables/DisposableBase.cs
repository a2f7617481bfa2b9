namespace Json.Disposables
{
    using System;

    /// <summary>
    /// Tracks only whether the instance was disposed; it owns no resources of its own, so
    /// subclasses override Dispose(bool) to release theirs.
    /// </summary>
    public abstract class DisposableBase : MarshalByRefObject, IDisposable
    {
        #region Fields

        /// <summary>
        /// Volatile so a disposal on one thread is seen by ThrowIfDisposed on another.
        /// </summary>
        private volatile bool disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DisposableBase"/> class.
        /// </summary>
        protected DisposableBase()
        {
            // Finalization is suppressed at construction, so Dispose(false) is never reached
            // through a finalizer of this class.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks for disposed.
        /// </summary>
        /// <exception cref="ObjectDisposedException">
        /// Thrown when the requested operation cannot be
        /// performed because the appropriate resource is disposed.
        /// </exception>
        protected void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        /// <summary>
        /// Marks the instance as disposed and, when disposing, suppresses finalization.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [is disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so subclass cleanup after the base call runs
            // only once.
            if (disposed)
            {
                return;
            }

            // The flag is set before the disposing check, so even a non-disposing call marks the
            // instance disposed.
            SetDisposed(true);

            if (!disposing)
            {
                return;
            }

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Explicit implementation: callers must cast to IDisposable or use a using block to
        /// dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
        }

        public bool IsDisposed() => disposed;

        private void SetDisposed(bool value) => disposed = value;

        #endregion
    }
}
