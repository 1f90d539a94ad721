/*
 * Allocates a managed byte array and pins it, so that native code can use its address while
 * managed code uses the array.
 */
using System;

using System.Runtime.InteropServices;

namespace Zennorio.ArborSonic3D.Utils
{
    unsafe class PinnedByteArray: DisposableObject
    {
        byte[] bytes;
        GCHandle handle;
        IntPtr pinnedRawDataPtr;

        public PinnedByteArray(int iLength)
        {
            this.bytes = new byte[iLength];
            this.handle = GCHandle.Alloc(this.bytes, GCHandleType.Pinned);
            // The address is taken once, after pinning; it stays fixed until Dispose frees the
            // handle.
            this.pinnedRawDataPtr = Marshal.UnsafeAddrOfPinnedArrayElement(bytes, 0);
        }

        public byte[] Bytes
        {
            get => this.bytes;
        }
        public IntPtr PinnedDataPtr
        {
            get => this.pinnedRawDataPtr;
        }

        protected override void Dispose(bool bIsDisposing)
        {
            if (!(this.IsDisposed))
            {
                this.RaiseDisposing(bIsDisposing);
                if (bIsDisposing)
                {
                    // The handle is freed only on explicit disposal, after RaiseDisposing.
                    this.handle.Free();
                }
            }

            base.Dispose(bIsDisposing);
        }
    }
}
