/*
 * Maps the TbCad_SupervisorTipoLiberacaoItem table. Each row holds an incremental code, a required
 * description of up to 500 characters, a System.TypeCode and a framework OperatorEnum value. The
 * class declares columns only, with no display-text override and no logic.
 */
#region Usings
#region Default

using System;
using System.Linq.Expressions;

#endregion

#region Framework

using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;

using PelnoDex.Domain.Contracts;

#endregion

#endregion

namespace PelnoDex.Domain.Entities.Cadastro.Supervisao
{
    [Table(Name = "TbCad_SupervisorTipoLiberacaoItem", Description = "Tabela de Tipo de Item de Liberação de Operações por Supervisor")]
    public class SupervisorTipoLiberacaoItemVO : PelnoDexEntity
    {
        #region Propriedades

        #region Identificador

        /// <summary>
        /// Id stays null until the incremental key is assigned; its setter is public.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cSupervisorTipoLiberacaoItem", Header = "Código", Description = "Código do Tipo de Item de Liberação de Operação")]
        public double? Id { get; set; }

        #endregion

        #region Colunas

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição", Length = 500, IsNullable = false)]
        public String Descricao { get; set; }

        [Column(Name = "TypeCode", Header = "TypeCode", Description = "TypeCode")]
        public TypeCode TypeCode { get; set; }

        [Column(Name = "Operator", Header = "Operator", Description = "Operator")]
        public OperatorEnum Operator { get; set; }
        #endregion

        #endregion
    }
}
