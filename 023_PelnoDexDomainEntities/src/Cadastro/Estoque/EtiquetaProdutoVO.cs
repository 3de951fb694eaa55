/*
 * Holds a product label row tied to a user and to a ProdutoConsultaVW entry, with an incremental
 * Id.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Estoque
{
    [Table(Name = "TbCad_EtiquetaProduto", Description = "Tabela de Etiquetas de Produtos")]
    public class EtiquetaProdutoVO : PelnoDexEntity
    {
        /// <summary>
        /// The setter is protected, so only this class or a subclass can assign the key. Other code
        /// can only read it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cEtiquetaProduto", Header = "Código")]
        public Nullable<double> Id { get; protected set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public ProdutoConsultaVW ProdutoConsulta { get; set; }
    }
}
