/*
 * Prints the library version, then connects on the port number given as the first command-line
 * argument, boots the device and opens device 1. It sets and reads back the clock and the buffered
 * mode, and prints each call's return code next to the values read. A listener that prints the
 * count of waiting tags is registered before dispatch. Buffered tags are then read into unmanaged
 * memory and printed as hex before the output is set and everything is closed.
 */
using System;
using System.Runtime.InteropServices;
using static BelroNix.BrarilioSDK;

int year = 0, month = 0, day = 0, hour = 0, minute = 0, second = 0, mode = 0, nbr = 0, size = Marshal.SizeOf<IgTags>();
char[] version = new char[64];
MW_GetVersionString(ref version[0], version.Length);
Console.WriteLine(new string(version).TrimEnd('\0'));
Console.WriteLine($"Open {MW_Open(int.Parse(args[0]))}, boot {MW_BootDevice()}, device {MW_OpenDevice(1)}");
Console.WriteLine($"Clock {MW_SetClock()}, {MW_GetClock(ref year, ref month, ref day, ref hour, ref minute, ref second)}: {year}-{month}-{day} {hour}:{minute}:{second}");
Console.WriteLine($"Mode {MW_SetMode(MW_MODE_BUFFERED)}, {MW_GetMode(ref mode)}: {mode}");
TagListener listener = waiting => Console.WriteLine($"{waiting} tags waiting");
Console.WriteLine($"Listener {MW_RegisterListener(listener)}, dispatch {MW_Dispatch()}");
// Room for MW_TAG_BUFFER_SIZE records of the marshalled struct size, and nbr receives how many
// were filled.
IntPtr ids = Marshal.AllocHGlobal(MW_TAG_BUFFER_SIZE * size);
Console.WriteLine($"Buffer {MW_GetBuffer(ref nbr, ids, MW_TAG_BUFFER_SIZE)}");
for (int i = 0; i < nbr; i++)
    Console.WriteLine(Convert.ToHexString(Marshal.PtrToStructure<IgTags>(ids + i * size).tag));
Console.WriteLine($"Output {MW_SetOutput(1)}, close device {MW_CloseDevice()}, close {MW_Close()}");
// Keeps the delegate reachable up to here, so it is not collected while the native side may still
// call it.
GC.KeepAlive(listener);

delegate void TagListener(int nbr);
