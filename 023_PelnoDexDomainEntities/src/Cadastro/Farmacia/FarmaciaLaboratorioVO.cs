/*
 * Maps a laboratory row with an incremental numeric key and a required description of up to 60
 * characters, which the entity also shows as its DefaultText.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Farmacia
{
    /// <summary>
    /// Laboratory (maker) of a medicine.
    /// </summary>
    [Table(Name = "TbCad_FarmaciaLaboratorio", Description = "Tabela de Cadastro de Laboratórios de Medicamento")]
    public class FarmaciaLaboratorioVO : PelnoDexEntity
    {
        /// <summary>
        /// Id is nullable with a protected setter: outside code can read it but not assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cFarmaciaLaboratorio", Header = "Código", Description = "Código do Laboratório")]
        public Nullable<double> Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Laboratório", IsNullable = false, Length = 60)]
        public String Descricao { get; set; }

        public override string DefaultText
        {
            get
            {
                return this.Descricao;
            }
        }
    }
}
