/*
 * Each test gets a fresh MemoryStream port wrapped in a GCHandle, drives the device, then checks
 * the bytes in the stream or the state left by hex dumps from Dump.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

public class CInteropDeviceTests
{
    readonly MemoryStream m_Port = new MemoryStream();
    readonly CInteropDevice m_Device;

    public CInteropDeviceTests()
    {
        m_Device = new CInteropDevice(GCHandle.ToIntPtr(GCHandle.Alloc(m_Port)));
    }

    static string Dump(int length)
    {
        // Subtracting 8 allows for six header digits and the two of F7, so Dump(154) gives 154
        // bytes.
        return "F0 7d 05" + new string('0', length * 2 - 8) + "F7";
    }

    [Fact]
    public void OpeningRequestsAndSelectionSendTheirMessages()
    {
        m_Device.RequestForegroundPatch();
        m_Device.RequestSpecificPatch(1, 2);
        m_Device.SelectPatch(3, 4);
        // The first F07D01F7 is sent on opening, the second by the explicit request.
        Assert.Equal("F07D01F7F07D01F7F07D020102F7B00003C004", Convert.ToHexString(m_Port.ToArray()));
    }

    [Fact]
    public void WholeDumpConnectsAndGivesTheMagicNumber()
    {
        Assert.Equal(154, m_Device.ReceiveString(Dump(m_Device.GetPatchSysexLength())));
        Assert.True(m_Device.IsConnectedToHardware());
        Assert.True(m_Device.CanWriteToFlash());
        Assert.Equal(0x7D05, m_Device.GetMagicNumber());
    }

    [Fact]
    public void OtherDumpsLeaveTheDeviceUnconnected()
    {
        m_Device.ReceiveString(Dump(153));
        // Length stays 154; only the leading F0 changes.
        m_Device.ReceiveString(Dump(154).Replace("F0", "00"));
        Assert.False(m_Device.IsConnectedToHardware());
        Assert.Equal(0, m_Device.GetMagicNumber());
    }

    [Fact]
    public void DisposedDeviceSendsNothing()
    {
        m_Device.ReceiveString(Dump(154));
        m_Device.Dispose();
        m_Device.SelectPatch(3, 4);
        m_Device.RequestForegroundPatch();
        // Only the 4-byte opening request remains.
        Assert.Equal(4, m_Port.Length);
        Assert.False(m_Device.IsConnectedToHardware());
    }
}
