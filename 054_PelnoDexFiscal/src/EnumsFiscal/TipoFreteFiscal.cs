/*
 * Freight contracting modes with explicit values 0 to 4, then 9 for no transport. Because of this
 * gap, values are not contiguous.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum TipoFreteFiscal : int {
        ContratacaoDoFretePorContaDoRemetenteCIF = 0,
        ContratacaoDoFretePorContaDoDestinatarioFOB = 1,
        ContratacaoDoFretePorContaDeTerceiros = 2,
        TransporteProprioPorContaDoRemetente = 3,
        TransporteProprioPorContaDoDestinatario = 4,
        SemOcorrenciaDeTransporte = 9,
    }
}
