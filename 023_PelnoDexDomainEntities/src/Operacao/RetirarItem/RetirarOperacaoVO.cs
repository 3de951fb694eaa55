/*
 * Header of a withdrawal operation. It records the company, person, user and date, and can link to
 * an OperacaoVO and a NotaFiscalPropriaVO. Cancellation is kept on the same row as a date, a user
 * and a link to another RetirarOperacaoVO. Estado starts as Aberto and IsConfirmado as false, and
 * the two are stored independently.
 */
using Veltatec.Data.Framework.Attributes;
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.Estoque.Retirada;
using System;

namespace PelnoDex.Domain.Entities.Operacao.RetirarItem
{
	[Table(Name = "TbOpr_RetirarOperacao", Description = "Tabela de operação retirada")]
	public class RetirarOperacaoVO : PelnoDexEntity
	{
		/// <summary>
		/// The generated key can only be set from within the class hierarchy.
		/// </summary>
		[IncrementalKey]
		[Column(Name = "cRetirarOperacao", Description = "Código da Operação Retirada", Header = "Código")]
		public virtual double? Id { get; protected set; }

		[CompositeKeyPart]
		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
		public virtual EmpresaVO Empresa { get; set; }

		[BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Cliente Física")]
		public virtual PessoaVO Pessoa { get; set; }

		[BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = true)]
		public virtual OperacaoVO Operacao { get; set; }

		/// <summary>
		/// Indexed and stored with its time part.
		/// </summary>
		[Index]
		[Column(Name = "Data", IsOnlyDatePart = false, Header = "Data")]
		public virtual DateTime Data { get; set; }

		/// <summary>
		/// Usuario and UsuarioCancelamento both reference the user key cUsuario through different
		/// columns.
		/// </summary>
		[BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Usuário")]
		public virtual UsuarioVO Usuario { get; set; }

		/// <summary>
		/// The cancellation date and the cancellation user are nullable.
		/// </summary>
		[Column(Name = "DataCancelamento", Header = "Data Cancelamento", IsOnlyDatePart = false, IsNullable = true)]
		public virtual DateTime? DataCancelamento { get; set; }

		[BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", Description = "Usuário Cancelamento", IsNullable = true)]
		public virtual UsuarioVO UsuarioCancelamento { get; set; }

		/// <summary>
		/// Stored in a column named Numero that matches the invoice's Numero key.
		/// </summary>
		[BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal Própria", IsNullable = true)]
		public virtual NotaFiscalPropriaVO NotaFiscalPropria { get; set; }

		/// <summary>
		/// Self-reference: points to another RetirarOperacaoVO row through that table's own key,
		/// cRetirarOperacao.
		/// </summary>
		[BelongsTo(Name = "cRetirarOperacaoCancelamento", ForeignKey = "cRetirarOperacao", Description = "Retirar Operação Cancelamento", IsNullable = true)]
		public virtual RetirarOperacaoVO RetirarOperacaoCancelamento { get; set; }

		/// <summary>
		/// New rows default to RetiradaOperacaoEnum.Aberto.
		/// </summary>
		[Column(Name = "Estado", Header = "Estado", Description = "Estado Retirada Operacao", Default = RetiradaOperacaoEnum.Aberto)]
		public virtual RetiradaOperacaoEnum Estado { get; set; }

		/// <summary>
		/// Kept apart from Estado, defaulting to false.
		/// </summary>
		[Column(Name = "IsConfirmado", Header = "Confirmado?", Default = false)]
		public virtual bool IsConfirmado { get; set; }
	}
}
