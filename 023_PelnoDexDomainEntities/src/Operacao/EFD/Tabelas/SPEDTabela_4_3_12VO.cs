/*
 * Maps a SPED reference table of products under tax substitution of the social contribution. Each
 * row holds a description, optional start and end dates and required PIS and COFINS rates.
 * DefaultText shows a row as its Descricao, and DefaultTextExpressions lists Codigo and then
 * Descricao.
 */
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro;

namespace PelnoDex.Domain.Entities.Operacao.EFD.Tabelas
{
    [Table(Name = "TbOpr_SPEDTabela_4_3_12", Description = "Produtos Sujeitos a Substituição Tributária da Contribuição Social.")]
    public class SPEDTabela_4_3_12VO : PelnoDexEntity
    {
        #region IKeyHolder

        [IncrementalKey]
        [Column(Name = "cSPEDTabela_4_3_12", Header = "Código", Description = "Código")]
        
        public double? Codigo { get; set; }

        #endregion

        #region Membros

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Produto", IsNullable = false, Length = 1000)]
        
        public string Descricao { get; set; }

        /// <summary>
        /// Start and end are nullable, so either end of the period may be open. This class never
        /// compares the two dates.
        /// </summary>
        [Column(Name = "DtInicio", Header = "Data Inicio", Description = "Início de Escrituração", IsNullable = true)]
        
        public DateTime? DataInicio { get; set; }

        [Column(Name = "DtFim", Header = "Data Fim", Description = "Término de Escrituração", IsNullable = true)]
        
        public DateTime? DataFim { get; set; }

        /// <summary>
        /// Required rate columns; this class stores them and uses them in no calculation.
        /// </summary>
        [Column(Name = "AliqPis", Header = "Alíquota Pis", Description = "Alíquotas PIS", IsNullable = false)]
        
        public decimal AliqPis { get; set; }

        [Column(Name = "AliqCofins", Header = "Aliquota Cofins", Description = "Alíquotas COFINS", IsNullable = false)]
        
        public decimal AliqCofins { get; set; }

        #endregion

        #region IEntity

        public override string DefaultText
        {
            get
            {
                return Descricao;
            }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Each lambda captures this local reference, so the resulting expressions access
                // Codigo and Descricao on this row, in that order.
                var entityInstance = this;
                
                return ExpressionList.New(
                    () => entityInstance.Codigo,
                    () => entityInstance.Descricao
                );
            }
        }
        #endregion
    }
}
