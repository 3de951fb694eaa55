namespace Safe.Domain.Entities.Cadastro.Financeiro
{

    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;

    using System;


    /// <summary>
    /// Maps the CentroCusto table. Grupo and SubGrupo are held as raw codes, not as linked group
    /// entities.
    /// </summary>
    [Table(Name = "CentroCusto", Description = "Tabela de Cadastro de Centro de Custo")]
    public class FinanceiroCentroCustoVO : SafeEntity
    {

        /// <summary>
        /// Código do Centro de Custo
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código", Description = "Código do Centro de Custo")]
        public double? Id { get; protected set; }
        /// <summary>
        /// Descrição do Centro de Custo
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Centro de Custo", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        /// Código do Centro de Custo do Grupo
        /// </summary>
        [Column(Name = "Grupo", Header = "Grupo", Description = "Código do Centro de Custo do Grupo")]
        public string CentroCustoGrupo { get; set; }

        /// <summary>
        /// Código do Centro de Custo do Subgrupo
        /// </summary>
        [Column(Name = "SubGrupo", Header = "SubGrupo", Description = "Código do Centro de Custo do Subgrupo", IsNullable = false)]
        public string CentroCustoSubGrupo { get; set; }

        /// <summary>
        /// Resumido do Centro de Custo
        /// </summary>
        [Column(Name = "Resumido", Header = "Resumido", Description = "Resumido do Centro de Custo", IsNullable = false, Length = 60)]
        public string Resumido { get; set; }

        /// <summary>
        /// Custo Inverso do Centro de Custo
        /// </summary>
        [Column(Name = "CustoInverso", Header = "Custo Inverso", Description = "Custo Inverso do Centro de Custo", IsNullable = false, Length = 60)]
        public Double CustoInverso { get; set; }

        /// <summary>
        /// Transferido do Centro de Custo
        /// </summary>
        [Column(Name = "CustoTransf", Header = "Custo Transferido", Description = "Transferido do Centro de Custo", IsNullable = false, Length = 60)]
        public decimal CustoTransferido { get; set; }

        /// <summary>
        /// Tipo do Centro de Custo
        /// </summary>
        [Column(Name = "Tipo", Header = "Tipo", Description = "Tipo do Centro de Custo", IsNullable = false, Length = 60)]
        public string Tipo { get; set; }

        /// <summary>
        /// Codigo Contabil do Centro de Custo
        /// </summary>
        [Column(Name = "CodigoContabil", Header = "CodContabil", Description = "Codigo Contabil do Centro de Custo", IsNullable = false, Length = 30)]
        public string CodigoContabil { get; set; }

        /// <summary>
        /// Previsao Mensal Contabil do Centro de Custo
        /// </summary>
        [Column(Name = "PrevisaoMensal", Header = "PrevisaoMensal", Description = "Previsao Mensal Contabil do Centro de Custo", IsNullable = true)]
        public decimal PrevisaoMensal { get; set; }

        /// <summary>
        /// Data Alteração do Centro de Custo
        /// </summary>
        [Column(Name = "Alt_Data", Header = "Data Alteração", Description = "Data Alteração do Centro de Custo", IsNullable = true)]
        public DateTime AlteracaoData { get; set; }

        /// <summary>
        /// Inativo do Centro de Custo
        /// </summary>
        [Column(Name = "Inativo", Header = "Inativo", Description = "Inativo do Centro de Custo")]
        public bool Inativo { get; set; }

        /// <summary>
        /// Balanço do Centro de Custo
        /// </summary>
        [Column(Name = "NBalanco", Header = "Balanço", Description = "Balanço do Centro de Custo")]
        public bool Balanco { get; set; }


        /// <summary>
        /// Shows Descricao, or the base text when it is null. The column is declared non-nullable,
        /// so the fallback only matters for unsaved objects.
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
