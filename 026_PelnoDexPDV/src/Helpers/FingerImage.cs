/*
 * Bundles a return code, an image byte buffer and unsigned width and height.
 */
namespace PelnoDex.PDV.Helpers
{
    internal struct FingerImage
    {
        public ControliD.RetCode ret;
        public byte[] imageBuf;
        public uint width;
        public uint height;
    }
}
