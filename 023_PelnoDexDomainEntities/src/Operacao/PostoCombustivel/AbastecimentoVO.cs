/*
 * Maps one fuel dispense record to the TbOpr_Abastecimento table. The class holds no logic, so its
 * rules live in the attributes the data framework reads. Each row must point to a pump nozzle. It
 * may also point to a tank, to an Atendimento and one of its items, and to a register opening.
 * Because those links are optional, a dispense row can be stored before it is linked to any of
 * them.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Enums.PostoCombustivel;
using System;

namespace PelnoDex.Domain.Entities.Operacao.PostoCombustivel
{
	[Table(Name = "TbOpr_Abastecimento", Description = "Tabela de Abastecimentos")]
	public class AbastecimentoVO : PelnoDexEntity
	{
		/// <summary>
		/// Nullable, so an unsaved instance can exist without a key; IncrementalKey marks it as the
		/// generated key column.
		/// </summary>
		[IncrementalKey]
		[Column(Name = "cAbastecimento", Header = "Código")]
		public virtual double? Id { get; set; }

		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
		public virtual EmpresaVO Empresa { get; set; }

		/// <summary>
		/// Required (IsNullable = false) and marked Lazy = false, so the nozzle is loaded together
		/// with the dispense instead of on first access.
		/// </summary>
		[BelongsTo(Name = "cPostoBombaBico", ForeignKey = "cPostoBombaBico", IsNullable = false, Lazy = false)]
		public virtual PostoCombustivelBombaBicoVO Bico { get; set; }

		[BelongsTo(Name = "cPostoTanque", ForeignKey = "cPostoTanque", IsNullable = true)]
		public virtual PostoCombustivelTanqueVO Tanque { get; set; }

		/// <summary>
		/// Indexed, and stored with its time part (IsOnlyDatePart = false), so two dispenses on the
		/// same day keep their distinct times.
		/// </summary>
		[Index]
		[Column(Name = "DataHora", Header = "Data", DbType = System.Data.DbType.DateTime, IsOnlyDatePart = false)]
		public virtual DateTime DataHora { get; set; }

		[Column(Name = "PrecoTotal", Header = "Preço Total")]
		public virtual decimal PrecoTotal { get; set; }

		/// <summary>
		/// Volume keeps three decimals, e.g. 25.125, and so does PrecoUnitario below, while
		/// PrecoTotal uses the column's default scale.
		/// </summary>
		[Column(Name = "VolumeTotal", Header = "Volume Total", Scale = 3)]
		public virtual decimal VolumeTotal { get; set; }

		[Column(Name = "Encerrante", Header = "Encerrante")]
		public virtual decimal Encerrante { get; set; }

		[Column(Name = "PrecoUnitario", Header = "Preço Unitário Bomba", Scale = 3)]
		public virtual decimal PrecoUnitario { get; set; }

		/// <summary>
		/// Atendimento and AtendimentoItem are separate optional links with their own foreign keys,
		/// so either one can be set alone.
		/// </summary>
		[BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Header = "Código Atendimento", IsNullable = true)]
		public virtual AtendimentoVO Atendimento { get; set; }

		[BelongsTo(Name = "cAtendimentoItem", ForeignKey = "cAtendimentoItem", Header = "Código do Item do Atendimento", IsNullable = true)]
		public virtual AtendimentoItemVO AtendimentoItem { get; set; }

		/// <summary>
		/// Indexed because it is an enum state column.
		/// </summary>
		[Index]
		[Column(Name = "Estado", Header = "Estado")]
		public virtual AbastecimentoEstadoEnum Estado { get; set; }

		[Column(Name = "IsLancamentoManual", Header = "É lançameto Manual")]
		public virtual bool IsLancamentoManual { get; set; }

		/// <summary>
		/// The text columns are capped at 30 and 10 characters.
		/// </summary>
		[Column(Name = "IdentificacaoId", Header = "Identificação", Length = 30, IsNullable = true)]
		public virtual string IdentificacaoId { get; set; }

		[Column(Name = "RegistroAbastecimentoId", Header = "Registro ID Automação", Length = 10, IsNullable = true)]
		public virtual string RegistroAbastecimentoId { get; set; }

		/// <summary>
		/// Optional link to the register opening.
		/// </summary>
		[BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "Código da Abertura da Registradora", IsNullable = true)]
		public virtual RegistradoraAberturaVO RegistradoraAbertura { get; set; }

		[Column(Name = "NumeroCOO", Header = "COO", IsNullable = true)]
		public virtual int? NumeroCOO { get; set; }

		[Column(Name = "IsPdv", Header = "É PDV?", IsNullable = true)]
		public virtual bool? IsPdv { get; set; }

		[Column(Name = "IsBloqueado", Header = "Está bloqueado?", IsNullable = true)]
		public virtual bool? IsBloqueado { get; set; }
	}
}
