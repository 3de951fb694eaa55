/*
 * Holds one notification counter per company in TbOpr_NotificacaoSupervisor, where the company
 * reference is the key and Contador defaults to zero.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Notificacao
{
    /// <summary>
    /// Unlike the per-user counter tables, the company key is marked incremental rather than
    /// composite.
    /// </summary>
    [Table(Name = "TbOpr_NotificacaoSupervisor", Description = "Tabela de Notificação de Chat Por Usuário")]
    public class NotificacaoSupervisorVO : PelnoDexEntity
    {
        /// <summary>
        /// Gets or sets the associated company
        /// </summary>
        [IncrementalKey]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Empresa")]
        public EmpresaVO Empresa{ get; set; }
        /// <summary>
        /// Gets or sets the counter value
        /// </summary>        
        [Column(Name = "Contador", Header = "Contador", Description = "Contador", Default=0)]
        public int Contador { get; set; }
    }
}
