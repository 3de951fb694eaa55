/*
 * Holds one active ingredient for medicines, with an incremental Id and a required description of
 * up to 60 characters. Medicine records refer to it through cFarmaciaPrincipioAtivo.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Farmacia
{
    /// <summary>
    /// Cadastro de Princípio Ativo do Medicamento
    /// </summary>
    [Table(Name = "TbCad_FarmaciaPrincipioAtivo", Description = "Tabela de Cadastro de Princípios Ativos de Medicamento")]
    public class FarmaciaPrincipioAtivoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cFarmaciaPrincipioAtivo", Header = "Código", Description = "Código do Princípio Ativo")]
        public Nullable<double> Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Princípio Ativo", IsNullable = false, Length = 60)]
        public String Descricao { get; set; }

        public override string DefaultText
        {
            get
            {
                // Returns Descricao directly, with no fallback to the base text when it is null.
                return this.Descricao;
            }
        }
    }
}
