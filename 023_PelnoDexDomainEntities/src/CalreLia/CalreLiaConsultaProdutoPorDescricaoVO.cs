/*
 * Holds one row of a stored table of products looked up by description. Each row is keyed by a
 * string Id and carries an optional description, code, EAN and two dates.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.CalreLia
{
    [Table(Name = "TbInt_CalreLiaConsultaProdutoPorDescricao", Description = "Tabela de Consulta de Produto por Descrição da CalreLia")]
    public class CalreLiaConsultaProdutoPorDescricaoVO : PelnoDexEntity
    {
        /// <summary>
        /// Id is the only member marked CompositeKeyPart, so it alone makes up the row's key.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Id", Header = "Id CalreLia")]
        public string Id { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = true, Length = 200)]
        public string Descricao { get; set; }

        [Column(Name = "Codigo", Header = "Código", IsNullable = true)]
        public string Codigo { get; set; }

        [Column(Name = "Ean", Header = "Ean", IsNullable = true)]
        public string Ean { get; set; }

        /// <summary>
        /// Both dates are kept as strings rather than DateTime, so parsing or comparing them is up
        /// to whoever reads them.
        /// </summary>
        [Column(Name = "DataUltimaConsulta", Header = "Última Consulta", IsNullable = true)]
        public string DataUltimaConsulta { get; set; }

        [Column(Name = "DataRevisao", Header = "Revisão", IsNullable = true)]
        public string DataRevisao { get; set; }
    }
}
