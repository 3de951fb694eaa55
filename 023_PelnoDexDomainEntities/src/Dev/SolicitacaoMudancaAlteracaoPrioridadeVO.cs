using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;


using System;

using Newtonsoft.Json;

namespace PelnoDex.Domain.Entities.Dev
{
    /// <summary>
    /// The <see cref="SolicitacaoMudancaAlteracaoPrioridadeVO"/> class.
    /// </summary>
    [Table(Name = "TbDev_SolicitacaoMudancaAlteracaoPrioridade", Description = "Tabela de Solicitação de Mudança")]
    public class SolicitacaoMudancaAlteracaoPrioridadeVO : PelnoDexEntity
    {
        #region Propriedades

        /// <summary>
        /// Obtém ou define código.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cSolicitacaoMudancaAlteracaoPrioridade", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Obtém ou define Projeto.
        /// </summary>
        [BelongsTo(Name = "cProjeto", ForeignKey = "cProjeto")]
        public ProjetoVO Projeto { get; set; }

        /// <summary>
        /// Obtém ou define Usuario.
        /// </summary>
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Obtém ou define data.
        /// </summary>
        [Column(Name = "Data", Header = "Data")]
        public DateTime Data { get; set; }

        /// <summary>
        /// Obtém ou define hora.
        /// </summary>
        [Column(Name = "Hora", Header = "Hora")]
        public TimeSpan Hora { get; set; }

        /// <summary>
        /// Obtém ou define data/hora.
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Obtém ou define observacao.
        /// </summary>
        [Column(Name = "Observacao", Header = "Observação", Length = 2000, IsNullable = true)]
        public string Observacao { get; set; }
        #endregion
    }
}
