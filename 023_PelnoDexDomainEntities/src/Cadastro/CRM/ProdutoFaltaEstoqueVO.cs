/*
 * Records a product shortfall in TbCad_ProdutoFaltaEstoque, holding a requested Quantidade and an
 * Estoque figure for an optional product packaging or free-text Descricao. It can also link to an
 * atendimento, a client and a seller. Each row carries an Estado, declared to default to Aberto,
 * and three sets of stamps: creation (DataHora, Data, Usuario), finalization and cancellation,
 * each with its own user. Only the company and the creating user are declared non-nullable, and
 * every finalization and cancellation field is optional.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.CRM;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.CRM
{
	[Table(Name = "TbCad_ProdutoFaltaEstoque", Description = "Produto Falta Estoque")]
	public class ProdutoFaltaEstoqueVO : PelnoDexEntity
	{
		[IncrementalKey]
		[Column(Name = "cProdutoFaltaEstoque", Header = "Código", Description = "Código do Produto Falta Estoque")]
		public double? Id { get; set; }

		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Empresa", IsNullable = false)]
		public EmpresaVO Empresa { get; set; }

		[BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Atendimento", IsNullable = true)]
		public AtendimentoVO Atendimento { get; set; }

		/// <summary>
		/// Both ProdutoEmbalagem and the Descricao below are optional, and Descricao declares no
		/// length.
		/// </summary>
		[BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem", IsNullable = true)]
		public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

		[Column(Name = "Descricao", Header = "Descrição", IsNullable = true)]
		public string Descricao { get; set; }

		/// <summary>
		/// Precision 15 with scale 4 leaves 11 digits before the decimal point, so the largest
		/// value is 99999999999.9999. Quantidade below has the same shape.
		/// </summary>
		[Column(Name = "Estoque", Header = "Estoque", Default = 0, Precision = 15, Scale = 4, IsNullable = true)]
		public decimal Estoque { get; set; }

		/// <summary>
		/// Declared non-nullable with no column default. An unset C# decimal is 0, so that is what
		/// a new instance carries.
		/// </summary>
		[Column(Name = "Quantidade", Header = "Quantidade", Precision = 15, Scale = 4, IsNullable = false)]
		public decimal Quantidade { get; set; }

		[BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Cliente", IsNullable = true)]
		public ClienteVO Cliente { get; set; }

		[BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", Description = "Vendedor", IsNullable = true)]
		public VendedorVO Vendedor { get; set; }

		/// <summary>
		/// Indexed so rows can be filtered by state. The declared column default is
		/// ProdutoFaltaEstoqueEstadoEnum.Aberto.
		/// </summary>
		[Index]
		[Column(Name = "Estado", Header = "Estado", Description = "Estado do Atendimento", Default = ProdutoFaltaEstoqueEstadoEnum.Aberto)]
		public ProdutoFaltaEstoqueEstadoEnum Estado { get; set; }

		/// <summary>
		/// DataHora keeps the time part (IsOnlyDatePart = false), while Data has no such flag. Both
		/// are nullable and indexed.
		/// </summary>
		[Index]
		[Column(Name = "DataHora", Header = "DataHora", Description = "Data / Hora", IsOnlyDatePart = false, IsNullable = true)]
		public DateTime? DataHora { get; set; }

		[Index]
		[Column(Name = "Data", Header = "Data", Description = "Data", IsNullable = true)]
		public DateTime? Data { get; set; }

		[BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário", IsNullable = false)]
		public UsuarioVO Usuario { get; set; }

		/// <summary>
		/// The finalization stamps mirror the creation trio: an indexed date/time, an indexed date
		/// and UsuarioFinalizado, all nullable.
		/// </summary>
		[Index]
		[Column(Name = "DataHoraFinalizado", Header = "Data/Hora Finalizado", Description = "Data / Hora da Finalizado", IsOnlyDatePart = false, IsNullable = true)]
		public DateTime? DataHoraFinalizado { get; set; }

		[Index]
		[Column(Name = "DataFinalizado", Header = "Data Finalizado", Description = "Data da Finalizado", IsNullable = true)]
		public DateTime? DataFinalizado { get; set; }

		[BelongsTo(Name = "cUsuarioFinalizado", ForeignKey = "cUsuario", Description = "Código do Usuário Finalizado", IsNullable = true)]
		public UsuarioVO UsuarioFinalizado { get; set; }

		/// <summary>
		/// The cancellation stamps follow the same pattern with UsuarioCancelamento. This class
		/// does not check which of the finalization or cancellation sets is filled.
		/// </summary>
		[Index]
		[Column(Name = "DataHoraCancelamento", Header = "Data/Hora Cancelamento", Description = "Data / Hora da Cancelamento", IsOnlyDatePart = false, IsNullable = true)]
		public DateTime? DataHoraCancelamento { get; set; }

		[Index]
		[Column(Name = "DataCancelamento", Header = "Data Cancelamento", Description = "Data da Cancelamento", IsNullable = true)]
		public DateTime? DataCancelamento { get; set; }

		[BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", Description = "Código do Usuário Cancelamento", IsNullable = true)]
		public UsuarioVO UsuarioCancelamento { get; set; }
	}
}
