using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using System;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Argumentos para construção de nota fiscal de serviço
    /// conforme os modelos de NF de fornecedores
    /// </summary>
    public class NotaFiscalServicoFornecedorArgs
    {
        /// <summary>
        /// Usuário que está gerando a nota fiscal
        /// </summary>
        public UsuarioVO Usuario { get; set; }
        /// <summary>
        /// Pessoa que está recebendo a nota fiscal
        /// </summary>
        public PessoaVO Pessoa { get; set; }
        /// <summary>
        /// Modelo de nota fiscal que está sendo utilizado
        /// </summary>
        public NotaFiscalModeloVO Modelo { get; set; }
        /// <summary>
        /// Empresa para qual a nota fiscal está sendo gerada
        /// </summary>
        public EmpresaVO Empresa { get; set; }
        /// <summary>
        /// CFOP utilizado
        /// </summary>
        public EfdCfopVO Cfop { get; set; }
        /// <summary>
        /// Série a ser utilizado /atualizado
        /// </summary>
        public String Serie { get; set; }
        /// <summary>
        /// Número da nota a ser utilizado /atualizado
        /// </summary>
        public double Numero { get; set; }
        /// <summary>
        /// referencia da cliente sobre a nota
        /// que está sendo gerada.
        /// </summary>
        public double UnidadeConsumidora { get; set; }
        /// <summary>
        /// data de emissão da nota.
        /// </summary>
        public DateTime? DataEmissao { get; set; }
        /// <summary>
        /// data de lanc. para gerar o lancamento contabil na Data de Lancamento
        /// </summary>
        public DateTime? DataLancamento { get; set; }

        /// <summary>
        /// Free-text notes for the invoice. This class only carries them and sets no length limit;
        /// like the other reference-type members, they stay null unless the caller assigns them.
        /// The value types behave differently: Numero and UnidadeConsumidora default to zero rather
        /// than null, so an unset number looks like a real zero. DataEmissao and DataLancamento are
        /// nullable, so an unset date can be told apart from a chosen one.
        /// </summary>
        public String Observacoes { get; set; }
    }
}
