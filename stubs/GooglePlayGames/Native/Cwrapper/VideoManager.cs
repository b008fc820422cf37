// Stand-in for the Google Play Games plugin's C wrapper of the native video manager (native library, not rebuilt):
// a managed handle table holds the objects the native side would; a handle is a key into it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GooglePlayGames.Native.Cwrapper
{
	public static class CommonErrorStatus
	{
		public enum ResponseStatus { VALID = 1, VALID_BUT_STALE = 2, ERROR_LICENSE_CHECK_FAILED = -1, ERROR_INTERNAL = -2, ERROR_NOT_AUTHORIZED = -3, ERROR_VERSION_UPDATE_REQUIRED = -4, ERROR_TIMEOUT = -5 }
	}

	public static class VideoManager
	{
		sealed class CaptureCapabilitiesResponse { public CommonErrorStatus.ResponseStatus Status; }
		sealed class Capabilities { }
		static readonly Dictionary<IntPtr, object> handles = new Dictionary<IntPtr, object>();
		static long last;

		static IntPtr Add(object o) { lock (handles) { IntPtr p = new IntPtr(++last); handles[p] = o; return p; } }
		static T Get<T>(HandleRef self) where T : class
		{
			lock (handles) {
				if (handles.TryGetValue(self.Handle, out object o) && o is T t) return t;
				throw new InvalidOperationException("no native object at handle " + self.Handle);
			}
		}
		internal static void Free(HandleRef self) { lock (handles) handles.Remove(self.Handle); }

		/// <summary>What the native side hands a capture-capabilities fetch callback: a new response handle with this status.</summary>
		public static IntPtr VideoManager_GetCaptureCapabilitiesResponse_New(CommonErrorStatus.ResponseStatus status) => Add(new CaptureCapabilitiesResponse { Status = status });
		public static void VideoManager_GetCaptureCapabilitiesResponse_Dispose(HandleRef self) => Free(self);
		public static CommonErrorStatus.ResponseStatus VideoManager_GetCaptureCapabilitiesResponse_GetStatus(HandleRef self) => Get<CaptureCapabilitiesResponse>(self).Status;
		/// <summary>A new capabilities handle owned by the caller (freed through VideoCapabilities.VideoCapabilities_Dispose); zero when the response failed.</summary>
		public static IntPtr VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(HandleRef self) =>
			Get<CaptureCapabilitiesResponse>(self).Status > 0 ? Add(new Capabilities()) : IntPtr.Zero;
	}

	public static class VideoCapabilities
	{
		public static void VideoCapabilities_Dispose(HandleRef self) => VideoManager.Free(self);
	}
}
