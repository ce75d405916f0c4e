/*
 * Declares P/Invoke signatures for the Windows SetupAPI calls that open an INF-style file, walk
 * its sections and lines, read field text and close the file. The handle from SetupOpenInfFile
 * feeds the find and enum calls. A line search fills an INFCONTEXT, which the read and next-line
 * calls take by reference. The handle must be released with SetupCloseInfFile.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;


namespace ConfigParserAndValidator
{
    class SetUpApiFunctions
    {

        /// <summary>
        /// Opaque cursor for one line. Its layout and field order must match the native structure,
        /// and callers only pass it between calls without reading it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct INFCONTEXT
        {
            private IntPtr Inf;
            private IntPtr CurrentInf;
            private uint Section;
            private uint Line;

        }



        /// <summary>
        /// Called with an increasing EnumerationIndex until it returns false. RequiredSize reports
        /// the buffer length in characters, including the terminator.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupEnumInfSections", CharSet = CharSet.Unicode)]
        public static extern bool SetupEnumInfSections(IntPtr InfHandle, Int32 EnumerationIndex, StringBuilder ReturnBuffer, int ReturnBufferSize, out int RequiredSize);

        [DllImport("setupapi.dll", EntryPoint = "SetupOpenInfFile", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SetupOpenInfFile(string FileName, string InfClass, int InfStyle, out uint ErrorLine);

        [DllImport("setupapi.dll", EntryPoint = "SetupCloseInfFile", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern void SetupCloseInfFile(IntPtr infHandle);

        /// <summary>
        /// A null Key finds the first line of the section.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupFindFirstLine", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupFindFirstLine(IntPtr InfHandle, string Section, string Key, ref INFCONTEXT Context);


        /// <summary>
        /// Field 0 is the line's key and field 1 is its first value.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupGetStringField", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupGetStringField(ref INFCONTEXT Context, int FieldIndex, StringBuilder ReturnBuffer, int ReturnBufferSize, out int RequiredSize);

        [DllImport("setupapi.dll", EntryPoint = "SetupGetLineText", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupGetLineText(ref INFCONTEXT Context, IntPtr InfHandle, string Section, string Key, StringBuilder ReturnBuffer, int ReturnBufferSize, ref int RequiredSize);

        [DllImport("setupapi.dll", EntryPoint = "SetupFindNextLine", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupFindNextLine(ref INFCONTEXT ContextIn, out INFCONTEXT ContextOut);

        [DllImport("setupapi.dll", EntryPoint = "SetupFindNextMatchLine", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupFindNextMatchLine(ref INFCONTEXT ContextIn, string key, out INFCONTEXT ContextOut);


    }
}
