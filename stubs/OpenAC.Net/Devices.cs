// Stand-in for OpenAC.Net.Devices (serial-port settings of a device).
namespace OpenAC.Net.Devices
{
    public class SerialConfig
    {
        public string Porta { get; set; }

        public int Baud { get; set; }

        public int TimeOut { get; set; }

        public bool ControlePorta { get; set; }
    }
}
