namespace System.Runtime.InteropServices
{
    /// <summary>
    /// A pending native request: the instance is pinned by a GC handle that travels to native code
    /// as user data, together with the completion delegate, until <see cref="Free"/> releases it.
    /// </summary>
    public abstract class AsyncDelegateRef<TResult, TDelegate> where TDelegate : Delegate
    {
        protected readonly TaskCompletionSource<TResult> tcs = new TaskCompletionSource<TResult>(TaskCreationOptions.RunContinuationsAsynchronously);

        protected GCHandle handle;

        protected abstract TDelegate Delegate { get; }

        protected AsyncDelegateRef()
        {
            handle = GCHandle.Alloc(this);
        }

        protected void Free()
        {
            if (handle.IsAllocated)
            {
                handle.Free();
            }
        }

        public static explicit operator TDelegate(AsyncDelegateRef<TResult, TDelegate> value) => value.Delegate;

        public static explicit operator IntPtr(AsyncDelegateRef<TResult, TDelegate> value) => GCHandle.ToIntPtr(value.handle);
    }
}
