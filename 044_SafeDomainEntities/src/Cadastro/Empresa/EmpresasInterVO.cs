/*
 * Maps the EmpresasInter table, where each row holds a description, a database name, a database
 * server and an update deadline date, with the description as display text.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Empresa
{
    [Table(Name = "EmpresasInter")]
    public class EmpresasInterVO: SafeEntity
    {
        /// <summary>
        /// Codigo is the only key part declared here and in PdvEmpresasInterVO.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Codigo")]
        public double Id { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 50)]
        public string Descricao { get; set; }

        [Column(Name = "BD", Header = "Banco de Dados", IsNullable = false, Length = 30)]
        public string BD { get; set; }

        [Column(Name = "Servidor", Header = "Servido do Banco de Dados", IsNullable = false, Length = 30)]
        public string Servidor { get; set; }

        [Column(Name = "PdaDataLimiteAtualizacao", Header = "Data limite de Atualização", IsNullable = false, Length = 30)]
        public DateTime PdaDataLimiteAtualizacao { get; set; }

        /// <summary>
        /// Falls back to the base text when Descricao is null, so a row without a description still
        /// gives display text.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;
    }
}
