using System;
using System.Runtime.InteropServices;

namespace HK_Alvevan
{
    /// <summary>
    /// Shapes Arabic through ICU's u_shapeArabic: letters become their joined presentation forms,
    /// still in logical order.
    /// </summary>
    class AssemblyLoader
    {
        /// <summary>
        /// UChar buffers are UTF-16, so the delegate is marshalled as Unicode.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate int ShapeArabic(string source, int sourceLength, [Out] char[] dest, int destSize, uint options, ref int errorCode);

        const uint U_SHAPE_LETTERS_SHAPE = 8;
        static ShapeArabic shapeArabic;

        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        static extern IntPtr GetProcAddress(IntPtr module, string name);

        [DllImport("libdl.so.2")]
        static extern IntPtr dlsym(IntPtr handle, string name);

        public static void Initialize()
        {
            IntPtr function = NativeLoader.IsWindows
                ? GetProcAddress(NativeLoader.IcuCommon, "u_shapeArabic_72")
                : dlsym(NativeLoader.IcuCommon, "u_shapeArabic_72");
            shapeArabic = Marshal.GetDelegateForFunctionPointer<ShapeArabic>(function);
        }

        public static string Process(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;

            // Shaping never lengthens the text: a lam-alef pair becomes one character.
            var shaped = new char[text.Length];
            int errorCode = 0;
            int length = shapeArabic(text, text.Length, shaped, shaped.Length, U_SHAPE_LETTERS_SHAPE, ref errorCode);
            // ICU reports failures as positive codes; the text then stays as it was.
            return errorCode > 0 ? text : new string(shaped, 0, length);
        }
    }
}
