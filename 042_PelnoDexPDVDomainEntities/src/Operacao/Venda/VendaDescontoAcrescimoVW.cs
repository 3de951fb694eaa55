using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwOpr_VendaDesctoAcrescimo", Description = "Descontos e Acréscimos das Vendas")]
    public class VendaDescontoAcrescimoVW : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cVenda", Header = "Código")]
        public double VendaId { get; set; }

        [Column(Name = "cRegistradoraAbertura", Header = "Registradora Abertura Id", IsNullable = true)]
        public double? RegistradoraAberturaId { get; set; }

        [Column(Name = "DescontoValor", Header = "Desconto Valor")]
        public decimal DescontoValor { get; set; }

        [Column(Name = "AcrescimoValor", Header = "Acrescimo Valor")]
        public decimal AcrescimoValor { get; set; }
    }
}
