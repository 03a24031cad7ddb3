/*
 * Declares cdecl P/Invoke entry points into the native LCC25 command library, with one static
 * method for each exported function. Open returns an integer handle, and every other call except
 * List and IsOpen takes that handle as its first argument. LCCDataService keeps the handle, treats
 * a non-negative Open result as success, and treats any nonzero result from the getters and
 * setters it wraps as failure. Getters either fill a caller-supplied byte buffer or write back
 * through a ref argument.
 */
using System.Runtime.InteropServices;

namespace Thorlabs.Device.Plugin.Model
{
    public class LCC25CommandProvider
    {
        /// <summary>
        /// The runtime resolves this name through the normal DLL search the first time any method
        /// here is called, so a missing library shows up as DllNotFoundException at that first
        /// call, not when the class loads.
        /// </summary>
        public const string LibraryPath = "LCC25CommandLib_win32.dll";

        /// <summary>
        /// Fills the caller's buffer b, whose length is passed as size.
        /// </summary>
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int List(byte[] b, int size);

        /// <summary>
        /// LCCDataService calls this with 115200 baud and a timeout of 3, and uses any non-negative
        /// result as the device handle.
        /// </summary>
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Open(string serialNo, int nBaud, int timeout);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsOpen(string serialNo);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Close(int hdl);

        /// <summary>
        /// Reads into b, with limit as the buffer length the caller allows.
        /// </summary>
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Read(int hdl, byte[] b, int limit);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Write(int hdl, byte[] b, int size);

        /// <summary>
        /// The string is marshaled with the DllImport default character set, because no CharSet is
        /// given.
        /// </summary>
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Set(int hdl, string b, int size);

        /// <summary>
        /// The reply goes into b, and no length is passed, so the caller must size b for the
        /// longest reply.
        /// </summary>
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Get(int hdl, string str, byte[] b);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Purge(int hdl, int flag);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetTimeout(int hdl, int timeout);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetVoltage1(int hdl, double vol);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetVoltage2(int hdl, double vol);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetModulationFrequency(int hdl, double freq);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetOutputMode(int hdl, int mode);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetOutputEnable(int hdl, int enable);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetExternalModulation(int hdl, int mode);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetRemote(int hdl, int remote);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RestoreDefaultParameters(int hdl);

        /// <summary>
        /// The ref argument passes a pointer, so the native side writes the voltage straight into
        /// the caller's variable.
        /// </summary>
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVoltage1(int hdl, ref double vol);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVoltage2(int hdl, ref double vol);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetModulationFrequency(int hdl, ref double freq);

        /// <summary>
        /// Writes the raw mode number; LCCModel maps 0, 1 and 2 to its LCCOutputMode values.
        /// </summary>
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetOutputMode(int hdl, ref int outputmode);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetOutputEnable(int hdl, ref int enable);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetExternalModulation(int hdl, ref int externalmode);

        /// <summary>
        /// No buffer length is passed here either; LCCDataService supplies a buffer of MAX_BUFFER
        /// bytes.
        /// </summary>
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetId(int hdl, byte[] d);
    }
}
