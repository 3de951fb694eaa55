/*
 * Maps the OS table as a SafeEntity with a nullable incremental key and a flat set of reference,
 * date, money and status columns. Nothing is computed here: totals, discounts and interest are
 * stored exactly as assigned. PdvOsVO derives from this class and targets the same table, so any
 * property added or renamed here also changes what that subclass carries.
 */
using System;

using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;

namespace Safe.Domain.Entities.Operacao.OS
{
    [Table(Name = "OS", Description="Tabela de OSs")]
    public class OsVO : SafeEntity
    {
        /// <summary>
        /// IncrementalKey is given no GenerationMethod here, unlike OsItemVO, so the attribute's
        /// own default applies; Id stays null until code with access to the protected setter
        /// assigns it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public Double? Id { get; protected set; }

        [Column(Name = "Responsavel", Header = "Responsável", IsNullable = false)]
        public Double Responsavel { get; set; }

        [Column(Name = "CaixaOrigem", Header = "Caixa/Conta", IsNullable = false)]
        public Double CaixaConta { get; set; }

        [Column(Name = "Cliente", Header = "Cliente", IsNullable = false)]
        public Double Cliente { get; set; }

        [Column(Name = "DataF", Header = "Data Final")]
        public DateTime DataF { get; set; }

        [Column(Name = "HoraF", Header = "Hora Final")]
        public String HoraF { get; set; }

        [Column(Name = "Obs", Header = "Observações", Length = 600)]
        public String Observacoes { get; set; }

        [Column(Name = "Total", Header = "Valor Total")]
        public Decimal Total { get; set; }

        /// <summary>
        /// Discount and interest come in two pairs, one for services and one for products going by
        /// their headers, and Total is not recomputed from them.
        /// </summary>
        [Column(Name = "Desconto", Header = "Desconto Serviços")]
        public Decimal Desconto { get; set; }

        [Column(Name = "DescontoProd", Header = "Desconto Produtos")]
        public Decimal DescontoProd { get; set; }

        [Column(Name = "Juros", Header = "Juros Serviços")]
        public Decimal Juros { get; set; }

        [Column(Name = "JurosProd", Header = "Juros Produtos")]
        public Decimal JurosProd { get; set; }

        [Column(Name = "Fechada", Header = "Fechada")]
        public Boolean Fechada { get; set; }

        [Column(Name = "Cancelada", Header = "Cancelada")]
        public Boolean Cancelada { get; set; }

        [Column(Name = "PreVenda", Header = "PreVenda")]
        public Boolean PreVenda { get; set; }

        [Column(Name = "Situacao", Header = "Situação")]
        public String Situacao { get; set; }
        
            
    }
}
