/*
 * Records one final Encerrante reading for each nozzle within each register opening. The nozzle
 * and opening pair is the composite key, so a nozzle has at most one final reading per opening.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;

namespace PelnoDex.Domain.Entities.Operacao.PostoCombustivel
{
	[Table(Name = "TbOpr_PostoCombustivelEncerranteLeituraFinalBico", Description = "Tabela Bico de Leitura Final Encerrante de Combustível")]
	public class PostoCombustivelEncerranteLeituraFinalBicoVO : PelnoDexEntity
	{
		[CompositeKeyPart]
		[BelongsTo(Name = "cPostoBombaBico", ForeignKey = "cPostoBombaBico", Description = "")]
		public virtual PostoCombustivelBombaBicoVO Bico { get; set; }

		[CompositeKeyPart]
		[BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "")]
		public virtual RegistradoraAberturaVO RegistradoraAbertura { get; set; }

		/// <summary>
		/// The reading itself; only this value varies for a given nozzle and opening.
		/// </summary>
		[Column(Name = "Encerrante", Header = "Encerrante", Description = "Encerrante")]
		public virtual decimal Encerrante { get; set; }
	}
}
