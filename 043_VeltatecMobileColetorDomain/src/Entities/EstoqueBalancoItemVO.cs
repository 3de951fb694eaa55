/*
 * Plain settable properties with no logic of their own: nullable double keys, text fields, a bool
 * flag, two timestamps and a decimal quantity, with ToString coming from ColetorEntity.
 */
using Veltatec.Mobile.Coletor.Domain.Contracts;

namespace Veltatec.Mobile.Coletor.Domain.Entities
{
    public class EstoqueBalancoItemVO : ColetorEntity
    {
        public double? Id { get; set; }

        public double? ProdutoEmbalagem { get; set; }

        public double? Empresa { get; set; }

        public double? EstoqueBalanco { get; set; }

        public double? Usuario { get; set; }

        public string ProdutoEmbalagemDescricao { get; set; }

        public bool IsEnviado { get; set; }

        public string Ean { get; set; }

        /// <summary>
        /// These DateTime values are not nullable, unlike the double? keys, so an unset one reads
        /// as DateTime.MinValue.
        /// </summary>
        public System.DateTime DataContabilizacao { get; set; }

        public System.DateTime DataHoraEnvio { get; set; }

        public decimal EstoqueContabilizado { get; set; }
    }
}
