/*
 * Maps rows of the VwAtendimentoMesaMapaPDV view, each gathering one atendimento's data with
 * descriptive columns. These include comanda and location ids with their descriptions,
 * VendedorNome, the client's name, documents and phone, ValorTotal and ValorTotalFaturamento,
 * IsEntrega, EntregadorId and Comprador. Unlike the other views here, it has no Description and
 * its key is the single cAtendimento column.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Atendimento
{
    [Table(
        Name        = "VwAtendimentoMesaMapaPDV",
        IsView      = true
    )]
    public class PdvAtendimentoMesaMapaVW : SafeEntity
    {
        /// <summary>
        /// Id is the only CompositeKeyPart, so rows are identified by cAtendimento alone, while
        /// PdvAtendimentoMesaVW needs Tipo as well.
        /// </summary>
        [CompositeKeyPart]
        [Column(
            Name = "cAtendimento"
        )]
        public double Id { get; set; }

        [Column(
            Name = "cComanda"
        )]
        public double ComandaId { get; set; }

        [Column(
            Name = "ComandaDescricao"
        )]
        public string ComandaDescricao { get; set; }

        /// <summary>
        /// LocalizacaoComandaId and EntregadorId are nullable while ComandaId, VendedorId and
        /// ClienteId are not, so only the first two can lack a value.
        /// </summary>
        [Column(
            Name = "cLocalizacaoComanda"
        )]
        public double? LocalizacaoComandaId { get; set; }

        [Column(
            Name = "LocalizacaoComandaDescricao"
        )]
        public string LocalizacaoComandaDescricao { get; set; }

        [Column(
            Name = "IsEntrega"
        )]
        public bool IsEntrega { get; set; }

        [Column(
            Name = "cVendedor"
        )]
        public double VendedorId { get; set; }
        
        [Column(
            Name = "VendedorNome"
        )]
        public string VendedorNome { get; set; }
        
        [Column(
            Name = "cCliente"
        )]
        public double ClienteId { get; set; }
        
        [Column(
            Name = "ClienteNome"
        )]
        public string ClienteNome { get; set; }
        
        [Column(
            Name = "ClienteCpfCnpj"
        )]
        public string ClienteCpfCnpj { get; set; }
        
        [Column(
            Name = "ClienteRgIe"
        )]
        public string ClienteRgIe { get; set; }
        
        [Column(
            Name = "ClienteFone"
        )]
        public string ClienteFone { get; set; }

        /// <summary>
        /// ValorTotal and ValorTotalFaturamento are separate columns, and no code here compares
        /// them.
        /// </summary>
        [Column(
            Name = "ValorTotal"
        )]
        public decimal ValorTotal { get; set; }

        [Column(
            Name = "ValorTotalFaturamento"
        )]
        public decimal ValorTotalFaturamento { get; set; }

        [Column(
            Name = "cEntregador"
        )]
        public double? EntregadorId { get; set; }

        [Column(
            Name = "Comprador"
        )]
        public string Comprador { get; set; }

    }
}
