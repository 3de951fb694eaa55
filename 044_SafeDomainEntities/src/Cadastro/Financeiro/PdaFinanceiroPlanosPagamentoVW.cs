namespace Safe.Domain.Entities.Cadastro.Financeiro
{

    using Veltatec.Data.Framework;
    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;
    using Safe.Domain.Entities.Cadastro.Atendimento;

    /// <summary>
    /// Read-only view of handheld payment plans, one row per plan and salesperson. Codigo is a key
    /// part, so one plan can appear for several salespeople.
    /// </summary>
    [Table(Name = "VwPdaPlanosPagamento", Description = "Planos de Pagamento PDA", IsView = true)]
    public class PdaFinanceiroPlanosPagamentoVW : SafeEntity
    {

        /// <summary>
        /// Código do Plano Pagamento PDA
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Codigo", Header = "Código")]
        public double Id { get; set; }

        /// <summary>
        /// Eagerly loads the salesperson through the same Codigo column used as the key part. It is
        /// declared non-nullable, so every view row is expected to have one.
        /// </summary>
        [BelongsTo(Name = "Vendedor", ForeignKey = "Codigo", IsNullable = false, Lazy = false)]
        public VendedorVO Vendedor { get; set; }

        /// <summary>
        /// Descrição do Plano Pagamento PDA
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 50)]
        public string Descricao { get; set; }

        /// <summary>
        /// Parcelas do Plano Pagamento PDA
        /// </summary>
        [Column(Name = "Parcelas", Header = "Parcelas", IsNullable = true)]
        public int Parcelas { get; set; }

        /// <summary>
        /// Dias do Plano Pagamento PDA
        /// </summary>
        [Column(Name = "Dias", Header = "Dias", IsNullable = true)]
        public int Dias { get; set; }

        /// <summary>
        /// Juros do Plano Pagamento PDA
        /// </summary>
        [Column(Name = "Juros", Header = "Juros", IsNullable = true)]
        public decimal Juros { get; set; }

        /// <summary>
        /// Entrada do Plano Pagamento PDA
        /// </summary>
        [Column(Name = "Entrada", Header = "Entrada", IsNullable = true)]
        public int Entrada { get; set; }

        /// <summary>
        /// Descrição da Forma da Parcela do Plano de Pagamento PDA
        /// </summary>
        [Column(Name = "DiasFormula", Header = "Dias Formula", IsNullable = true, Length = 30)]
        public string DiasFormula { get; set; }


        /// <summary>
        /// Nullable columns bound to non-nullable decimals read a stored null as 0, so a minimum of
        /// 0 cannot be told apart from having no minimum.
        /// </summary>
        [Column(Name = "ValorMinimoVenda", Header = "ValorMinimoVenda", IsNullable = true)]
        public decimal ValorMinimoVenda { get; set; }

        [Column(Name = "DescontoPDA", Header = "DescontoPDA", IsNullable = true)]
        public decimal DescontoPda { get; set; }

        /// <summary>
        /// The Is* flags in this view are ints, not bools, and a stored null reads as 0.
        /// </summary>
        [Column(Name = "IsPlanoPromocao", Header = "IsPlanoPromocao", IsNullable = true)]
        public int IsPlanoPromocao { get; set; }

        /// <summary>
        /// Preço Normal do Plano Pagamento PDA
        /// </summary>
        [Column(Name = "IsPdaPrecoNormal", Header = "IsPdaPrecoNormal", IsNullable = true)]
        public int IsPdaPrecoNormal { get; set; }

        /// <summary>
        /// Preço Normal À VISTA do Plano Pagamento PDA
        /// </summary>
        [Column(Name = "IsPdaPrecoAvista", Header = "IsPdaPrecoAvista", IsNullable = true)]
        public int IsPdaPrecoAvista { get; set; }

        /// <summary>
        /// Preço do Atacado 1 do Plano Pagamento PDA
        /// </summary>
        [Column(Name = "IsPdaPrecoAtacado1", Header = "IsPdaPrecoAtacado1", IsNullable = true)]
        public int IsPdaPrecoAtacado1 { get; set; }

        /// <summary>
        /// Preço do Atacado 2 do Plano Pagamento PDA
        /// </summary>
        [Column(Name = "IsPdaPrecoAtacado2", Header = "IsPdaPrecoAtacado2", IsNullable = true)]
        public int IsPdaPrecoAtacado2 { get; set; }

        /// <summary>
        /// Preço do Atacado 3 do Plano Pagamento PDA
        /// </summary>
        [Column(Name = "IsPdaPrecoAtacado3", Header = "IsPdaPrecoAtacado3", IsNullable = true)]
        public int IsPdaPrecoAtacado3 { get; set; }

        /// <summary>
        /// Preço do Atacado 4 do Plano Pagamento PDA
        /// </summary>
        [Column(Name = "IsPdaPrecoAtacado4", Header = "IsPdaPrecoAtacado4", IsNullable = true)]
        public int IsPdaPrecoAtacado4 { get; set; }

        /// <summary>
        /// Preço do Atacado 5 do Plano Pagamento PDA
        /// </summary>
        [Column(Name = "IsPdaPrecoAtacado5", Header = "IsPdaPrecoAtacado5", IsNullable = true)]
        public int IsPdaPrecoAtacado5 { get; set; }

        /// <summary>
        /// (Des)Habilita Desconto Flex
        /// </summary>
        [Column(Name = "DescontoFlex")]
        public bool DescontoFlex { get; set; }

        /// <summary>
        /// Card flag, typed as a bool here even though the other flags in this view are ints.
        /// </summary>
        [Column(Name = "Cartao")]
        public bool Cartao { get; set; }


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
