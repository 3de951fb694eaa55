/*
 * Logs each attempt to send an own-issued invoice. Each row ties the parent note and the acting
 * user to a timestamp, the request type, the resulting state and status code, and the raw XML
 * exchanged. Rows are plain stored records with an incremental key, and the class has no logic of
 * its own.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;
using System.Data;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria
{
    [Table( Name = "TbOpr_NotaFiscalPropriaTentativa", Description = "Tabela de Tentativas de Envio de Notas Fiscais Próprias" )]
    public class NotaFiscalPropriaTentativaVO : PelnoDexPersistableEntity
    {
        #region Identificação

        [IncrementalKey]
        [Column( Name = "cNotaFiscalPropriaItem", Header = "Código" )]
        public Double? Id { get; protected set; }

        [CompositeKeyPart]
        [BelongsTo( Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada" )]
        public NotaFiscalPropriaVO NotaFiscalPropria { get; set; }

        [BelongsTo( Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário" )]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// DataHora keeps the full date and time, while Data and Hora below store the same moment
        /// split into separate columns; the class does not keep the three in sync.
        /// </summary>
        [Column( Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false )]
        public DateTime DataHora { get; set; }

        [Column( Name = "Data", Header = "Data" )]
        public DateTime Data { get; set; }

        [Column( Name = "Hora", Header = "Hora" )]
        public TimeSpan Hora { get; set; }

        [Column( Name = "TipoRequest", Header = "Tipo Request" )]
        public Int32? TipoRequest { get; set; }

        /// <summary>
        /// Non-nullable with a column default of 0.
        /// </summary>
        [Column( Name = "Estado", Header = "Estado NFe", Default = 0 )]
        public Int32 Estado { get; set; }

        [Column( Name = "CodigoStatus", Header = "Código Status", IsNullable = true )]
        public String CodigoStatus { get; set; }

        /// <summary>
        /// DbType.AnsiString stores the request and response XML as non-Unicode strings, and both
        /// may be null when no XML was exchanged.
        /// </summary>
        [Column( Name = "XmlRequest", Header = "XML Request", IsNullable = true, DbType = DbType.AnsiString )]
        public String XmlRequest { get; set; }

        [Column( Name = "XmlResponse", Header = "XML Response", IsNullable = true, DbType = DbType.AnsiString )]
        public String XmlResponse { get; set; }

        /// <summary>
        /// Required, and limited to 1000 characters.
        /// </summary>
        [Column( Name = "Mensagem", Header = "Mensagem", IsNullable = false, Length = 1000 )]
        public String Mensagem { get; set; }

        #endregion
    }
}
