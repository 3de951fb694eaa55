/*
 * Maps a correction letter for an own-issued invoice to a table row: who registered it, when, the
 * protocol and event text, and the raw XML sent and received for it. Its key pairs an incremental
 * Id with the parent invoice reference.
 */
using System;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria {
    [Table(Name = "TbOpr_NotaFiscalPropriaCartaCorrecao", Description = "Tabela de Carta de Correção de Notas Fiscais de Fornecedores")]
    public class NotaFiscalPropriaCartaCorrecaoVO : PelnoDexPersistableEntity {

        #region [ Propriedades ]

        /// <summary>
        /// Id is a nullable double, so an unsaved instance can carry no key value; with the parent
        /// note below it forms the key.
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cNotaFiscalPropriaCartaoCorrecao", Header = "Código")]
        public double? Id { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada")]
        public NotaFiscalPropriaVO NotaFiscalPropria { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário", IsNullable = false)]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// IsOnlyDatePart is false, so the time of day is part of the stored value, not only the
        /// date.
        /// </summary>
        [Index()]
        [Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "NumeroProtocolo", Header = "Número Protocolo", IsNullable = true, Length=15)]
        public string NumeroProtocolo { get; set; }

        [Column(Name = "DescricaoEvento", Header = "Descrição Evento")]
        public string DescricaoEvento { get; set; }


        [Column(Name = "Texto", Header = "Texto", Length = 1000)]
        public string Texto { get; set; }

        [Column(Name = "CondicaoUso", Header = "Condição de Uso", Length = 1000)]
        public string CondicaoUso { get; set; }

        /// <summary>
        /// AnsiString maps to a non-Unicode string type, and with no Length set these columns are
        /// not held to the 1000-character limit of the text fields above.
        /// </summary>
        [Column(Name = "XmlRequest", Header = "XML Request", DbType = System.Data.DbType.AnsiString, IsNullable = true)]
        public string XmlRequest { get; set; }

        [Column(Name = "XmlResult", Header = "XML Result", DbType = System.Data.DbType.AnsiString, IsNullable = true)]
        public string XmlResult { get; set; }

        #endregion
    }
}
