/*
 * Extends ComandaVO with values read from the VwCad_Comanda view, whose SQL is named as the
 * resource VwCad_Comanda.sql. The view supplies the item count and totals, an open flag, the
 * linked service and two client links. Descricao is used as the display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Operacao.Atendimento;

namespace PelnoDex.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "VwCad_Comanda", Description = "View de Cadastro de Comandas", IsView = true, Resource = "VwCad_Comanda.sql")]
    public class ComandaVW : ComandaVO
    {
        [Column(Name = "QtdItens", Header = "QtdItens")]
        public decimal QtdItens { get; set; }

        [Column(Name = "ValorTotalItens", Header = "Soma Total dos Itens")]
        public decimal ValorTotalItens { get; set; }

        [Column(Name = "ValorTotalServicos", Header = "Soma Total dos Serviços")]
        public decimal ValorTotalServicos { get; set; }


        [Column(Name = "IsAberta", Header = "IsAberta", Description = "Estado da Comanda")]
        public bool IsAberta { get; set; }

        /// <summary>
        /// All three links are optional. Cliente and ClienteExlusivo both point at the cCliente
        /// key, each through its own view column.
        /// </summary>
        [BelongsTo(Name="cAtendimento", ForeignKey = "cAtendimento", IsNullable = true)]
        public AtendimentoVO Atendimento { get; set; }

        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", IsNullable = true)]
        public ClienteVW Cliente { get; set; }

        [BelongsTo(Name = "cClienteExlusivo", ForeignKey = "cCliente", IsNullable = true)]
        public ClienteVW ClienteExlusivo { get; set; }

        /// <summary>
        /// Unlike the view columns above, these members carry no mapping attribute.
        /// </summary>
        public bool IsBloqueadoVendaClienteConsumidor { get; set; }
        public bool IsPermitidoIdentificarCliente { get; set; }

        public byte[] FotoCliente { get; set; }

		#region VOBase

		/// <summary>
		/// Returns the inherited Descricao as is, with no fallback to base.DefaultText when it is
		/// null.
		/// </summary>
		public override string DefaultText
        {
            get
            {
                return Descricao;
            }
        }

        #endregion
    }
}
