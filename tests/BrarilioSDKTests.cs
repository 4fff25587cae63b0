/*
 * xUnit builds a fresh instance for each test, so the constructor runs before every test. It sets
 * MW_TAGS through libc setenv, which limits these tests to platforms that provide libc. It then
 * opens connection 1 and boots, and Dispose closes the connection afterward. The tests cover
 * connection return codes, settings that are set and read back, the clock date, the buffered tags,
 * the listener count, the version string and the output calls.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;
using static BelroNix.BrarilioSDK;

public class BrarilioSDKTests : IDisposable
{
    const string TwoTags = "001234567800000000 40ABCDEF0102030405";

    delegate void TagListener(int nbr);

    [DllImport("libc")]
    static extern int setenv(string name, string value, int overwrite);

    public BrarilioSDKTests()
    {
        setenv("MW_TAGS", TwoTags, 1);
        MW_Open(1);
        MW_BootDevice();
    }

    public void Dispose() => MW_Close();

    [Fact]
    public void Connection()
    {
        MW_Close();
        // The constructor left the connection open, so it is closed first, and port 0 then gives a
        // communication error for both open and boot.
        Assert.Equal((MW_ERROR_COM_ERROR, MW_ERROR_COM_ERROR), (MW_Open(0), MW_BootDevice()));
        // Device 2 gets a command timeout, while device 1 succeeds on the next line.
        Assert.Equal((MW_OK, MW_OK, MW_ERROR_CMD_TIMEOUT), (MW_Open(1), MW_BootDevice(), MW_OpenDevice(2)));
        Assert.Equal((MW_OK, MW_OK), (MW_OpenDevice(1), MW_ReadStatus()));
    }

    [Fact]
    public void Settings()
    {
        uint address = 0;
        int attenuator = 0, interval = 0, mode = 0;
        MW_ChangeAddress(7);
        MW_SetAttenuator(3);
        MW_SetInterval(250);
        MW_SetMode(MW_MODE_BUFFERED);
        MW_GetAddress(ref address);
        MW_GetAttenuator(ref attenuator);
        MW_GetInterval(ref interval);
        MW_GetMode(ref mode);
        Assert.Equal((7u, 3, 250, MW_MODE_BUFFERED), (address, attenuator, interval, mode));
        MW_ChangeAddress(1);
    }

    [Fact]
    public void Clock()
    {
        int year = 0, month = 0, day = 0, hour = 0, minute = 0, second = 0;
        MW_SetClock();
        MW_GetClock(ref year, ref month, ref day, ref hour, ref minute, ref second);
        // Only the date is compared, because the time read back moves on after MW_SetClock.
        Assert.Equal(DateTime.Today, new DateTime(year, month, day));
    }

    [Fact]
    public void Tags()
    {
        int nbr = 0, size = Marshal.SizeOf<IgTags>();
        IntPtr ids = Marshal.AllocHGlobal(MW_TAG_BUFFER_SIZE * size);
        MW_GetBuffer(ref nbr, ids, MW_TAG_BUFFER_SIZE);
        // The two records, hex-encoded and joined with a space, must reproduce the MW_TAGS string
        // exactly and in the same order.
        Assert.Equal((2, TwoTags), (nbr, Convert.ToHexString(Marshal.PtrToStructure<IgTags>(ids).tag) + " "
            + Convert.ToHexString(Marshal.PtrToStructure<IgTags>(ids + size).tag)));
    }

    [Fact]
    public void Listener()
    {
        int waiting = 0;
        // The lambda captures waiting, so the assertion depends on MW_Dispatch having called it
        // before returning, with the tag count of 2 from MW_TAGS.
        TagListener listener = nbr => waiting = nbr;
        MW_RegisterListener(listener);
        MW_Dispatch();
        MW_UnregisterListener();
        Assert.Equal(2, waiting);
    }

    [Fact]
    public void Version()
    {
        char[] version = new char[32];
        MW_GetVersionString(ref version[0], version.Length);
        Assert.Equal("MW stand-in 1.0", new string(version).TrimEnd('\0'));
    }

    [Fact]
    public void Outputs()
    {
        Assert.Equal((MW_OK, MW_OK, MW_OK), (MW_SetOutputPort(5), MW_SetOutput(1), MW_ClearOutput(0)));
    }
}
