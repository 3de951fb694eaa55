namespace PelnoDex.Domain.Entities.Cadastro.Calsalio
{
    #region usings

    using Veltatec.Data.Framework.Attributes;
    using Newtonsoft.Json;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using System;

    #endregion usings

    /// <summary>
    /// Entidade para Tabela de Aplicativos para Download
    /// </summary>
    [Table(Name = "TbEgn_AplicativoDownloadLog", Description = "Tabela de Log de Downloads de Aplicativos")]
    public class AplicativoDownloadLogVO : PelnoDexEntity
    {
        #region propriedades

        /// <summary>
        /// Busca o ID da Entidade.
        /// </summary>
        [IncrementalKey, Column(Name = "cAplicativoDownloadLog", Header = "Código", Description = "Código do Log")]
        public Nullable<double> Id { get; set; }

        /// <summary>
        /// This is required, because it is not marked nullable. Every log row must reference an
        /// existing downloadable application.
        /// </summary>
        [BelongsTo(Name = "cAplicativoDownload", ForeignKey = "cAplicativoDownload", Header = "Aplicativo")]
        public AplicativoDownloadVO Arquivo { get; set; }
        
        /// <summary>
        /// This is required: each download is attributed to a user.
        /// </summary>
        [BelongsTo(Name = "cUsuario", Header = "Usuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Busca ou atribui a Data de Download do AplicativoDownloadLog.
        /// </summary>
        /// <value>
        /// A Data.
        /// </value>
        [Column(Name = "Data", Header = "Data", Description = "Data de Download")]
        public DateTime Data { get; set; }

        /// <summary>
        /// Busca ou atribui a hora do Log do Aplicativo Download
        /// </summary>
        /// <value>
        /// a hora do download
        /// </value>
        [Column(Name = "Hora", Header = "Hora", Description = "Hora de Download")]
        public TimeSpan Hora { get; set;  }

        #endregion propriedades
    }
}
