/*
 * Maps NCM product codes of TbCad_EFD_NCM, keyed by a string code, with a long description, four
 * decimal rates, optional links to a CEST row and to seven SPED tables, an optional Ex TIPI value,
 * and an optional validity window. All links are nullable, so a code can exist with none of them
 * filled. Display text falls back step by step when fields are empty. The display expressions are
 * returned as a plain array rather than through ExpressionList.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.EFD.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_NCM", Description = "Tabela de Cadastro de NCM (Nomenclatura Comum do Mercosul)")]
    public class EfdNcmVO : PelnoDexEntity
    {

        #region [ Propriedades Pesquisa ]

        /// <summary>
        /// The key is a string, so codes are compared as text.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cNCM", Header = "Código", Description = "Código da NCM")]
        public virtual string Id
        {
            get; set;
        }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da NCMS", Length = 2000)]
        public virtual string Descricao
        {
            get; set;
        }

        /// <summary>
        /// The national and imported rates have no column default, while the state and municipal
        /// rates default to 0; all four are 0 on a new instance.
        /// </summary>
        [Column(Name = "AliquotaNacional", Header = "Aliq. Nac.", Description = "Aliquota Nacional")]
        public virtual decimal AliquotaNacional
        {
            get; set;
        }

        [Column(Name = "AliquotaImportado", Header = "Aliq. Imp.", Description = "Aliquota Importado")]
        public virtual decimal AliquotaImportado
        {
            get; set;
        }

        [Column(Name = "AliquotaEstadual", Header = "Aliq. Est.", Description = "Aliquota Estadual", Default = 0)]
        public virtual decimal AliquotaEstadual
        {
            get; set;
        }

        [Column(Name = "AliquotaMunicipal", Header = "Aliq. Mun.", Description = "Aliquota Municipal", Default = 0)]
        public virtual decimal AliquotaMunicipal
        {
            get; set;
        }

        #endregion

        #region [ Propriedades de Relacionamento ]

        /// <summary>
        /// Optional link through cCest; the property stays null when the column has no value.
        /// </summary>
        [BelongsTo(Name = "cCest", ForeignKey = "cCest", IsNullable = true)]
        public virtual EfdCestVO Cest
        {
            get;
            set;
        }

        /// <summary>
        /// Each SPED table link below uses its own foreign-key column of the same name and may be
        /// null independently of the others.
        /// </summary>
        [BelongsTo(Name = "cSPEDTabela_4_3_10", ForeignKey = "cSPEDTabela_4_3_10", Description = "SPED Tabela 4.3.10", IsNullable = true)]
        public virtual SPEDTabela_4_3_10VO SPEDTabela_4_3_10
        {
            get; set;
        }

        [BelongsTo(Name = "cSPEDTabela_4_3_11", ForeignKey = "cSPEDTabela_4_3_11", Description = "SPED Tabela 4.3.11", IsNullable = true)]
        public virtual SPEDTabela_4_3_11VO SPEDTabela_4_3_11
        {
            get; set;
        }

        [BelongsTo(Name = "cSPEDTabela_4_3_12", ForeignKey = "cSPEDTabela_4_3_12", Description = "SPED Tabela 4.3.12", IsNullable = true)]
        public virtual SPEDTabela_4_3_12VO SPEDTabela_4_3_12
        {
            get; set;
        }

        [BelongsTo(Name = "cSPEDTabela_4_3_13", ForeignKey = "cSPEDTabela_4_3_13", Description = "SPED Tabela 4.3.13", IsNullable = true)]
        public virtual SPEDTabela_4_3_13VO SPEDTabela_4_3_13
        {
            get; set;
        }

        [BelongsTo(Name = "cSPEDTabela_4_3_14", ForeignKey = "cSPEDTabela_4_3_14", Description = "SPED Tabela 4.3.14", IsNullable = true)]
        public virtual SPEDTabela_4_3_14VO SPEDTabela_4_3_14
        {
            get; set;
        }

        [BelongsTo(Name = "cSPEDTabela_4_3_15", ForeignKey = "cSPEDTabela_4_3_15", Description = "SPED Tabela 4.3.15", IsNullable = true)]
        public virtual SPEDTabela_4_3_15VO SPEDTabela_4_3_15
        {
            get; set;
        }

        [BelongsTo(Name = "cSPEDTabela_4_3_16", ForeignKey = "cSPEDTabela_4_3_16", Description = "SPED Tabela 4.3.16", IsNullable = true)]
        public virtual SPEDTabela_4_3_16VO SPEDTabela_4_3_16
        {
            get; set;
        }

        #endregion

        /// <summary>
        /// Optional text column; null when the code has no Ex TIPI value.
        /// </summary>
        [Column(Name = "ExTipi", Header = "Ex. TIPI", IsNullable = true)]
        public virtual string ExTipi
        {
            get; set;
        }
        /// <summary>
        /// Both validity dates are nullable, so either end of the window may be left open.
        /// </summary>
        [Column(Name = "DataVigenciaInicio", Header = "Vigência Ini.", IsNullable = true)]
        public virtual DateTime? DataVigenciaInicio
        {
            get; set;
        }

        [Column(Name = "DataVigenciaFim", Header = "Vigência Fim", IsNullable = true)]
        public virtual DateTime? DataVigenciaFim
        {
            get; set;
        }

        #region [ Propriedades Não Mapeadas ]

        /// <summary>
        /// Picks the first non-null of description, code, then the base text: with Descricao null
        /// and Id "1234" the result is "1234", and with both null it is whatever the base class
        /// gives.
        /// </summary>
        public override string DefaultText => Descricao ?? Id ?? base.DefaultText;

        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Captured this instance so the array's lambdas read its own Id and Descricao.
                var entity = this;

                return new System.Linq.Expressions.Expression<Func<object>>[]
                {
                    () => entity.Id,
                    () => entity.Descricao
                };
            }
        }

        #endregion
    }
}
