/*
 * Declares the managed P/Invoke signatures for a native controller library, along with the
 * constants and structs that callers use with them. Each extern method is resolved from
 * MWController_DLLVC.dll on its first call. Most of them return an int that callers can compare
 * with MW_OK and the negative MW_ERROR values declared here.
 */
using System;
using System.Runtime.InteropServices;

namespace BelroNix
{
    public class BrarilioSDK
    {
        // Number of tags from the controller that will be managed
        public const int MW_TAG_BUFFER_SIZE = 100;

        // MW tags types
        public const string MW_NORMAL_TAG = "00";
        /// <summary>
        /// Each short code string is followed by a readable name for the same tag type, such as
        /// "00" with "Normal".
        /// </summary>
        public const string MW_STG_NORMAL_TAG = "Normal";
        public const string MW_VIB_TAG = "40";
        public const string MW_STG_VIB_TAG = "Vibration";
        public const string MW_TEMP_TAG = "10";
        public const string MW_STG_TEMP_TAG = "Temperature";

        // Controller's operating modes
        public const int MW_MODE_DIRECT = 0;
        /// <summary>
        /// These are the values passed to MW_SetMode and written back by MW_GetMode.
        /// </summary>
        public const int MW_MODE_BUFFERED = 255;

        // Error codes
        public const int MW_OK = 0;
        /// <summary>
        /// Success is zero and every error code here is negative, so a result below zero signals
        /// failure.
        /// </summary>
        public const int MW_ERROR_COM_ERROR = -1;
        public const int MW_ERROR_CMD_TIMEOUT = -2;
        public const int MW_ERROR_DATA_ERROR = -3;
        public const int MW_ERROR_IO_ERROR = -4;


        /// <summary>
        /// With no CallingConvention set, these imports use the platform default, unlike
        /// MW_RegisterListener.
        /// </summary>
        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_BootDevice();

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_ChangeAddress(UInt32 address);

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_Close();

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_CloseDevice();

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_Dispatch();

        /// <summary>
        /// Because the parameter is ref, the native side writes straight into the caller's
        /// variable, which C# requires to be assigned before the call.
        /// </summary>
        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_GetAddress(ref UInt32 address);

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_GetAttenuator(ref Int32 attenuator);

        /// <summary>
        /// Since ids is a raw pointer, the caller allocates and frees that memory and must make it
        /// at least size bytes long.
        /// </summary>
        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_GetBuffer(ref int nbr, IntPtr ids, int size);

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_GetClock(ref Int32 year, ref Int32 month, ref Int32 day, ref Int32 hour, ref Int32 min, ref Int32 sec);

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_GetInterval(ref Int32 interval);

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_GetMode(ref Int32 mode);

        /// <summary>
        /// The caller passes the first element of a char array, for example ref buf[0], with its
        /// length as size. This call returns void, so there is no status to check.
        /// </summary>
        [DllImport("MWController_DLLVC.dll", CharSet = CharSet.Unicode)]
        public static extern void MW_GetVersionString(ref char buf, Int32 size);

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_Open(int PortNum);

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_OpenDevice(UInt32 address);

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_ReadStatus();

        /// <summary>
        /// The delegate is marshalled to a native function pointer, so the caller must keep it
        /// referenced until MW_UnregisterListener, or the garbage collector may reclaim it.
        /// </summary>
        [DllImport("MWController_DLLVC.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MW_RegisterListener(Delegate callback);

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_SetAttenuator(Int32 attenuator);

        /// <summary>
        /// MW_SetClock takes no arguments, while MW_GetClock reads six fields.
        /// </summary>
        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_SetClock();

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_SetInterval(UInt32 interval);

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_SetMode(int mode);

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_UnregisterListener();

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_SetOutput(int output);

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_ClearOutput(int output);

        [DllImport("MWController_DLLVC.dll")]
        public static extern int MW_SetOutputPort(int value);

        // Structs
        public struct TagStruct
        {
            /// <summary>
            /// These fields are managed types that are never passed to the native code.
            /// </summary>
            public string type;
            public string typeName;
            public string number;
            public decimal temperature;
        }

        // Struct returned by MW_GetBuffer C++ method
        public struct IgTags
        {
            // Tag ID
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public byte[] tag;
        }
    }
}
