// Stand-in for ACBrFramework's serial-port settings (ACBrDevice) and scale models (ModeloBal).
namespace ACBrFramework
{
    public class ACBrDevice
    {
        public string Porta { get; set; }

        public int Baud { get; set; }

        public bool ProcessMessages { get; set; }
    }
}

namespace ACBrFramework.BAL
{
    public enum ModeloBal
    {
        balNenhum,
        Filizola,
        Toledo
    }
}
