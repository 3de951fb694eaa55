/*
 * Reads the VwFin_BoletoParcelaReceber view, named as a resource SQL file, inheriting every
 * BoletoParcelaReceberVO mapping and adding Convenio and Venda links.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Operacao.Atendimento;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto {
    [Table( Name = "VwFin_BoletoParcelaReceber", Description = "Tabela de Documentos Financeiros", IsView = true, Resource = "View.VwFin_BoletoParcelaReceber.sql" )]
    public class BoletoParcelaReceberVW : BoletoParcelaReceberVO {

		/// <summary>
		/// Both added relations are nullable.
		/// </summary>
		[BelongsTo( Name = "cConvenio", ForeignKey = "cConvenio", Description = "Código do Convenio", IsNullable = true )]
		public ConvenioVO Convenio { get; set; }

		[BelongsTo( Name = "cVenda", ForeignKey = "cVenda", IsNullable = true )]
		public VendaVO Venda { get; set; }
	}

}
