using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Veltatec.Util.Lib.Windows.Twain
{
    /// <summary>
    /// Data groups (Flags) indicating what kind of data is being acquired.
    /// </summary>
    [Flags]
    internal enum TwDG : short
    {
        /// <summary>
        /// Control part of the triplet.
        /// </summary>
        Control = 0x0001,

        /// <summary>
        /// Image part of the triplet.
        /// </summary>
        Image = 0x0002,

        /// <summary>
        /// Audio part of the triplet.
        /// </summary>
        Audio = 0x0004
    }

    /// <summary>
    /// Capabilities / Operations used by the application.
    /// </summary>
    internal enum TwCap : short
    {
        /// <summary>
        /// Capability identifiers exchanged with the source; values must not be renumbered.
        /// </summary>
        XferCount = 0x0001,
        ICompression = 0x0100,
        IPixelType = 0x0101,
        IUnits = 0x0102,
        IXferMech = 0x0103
    }

    /// <summary>
    /// Describes the container being used to get the capability value from the Source.
    /// </summary>
    internal enum TwOn : short
    {
        /// <summary>
        /// Container type codes; the numeric values must match what the source sends.
        /// </summary>
        Array = 0x0003,
        Enum = 0x0004,
        One = 0x0005,
        Range = 0x0006,
        /// <summary>
        /// unchecked is needed because 0xFFFF does not fit a signed short; the value is -1.
        /// </summary>
        DontCare = unchecked((short)0xFFFF),
    }

    /// <summary>
    /// Pack = 2 keeps the field layout the native interface expects; changing it shifts Message.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct TwEvent
    {
        public IntPtr EventPtr;

        /// <summary>
        /// Holds a scanner message code as returned from the source.
        /// </summary>
        public short Message;
    }
}
