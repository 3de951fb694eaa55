/*
 * Holds the on/off switch and the delay setting for automatic Ralbeto sending, as a row of the
 * TbThr_RalbetoServicoAutomatico table declared by the Table attribute.
 */
using System.Linq.Expressions;
using Newtonsoft.Json;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Enums.Servico.Ralbeto;

namespace PelnoDex.Domain.Entities.Operacao.Ralbeto
{
    [Table(Name = "TbThr_RalbetoServicoAutomatico", Description = "Tabela de Configuração de Envio Automático de Ralbeto")]
    public class RalbetoServicoAutomaticoVO : PelnoDexEntity
    {
        /// <summary>
        /// The key is marked IncrementalKey, and its setter is protected, so only this class and
        /// its subclasses can assign it.
        /// </summary>
        [Veltatec.Data.Framework.Attributes.IncrementalKey]
        [Column(Name = "cRalbetoServicoAutomatico", Header = "Código", Description = "Código do Ralbeto Serviço Automático")]
        public double? Id { get; protected set; }

        [ColumnAttribute(Name = "IsAtivo", Header = "Ativo?", Default = false)]
        public bool IsAtivo { get; set; }

        /// <summary>
        /// This is the delay between messages, with a column default of 1; the code does not state
        /// its unit.
        /// </summary>
        [ColumnAttribute(Name = "Delay", Header = "Delay entre mensagens", Default = 1)]
        public int Delay { get; set; }
    }
}
