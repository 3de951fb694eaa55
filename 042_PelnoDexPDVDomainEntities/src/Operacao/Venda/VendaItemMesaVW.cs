/*
 * Maps a row of the comanda view for table service. It pairs a sale with its comanda and net total
 * and builds a display text from them.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwOpr_VendaItemComanda", Description = "Tabela de Itens de Venda - Atendimento Mesa")]
    public class VendaItemMesaVW : PdvEntity
    {
		[Column(Name = "VendaId", Header = "Venda Id")]
		public double VendaId { get; set; }
		[Column(Name = "ComandaId", Header = "Comanda Id")]
		public double ComandaId { get; set; }
        [Column(Name = "ComandaDescricao", Header = "Descrição da Comanda")]
        public string ComandaDescricao { get; set; }
        [Column(Name = "PrecoTotalLiquido", Header = "Preço Total Líquido")]
		public decimal PrecoTotalLiquido { get; set; }

		public override string DefaultText
		{
			get
			{
				// Only null is tested, so an empty description still takes the formatted branch.
				// That branch shows the description followed by the total in parentheses, with the
				// total formatted by FormaterUtils.FormatDecimal.
				if (this.ComandaDescricao != null)
					return $"{this.ComandaDescricao} ({FormaterUtils.FormatDecimal(this.PrecoTotalLiquido)})";
				return base.DefaultText;
			}
		}
	}
}
