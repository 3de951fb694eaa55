// Stand-in for ACBrFramework.BAL (the check-out scale): no scale is attached, so the plate is always
// empty and a reading gives zero.
namespace ACBrFramework.BAL
{
    public class ACBrBAL : System.IDisposable
    {
        public ACBrDevice Device { get; } = new ACBrDevice();

        public ModeloBal Modelo { get; set; }

        public string Porta { get => Device.Porta; set => Device.Porta = value; }

        public bool Ativo { get; private set; }

        public void Ativar() => Ativo = true;

        public void Desativar() => Ativo = false;

        public decimal LePeso(int timeOut) => 0m;

        public void Dispose() => Desativar();
    }
}
