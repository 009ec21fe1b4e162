using System;
using System.IO;
using System.Runtime.InteropServices;

namespace HK_Alvevan
{
    /// <summary>
    /// Mono looks for no native library in a plug-in's folder, so ICU is loaded by full path from
    /// the folder of this DLL: the data library first, so the common library finds it loaded.
    /// </summary>
    class NativeLoader
    {
        internal static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        /// <summary>
        /// The handle of ICU's common library, where AssemblyLoader finds the shaping function.
        /// </summary>
        internal static IntPtr IcuCommon;
        const int RTLD_NOW = 2;
        const int RTLD_GLOBAL = 0x100;

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern IntPtr LoadLibrary(string path);

        [DllImport("libdl.so.2")]
        static extern IntPtr dlopen(string path, int flags);

        public static void Load()
        {
            string folder = Path.GetDirectoryName(typeof(NativeLoader).Assembly.Location);
            if (IsWindows)
            {
                LoadLibrary(Path.Combine(folder, "icudt72.dll"));
                IcuCommon = LoadLibrary(Path.Combine(folder, "icuuc72.dll"));
            }
            else
            {
                dlopen(Path.Combine(folder, "libicudata.so.72.1.0.3"), RTLD_NOW | RTLD_GLOBAL);
                IcuCommon = dlopen(Path.Combine(folder, "libicuuc.so.72.1.0.3"), RTLD_NOW);
            }
        }
    }
}
