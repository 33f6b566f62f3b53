using System;
using System.Runtime.InteropServices;

// The native half of CInteropDevice, in unmanaged memory.
public unsafe struct CNativeDevice
{
    void* m_Handle;
    int m_MagicNumber;
    bool m_ConnectedToHardware;

    public static CNativeDevice* CreateNativeDevice(void* handle)
    {
        CNativeDevice* dev = (CNativeDevice*)Marshal.AllocHGlobal(sizeof(CNativeDevice));
        *dev = new CNativeDevice { m_Handle = handle };
        return dev;
    }

    // Each message goes to the MIDI port whole, then is flushed.
    void Send(params byte[] message)
    {
        var port = (System.IO.Stream)GCHandle.FromIntPtr((IntPtr)m_Handle).Target;
        port.Write(message);
        port.Flush();
    }

    // 7D is MIDI's manufacturer id for non-commercial use.
    public void RequestForegroundPatch()
    {
        Send(0xF0, 0x7D, 0x01, 0xF7);
    }

    // The answer shows the hardware is there.
    public void GetCurrentPatch()
    {
        RequestForegroundPatch();
    }

    public void RequestSpecificPatch(int bank, int prog)
    {
        Send(0xF0, 0x7D, 0x02, (byte)bank, (byte)prog, 0xF7);
    }

    // Bank select, then program change, on channel 1.
    public void SelectPatch(int bank, int patch)
    {
        Send(0xB0, 0x00, (byte)bank, 0xC0, (byte)patch);
    }

    // Hex text, two digits a byte; a whole patch dump (154 bytes, F0 ... F7) connects.
    public int ReceiveProgramDump(sbyte* dump)
    {
        byte[] bytes = Convert.FromHexString(new string(dump).Replace(" ", ""));
        if (bytes.Length == 154 && bytes[0] == 0xF0 && bytes[^1] == 0xF7)
        {
            m_ConnectedToHardware = true;
            m_MagicNumber = bytes[1] * 256 + bytes[2];
        }
        return bytes.Length;
    }

    public bool IsConnectedToHardware()
    {
        return m_ConnectedToHardware;
    }

    public int GetMagicNumber()
    {
        return m_MagicNumber;
    }
}

public partial class CInteropDevice
{
    // The null checks then skip every call.
    unsafe void DisposeImpl()
    {
        Marshal.FreeHGlobal((IntPtr)m_NativeDevice);
        m_NativeDevice = null;
    }
}
