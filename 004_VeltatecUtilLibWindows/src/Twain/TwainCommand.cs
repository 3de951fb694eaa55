/*
 * Enum of TWAIN commands, where Not is -1 and Null is 0.
 */
namespace Veltatec.Util.Lib.Windows.Twain
{
    public enum TwainCommand
    {
        Not = -1,
        Null = 0,
        TransferReady = 1,
        CloseRequest = 2,
        CloseOk = 3,
        DeviceEvent = 4
    }
}
