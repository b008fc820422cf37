// Stand-in for the Google Play Games plugin's NativeVideoCapabilities (third-party, not rebuilt): a holder of a
// capabilities handle from the VideoManager handle table.
using System;
using System.Runtime.InteropServices;

namespace GooglePlayGames.Native.PInvoke
{
	public class NativeVideoCapabilities : BaseReferenceHolder
	{
		NativeVideoCapabilities(IntPtr selfPtr) : base(selfPtr) { }

		protected override void CallDispose(HandleRef selfPointer) { Cwrapper.VideoCapabilities.VideoCapabilities_Dispose(selfPointer); }

		/// <summary>Null for a zero pointer.</summary>
		public static NativeVideoCapabilities FromPointer(IntPtr pointer) => pointer == IntPtr.Zero ? null : new NativeVideoCapabilities(pointer);
	}
}
