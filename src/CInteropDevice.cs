/*
 * Wraps a pointer to a native device object created from a managed handle and forwards calls to
 * it. The constructor creates the native device and at once asks it for the current patch. Most
 * forwarding methods check the pointer for null and then do nothing or return false, while
 * GetMagicNumber and ReceiveString dereference it directly.
 */
using System;
using System.Runtime.InteropServices;

public partial class CInteropDevice : IDisposable
{
    /// <summary>
    /// Set once in the constructor and read by every forwarding method below.
    /// </summary>
    unsafe CNativeDevice* m_NativeDevice;
    public unsafe CInteropDevice(IntPtr ManagedHandle)
    {
        m_NativeDevice = null;

        // ToPointer passes the handle's raw address to the native factory.
        m_NativeDevice = CNativeDevice.CreateNativeDevice(ManagedHandle.ToPointer());

        // Dereferenced with no null check, unlike most methods below.
        m_NativeDevice->GetCurrentPatch();
    }

    public unsafe int GetMagicNumber()
    {
        return m_NativeDevice->GetMagicNumber();
    }

    public unsafe int ReceiveString(string s)
    {
        // Makes a null-terminated ANSI copy in unmanaged memory for the native call to read.
        IntPtr p = Marshal.StringToHGlobalAnsi(s);
        sbyte* cp = (sbyte*)p.ToPointer();
        int read = m_NativeDevice->ReceiveProgramDump(cp);
        // Frees that copy only after the native call has returned.
        Marshal.FreeHGlobal(p);
        return read;
    }

    public unsafe bool IsConnectedToHardware()
    {
        CNativeDevice* dev = m_NativeDevice;
        if (dev != null)
            return dev->IsConnectedToHardware();

        return false;
    }

    public unsafe bool CanWriteToFlash()
    {
        CNativeDevice* dev = m_NativeDevice;
        if (dev != null)
            return dev->IsConnectedToHardware();

        return false;
    }

    public int GetPatchSysexLength()
    {
        // Fixed value, independent of the native device.
        return 154;
    }

    public unsafe void RequestForegroundPatch()
    {
        CNativeDevice* dev = m_NativeDevice;
        if (dev != null)
            dev->RequestForegroundPatch();
    }

    public unsafe void RequestSpecificPatch(int bank, int prog)
    {
        CNativeDevice* dev = m_NativeDevice;
        if (dev != null)
            dev->RequestSpecificPatch(bank, prog);
    }

    public unsafe void SelectPatch(int bank, int patch)
    {
        CNativeDevice* dev = m_NativeDevice;
        if (dev != null)
            dev->SelectPatch(bank, patch);
    }

    // This code added to correctly implement the disposable pattern.
    protected virtual void Dispose(bool disposing)
    {
        // DisposeImpl runs only on the Dispose() path; a call with false does nothing.
        if (disposing)
        {
            DisposeImpl();
        }
    }

    // This code added to correctly implement the disposable pattern.
    public void Dispose()
    {
        // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
        Dispose(true);
        // Tells the runtime not to finalize this object after explicit disposal.
        GC.SuppressFinalize(this);
    }
}
