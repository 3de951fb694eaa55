/*
 * Maps a SPED reference table of products under single-phase incidence of the social contribution,
 * with PIS and COFINS rates per unit of measure. Each row holds a description, a unit, optional
 * start and end dates and the two rates. DefaultText presents a row by its Descricao, and
 * DefaultTextExpressions exposes Codigo and then Descricao as expressions.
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
    [Table(Name = "TbOpr_SPEDTabela_4_3_11", Description = "Produtos Sujeitos a Incidência Monofásica da Contribuição Social – Alíquotas por Unidade de Medida de Produto.")]
    public class SPEDTabela_4_3_11VO : PelnoDexEntity
    {
        #region IKeyHolder

        [IncrementalKey]
        [Column(Name = "cSPEDTabela_4_3_11", Header = "Código", Description = "Código")]
        
        public double? Codigo { get; set; }

        #endregion

        #region Membros

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Produto", IsNullable = false, Length = 1000)]
        
        public string Descricao { get; set; }

        /// <summary>
        /// Both dates are nullable, which leaves the bookkeeping period open at either end. Nothing
        /// in this class compares them or checks a date against them.
        /// </summary>
        [Column(Name = "DtInicio", Header = "Data Inicio", Description = "Início de Escrituração", IsNullable = true)]
        
        public DateTime? DataInicio { get; set; }

        [Column(Name = "DtFim", Header = "Data Fim", Description = "Término de Escrituração", IsNullable = true)]
        
        public DateTime? DataFim { get; set; }

        /// <summary>
        /// Required, and allowed up to 1000 characters, the same length as Descricao.
        /// </summary>
        [Column(Name = "Unidade", Header = "Unidade", Description = "Unidade do Produto", IsNullable = false, Length = 1000)]
        
        public string Unidade { get; set; }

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
                // The lambdas read through this local reference to the instance, so the body of
                // each expression accesses Codigo or Descricao on this row, in that order.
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
