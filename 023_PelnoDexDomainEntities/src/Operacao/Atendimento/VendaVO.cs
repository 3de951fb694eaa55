/*
 * Declares, through attributes, how a sale is stored in TbOpr_Venda: an incremental code with the
 * company as a composite key part, links to operation, attendance, optional pre-sale, own invoice
 * and register opening, and cancellation data. PrimeiroAnexo and HasEstorno are not plain columns
 * but come from subqueries named in their attributes; PrimeiroAnexoQuery builds one of them,
 * correlated to the outer sale query. DefaultText turns the code and client name into display
 * text, and DefaultTextExpressions lists the property paths that text relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.Atendimento;
namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    [Table(Name = "TbOpr_Venda", Description = "Tabela de Venda")]
    public class VendaVO : PelnoDexEntity
    {
        /// <summary>
        /// The setter is protected, so outside code cannot assign the code; with Empresa it forms
        /// the key.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cVenda", Header = "Código", Description = "Código da Venda")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Código da Empresa
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Código da Operação
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Data de Hora da Venda
        /// </summary>
        [Index]
        [Column(Name = "DataHora", Header = "DataHora", Description = "Data / Hora da Venda", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Data da Venda
        /// </summary>
        [Index]
        [Column(Name = "Data", Header = "Data", Description = "Data da Venda", IsNullable = true)]
        public DateTime Data { get; set; }

        /// <summary>
        /// Hora da Venda
        /// </summary>
        [Index]
        [Column(Name = "Hora", Header = "Hora", Description = "Hora da Venda", IsNullable = true)]
        public TimeSpan Hora { get; set; }

        /// <summary>
        /// The sale's attendance; GetDefaultText reaches the client name through
        /// Atendimento.Cliente.Pessoa.
        /// </summary>
        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código da Operação", IsNullable = false)]
        public AtendimentoVO Atendimento { get; set; }
        /// <summary>
        /// Estado da Venda
        /// </summary>
        [Index]
        [Column(Name = "Estado", Header = "Estado", Description = "Estado da Venda")]
        public VendaEstadoEnum Estado { get; set; }

        /// <summary>
        /// Pré-Venda de Origem (opcional)
        /// </summary>
        [BelongsTo(Name = "cPreVendaOrigem", ForeignKey = "cPreVenda", Description = "Código da Pré-Venda de Origem", IsNullable = true)]
        public PreVendaVO PreVendaOrigem { get; set; }

        /// <summary>
        /// Nota Fiscal Própria Gerada (opcional)
        /// </summary>
        [BelongsTo(Name = "NumeroNF", ForeignKey = "Numero", Description = "Código da Nota Fiscal Própria Gerada", IsNullable = true)]
        public NotaFiscalPropriaVO NotaFiscalPropria { get; set; }

        /// <summary>
        /// Código da Registradora de Abertura (opcional)
        /// </summary>
        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "Código da Registradora Abertura", IsNullable = true)]
        public RegistradoraAberturaVO RegistradoraAbertura { get; set; }


        /// <summary>
        /// Filled from the subquery returned by PrimeiroAnexoQuery, which is named as a string in
        /// SubQueryFuncName, so renaming the method requires changing this string too.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }
        /// <summary>
        /// Like PrimeiroAnexo, resolved through the subquery function named in SubQueryFuncName
        /// rather than a stored column.
        /// </summary>
        [Column(Name = "HasEstorno", Header = "Contém Estornos", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "HasEstornoQuery")]
        public EstornoEstadoEnum? HasEstorno { get; set; }

        /// <summary>
        /// Data e Hora em que a venda/pedido foi cancelada.
        /// </summary>
        [Column(Name = "DataHoraCancelamento", Header = "DataHora Cancelamento", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraCancelamento { get; set; }

        /// <summary>
        /// Usuário que realizou o cancelamento da venda/pedido.
        /// </summary>
        [BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioCancelamento { get; set; }

        #region Query de SubQueries

        /// <summary>
        /// Builds the correlated subquery for PrimeiroAnexo: fatherQuery is the outer query and
        /// accessPathReference the path to the sale inside it; the two criteria compare the file's
        /// operation company id and operation id with Operacao.Empresa.Id and Operacao.Id of that
        /// sale.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // Both instances are used only inside lambdas, to name typed property paths for the
            // query builder.
            var arquivoOperacao = new ArquivoOperacaoVO();
            var vendaVO = new VendaVO();

            // Sub-select over ArquivoOperacaoVO projecting the file's Operacao.Id, with Max(1)
            // applied to that projection.
            var query = QueryCommand.OfSub(arquivoOperacao)
                .Select( () => arquivoOperacao.Operacao.Id)
                .Max(1);

            //Inclui CriteriaInFather
            return query.Where(DetachedCriteria.New(
                        () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, vendaVO.Operacao.Empresa.Id),
                        () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, vendaVO.Operacao.Id)
                        )
                    );
        }
        #endregion

        /// <summary>
        /// Recomputed through GetDefaultText on every read, so changes to Id or the client chain
        /// show at once.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                return GetDefaultText();
            }
        }

        /// <summary>
        /// Picks one of three texts: base text when unsaved, the bare code when no client name is
        /// reachable, otherwise code and name; e.g. Id 15 with NomeRazao "N" gives "Venda: 15
        /// Cliente: N", while Id 15 with a null Cliente gives "15".
        /// </summary>
        private string GetDefaultText()
        {
            // An unsaved sale has no code to show, so the inherited text is used.
            if (!this.Id.HasValue)
            {
                return base.DefaultText;
            }

            // The null-conditional chain turns a missing Atendimento, Cliente or Pessoa into null,
            // handled the same as an empty name.
            if (string.IsNullOrEmpty(this.Atendimento?.Cliente?.Pessoa?.NomeRazao))
            {
                return Convert.ToString(this.Id);
            }
            // Reached only when the whole chain is non-null and the name non-empty, so these plain
            // member accesses cannot hit null.
            return string.Format("Venda: {0} Cliente: {1}", this.Id, this.Atendimento.Cliente.Pessoa.NomeRazao);
        }


        /// <summary>
        /// Lists the paths behind the display text: the code, Empresa.Id as the other key part, and
        /// the client name through the attendance.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                VendaVO entityInstance = this;
                return ExpressionList.New(() => entityInstance.Id, () => entityInstance.Empresa.Id, () => entityInstance.Atendimento.Cliente.Pessoa.NomeRazao);
            }
        }
    }
}
