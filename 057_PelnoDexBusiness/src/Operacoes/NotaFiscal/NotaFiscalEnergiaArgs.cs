using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Energia;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using System;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Objeto de entrada para a nota fiscal de energia
    /// </summary>
    public class NotaFiscalEnergiaArgs
    {
        #region Propriedades

        /// <summary>
        /// Usuário que está realizando a operação
        /// </summary>
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Pessoa destinatária da NF
        /// </summary>
        public PessoaVO Pessoa { get; set; }

        /// <summary>
        /// Modelo fiscal da NF
        /// </summary>
        public NotaFiscalModeloVO Modelo { get; set; }

        /// <summary>
        /// Empresa emitente da nota fiscal
        /// </summary>
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Tipo de ligação de energia
        /// </summary>
        public TipoLigacaoEnergiaVO TipoLigacaoEnergia { get; set; }

        /// <summary>
        /// Grupo de tensão de energia
        /// </summary>
        public GrupoTensaoEnergiaVO GrupoTensaoEnergia { get; set; }

        /// <summary>
        /// Código de consumo de energia
        /// </summary>
        public CodigoConsumoEnergiaVO CodigoConsumoEnergia { get; set; }

        /// <summary>
        /// CFOP da operação fiscal
        /// </summary>
        public EfdCfopVO Cfop { get; set; }

        /// <summary>
        /// Código da série fiscal
        /// </summary>
        public string Serie { get; set; }

        /// <summary>
        /// Número da nota fiscal
        /// </summary>
        public double Numero { get; set; }

        /// <summary>
        /// Unidade consumidora
        /// </summary>
        public string UnidadeConsumidora { get; set; }

        /// <summary>
        /// Data de emissão da NF
        /// </summary>
        public DateTime? DataEmissao { get; set; }

        /// <summary>
        /// Data de lançamento fiscal/financeiro
        /// </summary>
        public DateTime? DataLancamento { get; set; }

        /// <summary>
        /// Observações
        /// </summary>
        public string Observacoes { get; set; }

        /// <summary>
        /// Conta contábil usada no lançamento da nota fiscal. Como as demais referências deste
        /// objeto, não é inicializada aqui e permanece nula até ser atribuída por quem monta os
        /// argumentos; esta classe não valida nenhum campo, então obrigatoriedade, coerência entre
        /// datas e formato de série e unidade consumidora ficam a cargo de quem consome o objeto. O
        /// número da nota é double, portanto valores acima de 2^53 perdem precisão inteira, e as
        /// datas anuláveis distinguem "não informada" de uma data padrão.
        /// </summary>
        public ContaContabilVO ContaContabil { get; set; }

        #endregion
    }
}
