/*
 * Maps water consumption code types to TbCad_CodigoConsumoAgua: a generated key plus a description
 * of up to 200 characters, which DefaultText also returns.
 */
using Veltatec.Data.Framework.Attributes;

using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Agua
{
    [Table(Name = "TbCad_CodigoConsumoAgua", Description = "Tabela de Tipos de Código Consumo")]
    public class CodigoConsumoAguaVO : PelnoDexEntity
    {
        /// <summary>
        /// Protected setter: only the class hierarchy assigns the key.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cCodigoConsumoAgua", Header = "Código", Description = "Código de Tipo Código Consumo")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Código Consumo", Length = 200)]
        public string Descricao { get; set; }

        public override string DefaultText { get => Descricao; }

    }
}
