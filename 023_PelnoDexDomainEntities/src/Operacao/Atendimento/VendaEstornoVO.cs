/*
 * Maps the header of a sale return, keyed by its operation and tied to the original sale,
 * customer, CFOP and any own invoice generated. It tracks who last changed, billed or cancelled
 * the return and when, the returned quantity and value totals, and a state that starts as open.
 * The attachment column is not stored: the data layer fills it by calling PrimeiroAnexoQuery,
 * which builds a subquery tied to the outer query by company and operation.
 */
using System;
using System.Linq;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Enums.Atendimento;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Upload;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    [Table(Name = "TbOpr_VendaEstorno", Description = "Tabela de Estorno de Vendas")]
    public class VendaEstornoVO : PelnoDexEntity
    {
        /// <summary>
        /// The operation is the key part; return items point back here through cOperacao.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public OperacaoVO Operacao { get; set; }
        [BelongsTo(Name = "cVenda", ForeignKey = "cVenda", Description = "Código da Venda")]
        public VendaVO Venda { get; set; }
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa", IsNullable = true, Lazy = false)]
        public PessoaVO Pessoa { get; set; }
        [BelongsTo(Name = "cUsuarioUltimaAlteracao", ForeignKey = "cUsuario", Description = "Código do Usuário Estorno", IsNullable = true)]
        public UsuarioVO UsuarioUltimaAlteracao { get; set; }
        [Index]
        [Column(Name = "DataUltimaAlteracao", Header = "Data Alteração", Description = "Data da Última Alteração", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataUltimaAlteracao { get; set; }

        /// <summary>
        /// Billing and cancellation each keep their own user and timestamp pair, all nullable.
        /// </summary>
        [BelongsTo(Name = "cUsuarioFaturamento", ForeignKey = "cUsuario", Description = "Código do Usuário Faturamento", IsNullable = true)]
        public UsuarioVO UsuarioFaturamento { get; set; }
        [Index]
        [Column(Name = "DataFaturamento", Header = "Data Faturamento", Description = "Data do Faturamento", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataFaturamento { get; set; }

        [BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", Description = "Código do Usuário Cancelamento", IsNullable = true)]
        public UsuarioVO UsuarioCancelamento { get; set; }
        [Index]
        [Column(Name = "DataCancelamento", Header = "Data Cancelamento", Description = "Data do Cancelamento", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataCancelamento { get; set; }
        [Column(Name = "QuantidadeTotalDevolvida", Header = "Quantidade Devolvida", Description = "Quantidade Total Devolvida", Precision=15, Scale=4)]
        public decimal QuantidadeTotalDevolvida { get; set; }
        [Column(Name = "ValorTotalDevolvido", Header = "Valor Devolvido", Description = "Valor Total Devolvido")]
        public decimal ValorTotalDevolvido { get; set; }
        /// <summary>
        /// New rows default to EstornoEstadoEnum.Aberto, and the column is indexed.
        /// </summary>
        [Index]
        [Column(Name = "Estado", Header = "Estado", Description = "Estado do Estorno", Default = EstornoEstadoEnum.Aberto)]
        public EstornoEstadoEnum Estado { get; set; }
        /// <summary>
        /// Still mapped, so reads and writes keep the column, but any code using it gets an
        /// obsolete warning.
        /// </summary>
        [ColumnAttribute(Name = "IsConcluida", Header = "IsConcluida")]
        [Obsolete]
        public bool IsConcluida { get; set; }
        [ColumnAttribute(Name = "IsFaturada", Header = "IsFaturada", IsNullable = true, Default = false)]
        [Obsolete]
        public bool IsFaturada { get; set; }
        /// <summary>
        /// The key column below is sized for the 44-character NF-e access key.
        /// </summary>
        [ColumnAttribute(Name = "NotaDevolucaoFoiEmitidaPeloCliente", IsNullable = true, Default = false)]
        public bool NotaDevolucaoFoiEmitidaPeloCliente { get; set; }
        [ColumnAttribute(Name = "ChaveDevolucaoEmitidaPeloCliente", Length = 44, IsNullable = true)]
        public string ChaveDevolucaoEmitidaPeloCliente { get; set; }
        /// <summary>
        /// Computed by the application through a subquery rather than read from a table column;
        /// SubQueryFuncName names the method that builds it.
        /// </summary>
        [ColumnAttribute(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }

        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP", IsNullable = true)]
        public EfdCfopVO Cfop { get; set; }

        [BelongsTo(Name = "NumeroNF", ForeignKey = "Numero", Description = "Código da Nota Fiscal Própria Gerada", IsNullable = true)]
        public NotaFiscalPropriaVO NotaFiscalPropriaGerada { get; set; }

        /// <summary>
        /// Receives the outer query and the access path of this entity inside it, and returns a
        /// subquery over operation attachment records.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                // Both instances are empty templates: the lambdas read their property paths to
                // name columns, not to hold values.
                ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();
                VendaEstornoVO vendaEstorno = new VendaEstornoVO();
                // Selects the attachment's operation id and applies Max(1) to it.
                var query = QueryCommand.OfSub(arquivoOperacao).Select(() => arquivoOperacao.Operacao.Id).Max(1);

                // Adds two conditions tying the subquery to the outer query: the attachment's
                // company id must equal the outer return's operation company id, and its operation
                // id must equal the outer return's operation id, so only attachments of this
                // return's own operation count.
                return query.Where(DetachedCriteria.New(() => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, vendaEstorno.Operacao.Empresa.Id), () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, vendaEstorno.Operacao.Id)));
            }
            catch { throw; }
        }
    }
}
