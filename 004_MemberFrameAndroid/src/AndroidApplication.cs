/*
 * Declares the Android application class, which only forwards the runtime's native handle and
 * ownership to the shared base.
 */
using System;
using Android.App;
using Android.Runtime;

namespace Member.Frame.Android
{
    [Application]
    public class AndroidApplication : Member.Base.Android.AndroidApplication
    {
        public AndroidApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }
    }
}
