/*
 * A load request for the ECF, made of four independent yes/no choices: configuration, products,
 * clients, and changed records only. All four are false until set.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Atendimento
{
    [Table(Name = "CargaECF")]
    public class CargaEcfVO : SafeEntity
    {
        /// <summary>
        /// Unlike the other entities, Codigo has a public setter and its key declares no
        /// GenerationMethod.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Codigo { get; set; }

        [Column(Name = "Configuracoes", Header = "Efetua Carga de Configurações?")]
        public bool Configuracoes { get; set; }

        [Column(Name = "Produtos", Header = "Efetua Carga de Produtos?")]
        public bool Produtos { get; set; }

        [Column(Name = "Clientes", Header = "Efetua Carga de Clientes?")]
        public bool Clientes { get; set; }

        [Column(Name = "IsApenasAlterados", Header = "Somente cadastros Alterados?")]
        public bool IsApenasAlterados { get; set; }
    }
}
