/*
 * Maps a row of the EmpresasInter table: a description plus the database name and server it points
 * to, all required and capped at 50, 30 and 30 characters.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.IntegradorSiscobra.Tabela
{
    [Table(Name = "EmpresasInter")]
    public class EmpresasInterSiscobraVO : SafeEntity
    {
        /// <summary>
        /// DefaultText returns Descricao, so it is null whenever Descricao is unset.
        /// </summary>
        public override string DefaultText => Descricao;

        [Column(Name = "Codigo"), IncrementalKey]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 50)]
        public string Descricao { get; set; }

        [Column(Name = "BD", Header = "Banco de Dados", IsNullable = false, Length = 30)]
        public string DataBaseName { get; set; }

        [Column(Name = "Servidor", Header = "Servido do Banco de Dados", IsNullable = false, Length = 30)]
        public string Servidor { get; set; }
    }
}
