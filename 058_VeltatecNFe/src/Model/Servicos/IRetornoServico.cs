using System;
using Veltatec.NFe.Model.Servicos.Recepcao;

namespace Veltatec.NFe.Model.Servicos
{
    /// <summary>
    /// Retorno de um serviço da SEFAZ: todo retorno traz cStat e xMotivo.
    /// </summary>
    public interface IRetornoServico
    {
        int cStat { get; }
        string xMotivo { get; }
    }

    /// <summary>
    /// Retorno da autorização: o do envio do lote (retEnviNFe) ou o do recibo (retConsReciNFe).
    /// </summary>
    public interface IRetEnviNFe : IRetornoServico
    {
        DateTime dhRecbto { get; }
        ProtNFe[] protNFe { get; }
    }
}
