namespace Safe.Domain.Entities.Cadastro.Financeiro
{

    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;

    /// <summary>
    /// Maps the Planos table of payment plans. Its Portador column holds a raw carrier code, not a
    /// linked entity.
    /// </summary>
    [Table(Name = "Planos", Description = "Planos de Pagamento SAFE")]
    public class FinanceiroPlanosPagamentosVO : SafeEntity
    {

        /// <summary>
        /// Código do Plano Pagamento
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Descrição do Plano Pagamento
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 50)]
        public string Descricao { get; set; }

        /// <summary>
        /// Quantidade de Dias
        /// </summary>
        [Column(Name = "Dias", Header = "Dias", IsNullable = true)]
        public int Dias { get; set; }

        /// <summary>
        /// Status Ativo/Inativo do Plano
        /// </summary>
        [Column(Name = "Inativo", Header = "Inativo")]
        public int Inativo { get; set; }

        /// <summary>
        /// Quantidade do Plano
        /// </summary>
        [Column(Name = "Qtd", Header = "Quantidade")]
        public int Qtde { get; set; }

        /// <summary>
        /// Indica se o Plano de Pagamento da Venda
        /// </summary>
        [Column(Name = "Venda", Header = "Venda")]
        public int Venda { get; set; }

        /// <summary>
        /// Juros do Cartão de Crédito/Débito
        /// </summary>
        [Column(Name = "JurosCartao", Header = "Juros Cartão Crédito/Débito")]
        public decimal JurosCartao { get; set; }

        /// <summary>
        /// Juros do Plano de Pagamento
        /// </summary>
        [Column(Name = "Juros", Header = "Juros")]
        public decimal Juros { get; set; }

        /// <summary>
        /// Desconto PDA do Plano de Pagamento
        /// </summary>
        [Column(Name = "DescontoPDA", Header = "DescontoPDA")]
        public decimal DescontoPDA { get; set; }

        /// <summary>
        /// The column is nullable but the property is a non-nullable bool, so a stored null cannot
        /// be told apart from false.
        /// </summary>
        [Column(Name = "Bonificacao", Header = "Bonificacao", IsNullable = true)]
        public bool IsBonificacao { get; set; }

        /// <summary>
        /// Nullable text column with no length bound declared here.
        /// </summary>
        [Column(Name = "PlanoECF", IsNullable = true)]
        public string PlanoECF { get; set; }

        [Column(Name = "NFeTPag", IsNullable = true)]
        public string NFeTPag { get; set; }

        /// <summary>
        /// Cartao and CartaoIsDebito are separate flags; CartaoIsDebito is only meaningful when
        /// Cartao is set.
        /// </summary>
        [Column(Name = "Cartao")]
        public bool Cartao { get; set; }

        [Column(Name = "CartaoIsDebito")]
        public bool CartaoIsDebito { get; set; }

        /// <summary>
        /// Carrier code held as a number; nothing here checks that it matches a Portador row.
        /// </summary>
        [Column(Name = "Portador")]
        public double Portador { get; set; }

        /// <summary>
        /// Returns Descricao, or the base text when it is null.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                return Descricao ?? base.DefaultText;
            }
        }

    }

}
