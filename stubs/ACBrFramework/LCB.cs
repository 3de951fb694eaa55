// Stand-in for ACBrFramework.LCB (the serial barcode reader): no reader is attached, so nothing is
// ever read and OnLeCodigo never fires.
using System;

namespace ACBrFramework.LCB
{
    public class ACBrLCB
    {
        public ACBrDevice Device { get; } = new ACBrDevice();

        public bool Ativo { get; private set; }

        public string UltimaLeitura { get; private set; } = string.Empty;

        public event EventHandler OnLeCodigo;

        public void Ativar() => Ativo = true;

        public void Desativar() => Ativo = false;
    }
}
