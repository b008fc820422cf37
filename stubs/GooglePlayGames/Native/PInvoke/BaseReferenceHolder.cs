// Stand-in for the Google Play Games plugin's BaseReferenceHolder (third-party, not rebuilt): owns one native handle and
// frees it once, through the subclass's CallDispose, on Dispose or finalization.
using System;
using System.Runtime.InteropServices;

namespace GooglePlayGames.Native.PInvoke
{
	public abstract class BaseReferenceHolder : IDisposable
	{
		HandleRef selfPointer;

		protected BaseReferenceHolder(IntPtr pointer)
		{
			if (pointer == IntPtr.Zero) throw new InvalidOperationException("null native pointer");
			selfPointer = new HandleRef(this, pointer);
		}

		protected HandleRef SelfPtr()
		{
			if (selfPointer.Handle == IntPtr.Zero) throw new InvalidOperationException("used after Dispose");
			return selfPointer;
		}

		protected abstract void CallDispose(HandleRef selfPointer);

		public void Dispose() { Free(); GC.SuppressFinalize(this); }
		~BaseReferenceHolder() { Free(); }

		void Free()
		{
			if (selfPointer.Handle == IntPtr.Zero) return;
			CallDispose(selfPointer);
			selfPointer = new HandleRef(this, IntPtr.Zero);
		}
	}
}
