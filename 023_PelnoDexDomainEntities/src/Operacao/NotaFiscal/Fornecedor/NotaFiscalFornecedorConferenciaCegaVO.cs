/*
 * Maps a row of TbOpr_NotaFiscalFornecedorConferenciaCega to an object. For each operation it
 * records the linked supplier invoice, a confirmation step and a supervision step, each with its
 * own flags, user and timestamp, plus a free-text note. PrimeiroAnexo is not stored in the table.
 * The framework fills it from the correlated subquery that PrimeiroAnexoQuery returns, matched to
 * the outer row by company and operation.
 */
using System;
using System.Linq;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Upload;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [Table(Name = "TbOpr_NotaFiscalFornecedorConferenciaCega", 
        Description = "Tabela de Conferência Cega de Notas Fiscais de Fornecedores")]
    public class NotaFiscalFornecedorConferenciaCegaVO : PelnoDexEntity
    {
        #region Propriedades

        /// <summary>
        /// Part of the row's key. PrimeiroAnexoQuery correlates on this operation's Id and its
        /// Empresa.Id.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Stored in cNotaFiscalFornecedor and matched against the invoice's Numero column, not an
        /// id column.
        /// </summary>
        [BelongsTo(Name = "cNotaFiscalFornecedor", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada")]
        public NotaFiscalFornecedorVO NotaFiscalFornecedor { get; set; }

		[Column(Name = "IsConfirmada", Header = "IsConfirmada")]
        public Boolean IsConfirmada { get; set; }

		[Column(Name = "IsDivergente", Header = "IsDivergente")]
        public Boolean IsDivergente { get; set; }

		/// <summary>
		/// The confirmation and supervision users both point at cUsuario but sit in separate
		/// columns, and either may be null.
		/// </summary>
		[BelongsTo(Name = "cUsuarioConfirmacao", ForeignKey = "cUsuario", Description = "Código do Usuario", IsNullable = true)]
		public UsuarioVO UsuarioConfirmacao { get; set; }

		[Column(Name = "DataConfirmacao", Header = "Data Confirmação", 
			Description = "Data Confirmação", IsOnlyDatePart = false, IsNullable = true)]
		public DateTime? DataConfirmacao { get; set; }

		[Column(Name = "IsSupervisionada", Header = "IsSupervisionada")]
        public Boolean IsSupervisionada { get; set; }

		[Column(Name = "IsAceita", Header = "IsAceita")]
        public Boolean IsAceita { get; set; }

		[BelongsTo(Name = "cUsuarioSupervisao", ForeignKey = "cUsuario", Description = "Código do Usuario", IsNullable = true)]
		public UsuarioVO UsuarioSupervisao { get; set; }

		[Column(Name = "DataSupervisao", Header = "Data Supervisão", 
			Description = "Data Supervisão", IsOnlyDatePart = false, IsNullable = true)]
		public DateTime? DataSupervisao { get; set; }

		[Column(Name = "Observacao", Header = "Observacao", IsNullable = true, Length = 5000)]
        public String Observacao { get; set; }

		/// <summary>
		/// Computed by the application through a subquery. The framework looks up the method by the
		/// name in SubQueryFuncName, so renaming PrimeiroAnexoQuery without changing this string
		/// breaks the column.
		/// </summary>
		[Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
		public Double? PrimeiroAnexo { get; set; }

		/// <summary>
		/// Receives the outer query and the access path under which this entity appears in it, and
		/// returns the subquery to embed for PrimeiroAnexo.
		/// </summary>
		public Veltatec.Data.Framework.SqlCommand.QueryCommand PrimeiroAnexoQuery(Veltatec.Data.Framework.SqlCommand.QueryCommand fatherQuery,
			String accessPathReference)
		{
			// Both instances are used only inside the lambdas below, to name properties and
			// columns.
			ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();
			NotaFiscalFornecedorConferenciaCegaVO fiscalFornecedorConferenciaCega = new NotaFiscalFornecedorConferenciaCegaVO();

			// Projects ArquivoOperacaoVO.Operacao.Id, and Max(1) is applied to that projection
			// before the filters are attached.
			Veltatec.Data.Framework.SqlCommand.QueryCommand query = Veltatec.Data.Framework.SqlCommand.QueryCommand.OfSub(arquivoOperacao).Select(() => arquivoOperacao.Operacao.Id).Max(1);

			// Ties the subquery to the outer row. File rows must share the outer entity's
			// Operacao.Empresa.Id and Operacao.Id, both resolved through accessPathReference
			// against fatherQuery, so matching on id alone would ignore the company.
			return query.Where(Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
				() => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id,
										fatherQuery, accessPathReference,
										fiscalFornecedorConferenciaCega.Operacao.Empresa.Id),

				() => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id,
										fatherQuery, accessPathReference,
										fiscalFornecedorConferenciaCega.Operacao.Id)
			));
		}
		
		#endregion Propriedades

		#region Construtores
		/// <summary>
		/// Parameterless constructor, which PrimeiroAnexoQuery also calls to build its template
		/// instance.
		/// </summary>
		public NotaFiscalFornecedorConferenciaCegaVO()
		{
		}

		#endregion Construtores

	}
}
