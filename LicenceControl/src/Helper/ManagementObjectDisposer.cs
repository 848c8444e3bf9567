/*
 * Collects disposable objects and disposes them in reverse order of Add, so the last one added
 * goes first. Every disposal is attempted even when earlier ones throw, and the first exception is
 * rethrown after the list is cleared. Add returns its argument so objects can be registered inline
 * as they are created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace LicenceControl.Helper
{
    public class ManagementObjectDisposer : IDisposable
    {
        private List<IDisposable> disposables = new List<IDisposable>();

        public static void DisposeOne(IDisposable disposable)
        {
            // Calls Dispose through the ManagementBaseObject type, so the method bound is the one
            // that type exposes rather than the one reached through the IDisposable interface.
            if (disposable is ManagementBaseObject managementBaseObject)
                managementBaseObject.Dispose();
            else
                disposable.Dispose();
        }

        public void Dispose()
        {
            Exception exception = null;
            foreach (IDisposable disposable in disposables.Reverse<IDisposable>())
            {
                try
                {
                    DisposeOne(disposable);
                }
                catch (Exception ex)
                {
                    if (exception == null)
                        exception = ex;
                }
            }
            // Cleared before rethrowing, so a second Dispose call does nothing.
            disposables.Clear();
            if (exception != null)
                throw exception;
        }

        public T Add<T>(T disposable)
          where T : IDisposable
        {
            disposables.Add(disposable);
            return disposable;
        }
    }
}
