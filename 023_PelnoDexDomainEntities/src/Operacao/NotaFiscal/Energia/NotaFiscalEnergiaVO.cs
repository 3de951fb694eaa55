/*
 * Maps an energy invoice to TbOpr_NotaFiscalEnergia. The five members marked CompositeKeyPart
 * (number, person, model, series and company) identify a record together, while the operation,
 * connection type, voltage group, consumption code and account references are optional. Emitter
 * details are kept as separate text columns beside the optional EmitentePessoa reference, and tax
 * bases, rates, amounts and totals are kept as decimal columns. PrimeiroAnexo is computed rather
 * than stored: its column attribute names PrimeiroAnexoQuery, which builds a subquery over
 * ArquivoOperacaoVO correlated to the invoice through its Operacao.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.NotaFiscal;
using System;
using System.Linq;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Energia
{
    [Table(Name = "TbOpr_NotaFiscalEnergia", Description = "Tabela de Notas Fiscais de Energia")]
    public class NotaFiscalEnergiaVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// This is the first of five key parts, so a second invoice with the same number is a
        /// separate record when its person, model, series or company differs.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Numero", Header = "Número", Description = "Número da Nota")]
        public double Numero { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
        public PessoaVO Pessoa { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cNotaFiscalModelo", ForeignKey = "cNotaFiscalModelo", Description = "Código do Modelo")]
        public NotaFiscalModeloVO Modelo { get; set; }

        [CompositeKeyPart]
        [Column(Name = "Serie", Header = "Série", Description = "Série da Nota")]
        public string Serie { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// This reference is optional, but PrimeiroAnexoQuery matches uploads only through this
        /// operation's Id and company Id, so an invoice without an operation gives those criteria
        /// nothing to match.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = true)]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cTipoLigacaoEnergia", ForeignKey = "cTipoLigacaoEnergia", Description = "Tipo Ligação", IsNullable = true)]
        public TipoLigacaoEnergiaVO TipoLigacaoEnergia { get; set; }

        [BelongsTo(Name = "cGrupoTensaoEnergia", ForeignKey = "cGrupoTensaoEnergia", Description = "Grupo Tensão", IsNullable = true)]
        public GrupoTensaoEnergiaVO GrupoTensaoEnergia { get; set; }

        [BelongsTo(Name = "cCodigoConsumoEnergia", ForeignKey = "cCodigoConsumoEnergia", Description = "Código do Consumo", IsNullable = true)]
        public CodigoConsumoEnergiaVO CodigoConsumoEnergia { get; set; }

        [Column(Name = "UnidadeConsumidora", Header = "Unidade Consumidora")]
        public string UnidadeConsumidora { get; set; }
        
        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        /// <summary>
        /// Non-nullable, so an unset date is DateTime.MinValue rather than null; the same holds for
        /// DataLancamento.
        /// </summary>
        [Column(Name = "DataEmissao", Header = "DataEmissao")]
        public DateTime DataEmissao { get; set; }

        [Column(Name = "DataLancamento", Header = "DataLancamento")]
        public DateTime DataLancamento { get; set; }

        /// <summary>
        /// The column default of 0 equals the C# default of the enum, whatever member has value 0;
        /// EstadoDescricao beside it is free text that can be null.
        /// </summary>
        [Column(Name = "Estado", Header = "Estado NFe", Default = 0)]
        public NotaFiscalEnergiaEstado Estado { get; set; }

        [Column(Name = "EstadoDescricao", Header = "Descrição do Estado NFe", IsNullable = true)]
        public string EstadoDescricao { get; set; }

        [Column(Name = "Observacoes", Header = "Observações", Description = "Observações da Release", IsNullable = true, Length = 1000)]
        public string Observacoes { get; set; }

        //dadosEmitente
        [BelongsTo(Name = "cEmitentePessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa Destinatário", IsNullable = true)]
        public PessoaVO EmitentePessoa { get; set; }

        /// <summary>
        /// The emitter columns are nullable text filled independently of EmitentePessoa; nothing in
        /// this class copies them from that reference or keeps them in step with it.
        /// </summary>
        [Column(Name = "EmitenteNomeRazao", Header = "EmitenteNomeRazao", IsNullable = true)]
        public string EmitenteNomeRazao { get; set; }

        [Column(Name = "EmitenteApelidoFantasia", Header = "EmitenteApelidoFantasia", IsNullable = true)]
        public string EmitenteApelidoFantasia { get; set; }

        [Column(Name = "EmitenteCpfCnpj", Header = "EmitenteCpfCnpj", IsNullable = true)]
        public string EmitenteCpfCnpj { get; set; }

        [Column(Name = "EmitenteEndereco", Header = "EmitenteEndereco", IsNullable = true)]
        public string EmitenteEndereco { get; set; }

        [Column(Name = "EmitenteBairro", Header = "EmitenteBairro", IsNullable = true)]
        public string EmitenteBairro { get; set; }

        [Column(Name = "EmitenteCep", Header = "EmitenteCep", IsNullable = true)]
        public string EmitenteCep { get; set; }

        [Column(Name = "EmitenteMunicipio", Header = "EmitenteMunicipio", IsNullable = true)]
        public string EmitenteMunicipio { get; set; }

        [Column(Name = "EmitenteUF", Header = "EmitenteUF", IsNullable = true)]
        public string EmitenteUF { get; set; }

        [Column(Name = "EmitentePais", Header = "EmitentePais", IsNullable = true)]
        public string EmitentePais { get; set; }

        [Column(Name = "EmitenteTelefone", Header = "EmitenteTelefone", IsNullable = true)]
        public string EmitenteTelefone { get; set; }

        [Column(Name = "EmitenteRgIe", Header = "EmitenteRgIe", IsNullable = true)]
        public string EmitenteRgIe { get; set; }

        [Column(Name = "EmitenteInscricaoMunicipal", Header = "EmitenteInscricaoMunicipal", IsNullable = true)]
        public string EmitenteInscricaoMunicipal { get; set; }

        [Column(Name = "EmitenteInscricaoEstaduaSubstitutoTributario", Header = "EmitenteInscricaoEstaduaSubstitutoTributario", IsNullable = true)]
        public string EmitenteInscricaoEstaduaSubstitutoTributario { get; set; }

        [Column(Name = "EmitenteCNAE", Header = "EmitenteCNAE", IsNullable = true)]
        public string EmitenteCNAE { get; set; }

        [Column(Name = "EmitenteRegimeFiscal", Header = "EmitenteRegimeFiscal", IsNullable = true)]
        public string EmitenteRegimeFiscal { get; set; }

        // dadosImpostos
        [Column(Name = "BaseCalculoIcmsValor", Header = "BaseCalculoIcmsValor", Default = 0.0)]
        public decimal BaseCalculoIcmsValor { get; set; }

        /// <summary>
        /// Precision 15 with scale 8 leaves seven integer digits, so values up to 9999999.99999999
        /// fit.
        /// </summary>
        [Column(Name = "IcmsPercentual", Header = "IcmsPercentual", Default = 0.0, Precision = 15, Scale = 8)]
        public decimal IcmsPercentual { get; set; }

        [Column(Name = "IcmsValor", Header = "IcmsValor", Default = 0.0)]
        public decimal IcmsValor { get; set; }

        [Column(Name = "BaseCalculoPisValor", Header = "BaseCalculoPisValor", Default = 0.0)]
        public decimal BaseCalculoPisValor { get; set; }
        
        [Column(Name = "PisPercentual", Header = "PisPercentual", Default = 0.0, Scale = 4)]
        public decimal PisPercentual { get; set; }

        [Column(Name = "PisValor", Header = "PisValor", Default = 0.0)]
        public decimal PisValor { get; set; }

        [Column(Name = "BaseCalculoCofinsValor", Header = "BaseCalculoCofinsValor", Default = 0.0)]
        public decimal BaseCalculoCofinsValor { get; set; }
        
        [Column(Name = "CofinsValor", Header = "CofinsValor", Default = 0.0, Scale = 4)]
        public decimal CofinsValor { get; set; }

        [Column(Name = "CofinsPercentual", Header = "CofinsPercentual", Default = 0.0)]
        public decimal CofinsPercentual { get; set; }

        /// <summary>
        /// Totals are stored as supplied; this class computes none of them from the product,
        /// expense, discount or tax columns.
        /// </summary>
        [Column(Name = "TotalProdutosValor", Header = "TotalProdutosValor", Default = 0.0)]
        public decimal TotalProdutosValor { get; set; }

        [Column(Name = "OutrasDespesasValor", Header = "OutrasDespesasValor", Default = 0.0)]
        public decimal OutrasDespesasValor { get; set; }

        [Column(Name = "TotalNotaValor", Header = "TotalNotaValor", Default = 0.0)]
        public decimal TotalNotaValor { get; set; }

        [Column(Name = "DescontoValor", Header = "DescontoValor", Default = 0.0)]
        public decimal DescontoValor { get; set; }
        
        [BelongsTo(Name = "cContaContabil", ForeignKey = "cContaContabil", IsNullable = true)]
        public ContaContabilVO ContaContabil { get; set; }

        [Column(Name = "Pedido", Header = "Pedido", IsNullable = true)]
        public double Pedido { get; set; }
        
        /// <summary>
        /// Marked app-computed and sub-query, with the builder named through nameof so that
        /// renaming PrimeiroAnexoQuery keeps the attribute in step; the nullable type lets the
        /// property hold a missing result.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(PrimeiroAnexoQuery))]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// Builds the subquery for PrimeiroAnexo: over ArquivoOperacaoVO it selects the operation
        /// Id, applies Max(1), and filters by two criteria tying the upload's operation to the
        /// outer invoice's operation. fatherQuery is the enclosing query and accessPathReference
        /// the path by which that invoice is reached in it; both are passed unchanged to each
        /// EqProperty call.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            QueryCommand result;
            try
            {
                // Both fresh instances carry no data; they exist so the lambdas below can name
                // member paths on an upload and on an invoice.
                var arquivoUpload = new ArquivoOperacaoVO();
                var notaFiscal = new NotaFiscalEnergiaVO();
                var query = QueryCommand.OfSub(arquivoUpload).Select(() => arquivoUpload.Operacao.Id).Max(1);
                // One criterion matches the upload operation's company Id to the invoice's
                // Operacao.Empresa.Id, and the other matches the upload operation's Id to its
                // Operacao.Id. Both must hold, so an upload whose operation has the same Id but a
                // different company is excluded.
                result = query.Where(DetachedCriteria.New(
                    () => query.EqProperty(arquivoUpload.Operacao, arquivoUpload.Operacao.Empresa.Id, fatherQuery, accessPathReference, notaFiscal.Operacao.Empresa.Id),
                    () => query.EqProperty(arquivoUpload.Operacao, arquivoUpload.Operacao.Id, fatherQuery, accessPathReference, notaFiscal.Operacao.Id)
                ));

            } catch
            {
                throw;
            }

            // The built command is returned for the caller to embed; this method does not execute
            // it.
            return result;
        }

    }
}
