// Stand-in for the Control iD fingerprint reader SDK (class ControliD.CIDBio): no reader is attached
// here, so Init answers that no device was found and every capture fails the same way.
namespace ControliD
{
    public enum RetCode
    {
        ERROR_NO_DEVICE = -2,
        ERROR_UNKNOWN = -1,
        SUCCESS = 0
    }

    public class CIDBio
    {
        public static RetCode Init() => RetCode.ERROR_NO_DEVICE;

        public static RetCode Terminate() => RetCode.SUCCESS;

        public static string GetErrorMessage(RetCode ret) =>
            ret == RetCode.ERROR_NO_DEVICE ? "Leitor biométrico não encontrado." : $"Erro do leitor biométrico ({ret}).";

        public RetCode CaptureImage(out byte[] imageBuf, out uint width, out uint height)
        {
            imageBuf = null;
            width = height = 0;
            return RetCode.ERROR_NO_DEVICE;
        }

        public RetCode ExtractTemplateFromImage(uint width, uint height, byte[] imageBuf, out string template, out int quality)
        {
            template = null;
            quality = 0;
            return RetCode.ERROR_NO_DEVICE;
        }

        public RetCode MatchTemplates(string template1, string template2, out int score)
        {
            score = 0;
            return RetCode.ERROR_NO_DEVICE;
        }
    }
}
