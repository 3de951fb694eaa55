namespace PelnoDex.Domain.Entities.Cadastro.Estoque
{
    #region usings

    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Cadastro.Produto;
    using PelnoDex.Domain.Enums.Estoque;
    using Operacao = PelnoDex.Domain.Entities.Operacao.Generic;

    #endregion usings

    /// <summary>
    /// Entidade para Tabela de Operação de Ficha Técnica de Produção
    /// </summary>
    [Table(Name = "TbOpr_FichaTecnicaProducaoOperacao", Description = "Tabela de Operação de Ficha Técnica de Produção")]
    public class FichaTecnicaProducaoOperacaoVO : PelnoDexEntity
    {
        #region propriedades

        /// <summary>
        /// Busca ou atribui a Operacao Item.
        /// </summary>
        /// <value>
        /// A Operação
        /// </value>
        [BelongsTo(Name = "cFichaTecnicaProducaoOperacao", ForeignKey = "cOperacao"), CompositeKeyPart]
        public Operacao.OperacaoVO ProducaoOperacao { get; set; }

        /// <summary>
        /// Busca ou atribui a Ficha Técnica de Produção.
        /// </summary>
        /// <value>
        /// A Ficha Técnica de Produção.
        /// </value>
        [BelongsTo(Name = "cFichaTecnicaProducao", ForeignKey = "cFichaTecnicaProducao")]
        public FichaTecnicaProducaoVO FichaTecnicaProducao { get; set; }

        /// <summary>
        /// Busca ou atribui a Produto Embalagem.
        /// </summary>
        /// <value>
        /// O Produto Embalagem.
        /// </value>
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        /// Busca ou atribui Operacao Pai.
        /// </summary>
        [BelongsTo(Name = "cOperacaoPai", ForeignKey = "cOperacao", IsNullable = true)]
        public Operacao.OperacaoVO OperacaoPai { get; set; }

        /// <summary>
        /// Stored with precision 15 and scale 4, so values keep at most four decimal places and
        /// eleven integer digits; for example, 12345.67891 is held as 12345.6789 or rounded,
        /// depending on the database.
        /// </summary>
        [Column(Name = "QuantidadeSolicitada", Header = "Quantidade Solicitada", Precision = 15, Scale = 4)]
        public decimal QuantidadeSolicitada { get; set; }

        /// <summary>
        /// A new row takes FichaTecnicaOperacaoEstadoEnum.Valida when no state is given. It is
        /// indexed so that listings can filter by state cheaply.
        /// </summary>
        [Index, Column(Name = "Estado", Header = "Estado", Default = FichaTecnicaOperacaoEstadoEnum.Valida)]
        public FichaTecnicaOperacaoEstadoEnum Estado { get; set; }

        /// <summary>
        /// This repeats the flag on FichaTecnicaProducaoVO, so it records the batch mode in force
        /// when the operation was made even if the recipe changes later.
        /// </summary>
        [Index, Column(Name = "IsProducaoLote", Header = "Produção em Lote?")]
        public bool IsProducaoLote { get; set; }

        /// <summary>
        /// IsOnlyDatePart = false keeps the time of day. Data, below, holds only the date, so it
        /// can be indexed for day-based searches.
        /// </summary>
        [Column(Name = "DataHora", Header = "DataHora", IsOnlyDatePart = false), Index]
        public System.DateTime DataHora { get; set; }

        /// <summary>
        /// This is the date-only twin of DataHora. Both should be set together so filtering by day
        /// and ordering by time agree.
        /// </summary>
        [Column(Name = "Data", Header = "Data"), Index]
        public System.DateTime Data { get; set; }

        /// <summary>
        /// Busca ou atribui o Usuario de Cancelamento.
        /// </summary>
        /// <value>
        /// O Usuario de Cancelamento.
        /// </value>
        [BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioCancelamento { get; set; }

        /// <summary>
        /// This is null while the operation is not cancelled. It is meant to be filled together
        /// with UsuarioCancelamento, and it keeps the full time of day.
        /// </summary>
        [Column(Name = "DataCancelamento", Header = "Data Cancelamento", IsOnlyDatePart = false, IsNullable = true)]
        public System.Nullable<System.DateTime> DataCancelamento { get; set; }
        #endregion propriedades

    }
}
