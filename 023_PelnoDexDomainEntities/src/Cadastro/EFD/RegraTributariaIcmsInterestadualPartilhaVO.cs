using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.EFD
{
    /// <summary>
    ///     Tabela: TbCad_RegraTributariaIcmsInterestadualPartilha
    ///     Engine: InnoDB
    ///     Schema: PUBLIC
    ///     Descricao: Tabela de Regras Tributarias Operações Interestaduais
    /// </summary>
    [Table(Name = "TbCad_RegraTributariaIcmsInterestadualPartilha", Description = "Tabela de Regras Tributarias Operações Interestaduais")]
    public class RegraTributariaIcmsInterestadualPartilhaVO : PelnoDexEntity
    {
        #region Properties

        /// <summary>
        ///     Coluna: cRegraTributariaIcmsInterestadualPartilha
        ///     Cabeçalho: Código
        ///     Tamanho: (0,0)
        ///     Nulo: NO
        ///     Chave: Incremental
        ///     Descricao: Código
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cRegraTributariaIcmsInterestadualPartilha", Header = "Código", Description = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        ///     Coluna: Descricao
        ///     Cabeçalho: Descrição
        ///     Tamanho: (60,0)
        ///     Nulo: NO
        ///     Chave:
        ///     Descricao: Descrição
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        ///     Coluna: cUF
        ///     Cabeçalho: Estado de Destino
        ///     Tamanho: (0,0)
        ///     Nulo: NO
        ///     Chave: FK
        ///     Descricao: Código do Estado de Destino
        /// </summary>
        [BelongsTo(Name = "cUF", ForeignKey = "cUF", Description = "Código do Estado de Destino", IsNullable = false, Lazy = true)]
        public UnidadeFederativaVO UfDestino { get; set; }

        /// <summary>
        ///     Coluna: AliquotaFcpUfDestino
        ///     Cabeçalho: Aliquota FCP
        ///     Tamanho: (20,5)
        ///     Nulo:
        ///     Chave:
        ///     Padrao: 0
        ///     Descricao: Percentual do ICMS relativo ao Fundo de Combate à Pobreza (FCP) na UF de destino
        /// </summary>
        [Column(Name = "AliquotaFcpUfDestino", Header = "Aliquota FCP", Description = "Percentual do ICMS relativo ao Fundo de Combate à Pobreza (FCP) na UF de destino", Default = 0)]
        public decimal AliquotaFcpUfDestino { get; set; }

        /// <summary>
        ///     Coluna: AliquotaIcmsUfDestino
        ///     Cabeçalho: Aliquota ICMS
        ///     Tamanho: (20,5)
        ///     Nulo:
        ///     Chave:
        ///     Padrao: 0
        ///     Descricao: Alíquota ICMS interna da UF de destino
        /// </summary>
        [Column(Name = "AliquotaIcmsUfDestino", Header = "Aliquota ICMS", Description = "Alíquota ICMS interna da UF de destino", Default = 0)]
        public decimal AliquotaIcmsUfDestino { get; set; }

        /// <summary>
        ///     Coluna: AliquotaIcmsInterestadualNacional
        ///     Cabeçalho: Aliquota Interestadual Origem Nacional
        ///     Tamanho: (20,5)
        ///     Nulo:
        ///     Chave:
        ///     Padrao: 0
        ///     Descricao: Alíquota interestadual das UF envolvidas
        /// </summary>
        [Column(Name = "AliquotaIcmsInterestadualNacional", Header = "Aliquota Interestadual Origem Nacional", Description = "Alíquota interestadual das UF envolvidas", Default = 0)]
        public decimal AliquotaIcmsInterestadualNacional { get; set; }

        /// <summary>
        ///     Coluna: AliquotaIcmsInterestadualImportada
        ///     Cabeçalho: Aliquota Interestadual Origem Importada
        ///     Tamanho: (20,5)
        ///     Nulo:
        ///     Chave:
        ///     Padrao: 0
        ///     Descricao: Alíquota interestadual das UF envolvidas
        /// </summary>
        [Column(Name = "AliquotaIcmsInterestadualImportada", Header = "Aliquota Interestadual Origem Importada", Description = "Alíquota interestadual das UF envolvidas", Default = 0)]
        public decimal AliquotaIcmsInterestadualImportada { get; set; }

        #endregion

        /// <summary>
        /// Returns Descricao with no fallback to the base text, so a rule whose description is not
        /// loaded shows null. UfDestino is lazy and takes no part in this text, so building it
        /// never loads the state. The four rates are decimals with five decimal places that default
        /// to 0. A rule saved without them therefore has zero FCP, zero internal rate and zero
        /// interstate rate, and anything computed from them comes out as zero, not as an error. The
        /// national and imported rates are kept apart so that one destination state can carry a
        /// different interstate rate for each origin of the goods.
        /// </summary>
        public override string DefaultText { get { return Descricao; } }
    }
}
