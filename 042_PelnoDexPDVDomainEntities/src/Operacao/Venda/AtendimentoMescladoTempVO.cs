/*
 * Records one table service taking part in a merge for a sale, mapped to
 * TbOpr_AtendimentoMescladoTemp and keyed jointly by sale, merge entry and service codes. Besides
 * the time, it carries nullable non-lazy references to the comanda, its location, the seller and
 * the client. Its properties match AtendimentoMescladoVO one for one, except that VendaId here is
 * nullable.
 */
using Veltatec.Data.Framework.Attributes;
using System;
using System.Data;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    /// <summary>
    /// Table services being merged into a sale still in progress; moved to AtendimentoMescladoVO when the sale is concluded.
    /// </summary>
    [Table(Name = "TbOpr_AtendimentoMescladoTemp", Description = "Atendimentos em Mesclagem")]
    public class AtendimentoMescladoTempVO : PdvEntity
    {
        /// <summary>
        /// Nullable here, unlike in AtendimentoMescladoVO, so a row can leave the sale unset.
        /// Copying it into that class's non-nullable VendaId needs a value, because .Value on an
        /// empty double? throws.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cVenda", Header = "Código")]
        public double? VendaId { get; set; }

        [CompositeKeyPart]
        [Column(Name = "cAtendimentoMesclado", Header = "Código")]
        public double Id { get; set; }

        [CompositeKeyPart]
        [Column(Name = "cAtendimento", Header = "Código")]
        public double AtendimentoId { get; set; }

        [Column(Name = "DataHora", Header = "Data Hora", DbType = DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [BelongsTo(Name = "cComanda", ForeignKey = "cComanda", Header = "Comanda", IsNullable = true, Lazy = false)]
        public ComandaVO Comanda { get; set; }

        [BelongsTo(Name = "cLocalizacaoComanda", ForeignKey = "cLocalizacaoComanda", Header = "Localizacao Comanda", IsNullable = true, Lazy = false)]
        public LocalizacaoComandaVO LocalizacaoComanda { get; set; }

        [BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", Header = "Vendedor", IsNullable = true, Lazy = false)]
        public VendedorVO Vendedor { get; set; }

        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Header = "Cliente", IsNullable = true, Lazy = false)]
        public ClienteVO Cliente { get; set; }
    }
}
