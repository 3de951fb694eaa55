/*
 * Carries the same item fields as EstoqueBalancoItemVO without Id or the timestamps, and adds two
 * decimal quantities; it is a data holder with no behaviour of its own.
 */
using Veltatec.Mobile.Coletor.Domain.Contracts;

namespace Veltatec.Mobile.Coletor.Domain.Entities
{
    public class EstoqueBalancoItemVW : ColetorEntity
    {
        public double? ProdutoEmbalagem { get; set; }

        public double? Empresa { get; set; }

        public double? EstoqueBalanco { get; set; }

        public double? Usuario { get; set; }

        public string ProdutoEmbalagemDescricao { get; set; }

        public bool IsEnviado { get; set; }

        public string Ean { get; set; }


        public decimal EstoqueContabilizado { get; set; }

        /// <summary>
        /// Decimals are not nullable, so an unset quantity reads as zero rather than null.
        /// </summary>
        public decimal EstoqueNaoEnviado { get; set; }

        public decimal EstoqueEnviado { get; set; }
    }
}
