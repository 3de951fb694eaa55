/*
 * Maps a lookup table of consumption codes: each row has a key marked as incremental, with a
 * protected setter so callers cannot assign it, plus a description of up to 200 characters that
 * doubles as its display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Gas
{
    [Table(Name = "TbCad_CodigoConsumoGas", Description = "Tabela de Tipos de Código Consumo")]
    public class CodigoConsumoGasVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cCodigoConsumoGas", Header = "Código", Description = "Código de Tipo Código Consumo")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Código Consumo", Length = 200)]
        public string Descricao { get; set; }

        public override string DefaultText { get { return Descricao; } }
    }
}
