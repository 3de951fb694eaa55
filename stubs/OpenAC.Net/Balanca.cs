// Stand-in for OpenAC.Net.Balanca (scale over a serial device): no scale is attached, so the plate is
// always empty and a reading gives zero.
using OpenAC.Net.Devices;

namespace OpenAC.Net.Balanca
{
    public enum ProtocoloBalanca
    {
        Toledo,
        Filizola
    }

    public class OpenBal<TConfig> where TConfig : SerialConfig, new()
    {
        public TConfig Device { get; } = new TConfig();

        public ProtocoloBalanca Protocolo { get; set; }

        public bool Conectado { get; private set; }

        public void Conectar() => Conectado = true;

        public void Desconectar() => Conectado = false;

        public decimal LerPeso() => 0m;
    }
}
