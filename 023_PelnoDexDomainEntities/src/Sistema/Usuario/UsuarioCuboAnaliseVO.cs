/*
 * Maps TbCad_UsuarioCuboAnalise, a named analysis saved by a user for a cube.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;
using System.Collections.Generic;
using Veltatec.Data.Framework.Criteria;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Sistema.Usuario
{

    /// <summary>
    /// Classe de Cadastro da tabela de Usuario de Cubo Analise do Sistema
    /// </summary>
    [Table(Name = "TbCad_UsuarioCuboAnalise", Description = "Tabela de Cadastro de Analises de Cubos por Usuario")]
    public class UsuarioCuboAnaliseVO : PelnoDexEntity
    {

        /// <summary>
        /// The incremental Id is the key. No composite key parts are declared, so the same user,
        /// cube and name can repeat.
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cUsuarioCuboAnalise", Header = "Código")]
        public Nullable<Double> Id { get; set; }

        /// <summary>
        /// This is a plain reference, not a key part.
        /// </summary>
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// The cube is stored by name as a string, not as a reference to a cube entity.
        /// </summary>
        [Column(Name = "NomeCubo", Header = "NomeCubo")]
        public String NomeCubo { get; set; }

        [Column(Name = "NomeAnalise", Header = "Nome Análise")]
        public String NomeAnalise { get; set; }

        /// <summary>
        /// Limited to 3000 characters, so the stored text must fit that length.
        /// </summary>
        [Column(Name = "Analise", Header = "Análise", Description="Dictionary serializado em JSON encriptado", Length = 3000)]
        public String Analise { get; set; }

    }
}
