/*
 * Wraps a native capture-capabilities response handle. FromPointer turns a zero pointer into null
 * and otherwise builds the holder. The holder reads the native status and video capabilities
 * through the video manager, and CallDispose frees the native response.
 */
using System;
using System.Runtime.InteropServices;
using C = GooglePlayGames.Native.Cwrapper.VideoManager;
using GooglePlayGames.Native.Cwrapper;

namespace GooglePlayGames.Native.PInvoke
{
    internal class GetCaptureCapabilitiesResponse : BaseReferenceHolder
    {
        internal GetCaptureCapabilitiesResponse(IntPtr selfPointer)
                : base(selfPointer)
        {
        }

        protected override void CallDispose(HandleRef selfPointer)
        {
            C.VideoManager_GetCaptureCapabilitiesResponse_Dispose(SelfPtr());
        }

        internal CommonErrorStatus.ResponseStatus GetStatus()
        {
            return C.VideoManager_GetCaptureCapabilitiesResponse_GetStatus(SelfPtr());
        }

        internal bool RequestSucceeded()
        {
            // Any status value greater than zero counts as success; zero and negative values do
            // not.
            return GetStatus() > 0;
        }

        internal NativeVideoCapabilities GetData()
        {
            // The capabilities are read from this response's handle, so call this only while the
            // response is undisposed.
            return NativeVideoCapabilities.FromPointer(
                   C.VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(SelfPtr()));
        }

        internal static GetCaptureCapabilitiesResponse FromPointer(IntPtr pointer)
        {
            if (pointer.Equals(IntPtr.Zero))
            {
                return null;
            }
            return new GetCaptureCapabilitiesResponse(pointer);
        }
    }
}
