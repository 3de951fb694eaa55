/*
 * Holds one terminal reply from ReceiveGE: its id, payload size, raw bytes and decoded text.
 */
using System.Net.Sockets;

namespace PelnoDex.Web.Recursos.TerminalComandaGertec.Classes.Servidor
{
    public class TerminalGertecDados
    {
        #region base
        internal int Id;
        internal int Tamanho;
        internal byte[] Bytes;
        internal string Texto;
        #endregion
    }
}
