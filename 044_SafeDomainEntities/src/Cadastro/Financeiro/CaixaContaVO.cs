using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Financeiro
{
    /// <summary>
    /// Cash or bank account of the back office (CaixaConta), with the account it closes into and
    /// its Pix key.
    /// </summary>
    [Table(Name = "CaixaConta")]
    public class CaixaContaVO : SafeEntity
    {
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 40)]
        public string Descricao { get; set; }

        [Column(Name = "CaixaFechamento", Header = "Tesouraria")]
        public double? CaixaFechamento { get; set; }

        [Column(Name = "ChavePix", Header = "Chave Pix", IsNullable = true)]
        public string ChavePix { get; set; }

        [Column(Name = "ChavePixPadrao", Header = "Chave Pix Padrão")]
        public bool ChavePixPadrao { get; set; }

        public override string DefaultText
        {
            get
            {
                return Descricao ?? base.DefaultText;
            }
        }
    }
}
