/*
 * Ways the monitor can reach the pump controller: a serial port or a TCP socket.
 */
namespace Veltatec.Bombas.Monitor.Enums
{
    public enum TipoConexaoEnum
    {
        PortaSerial,
        SocketTCP,
    }
}
