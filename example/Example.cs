/*
 * Opens a device on an in-memory port, sends a patch selection and request, prints the bytes
 * written, then feeds back a whole hex dump.
 */
#:project ../src/InteropDevice.csproj
using System.Runtime.InteropServices;

var port = new MemoryStream();
using var device = new CInteropDevice(GCHandle.ToIntPtr(GCHandle.Alloc(port)));
device.SelectPatch(0, 5);
device.RequestSpecificPatch(0, 5);
Console.WriteLine("Sent: " + Convert.ToHexString(port.ToArray()));
// Six header digits, 300 zeros and F7 make 308 digits, which is 154 bytes, the length the tests
// treat as a whole dump.
int read = device.ReceiveString("F07D05" + new string('0', 300) + "F7");
Console.WriteLine($"Read {read}, magic {device.GetMagicNumber():X4}, connected {device.IsConnectedToHardware()}");
