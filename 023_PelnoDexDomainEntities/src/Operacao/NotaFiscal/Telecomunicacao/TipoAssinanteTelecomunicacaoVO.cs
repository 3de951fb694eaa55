/*
 * Maps the lookup table of telecom subscriber types. Each type has an incremental code and a
 * description of up to 200 characters that also serves as its display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Telecomunicacao
{
    [Table("TbCad_TipoAssinanteTelecomunicacao", Description = "Tabela de Tipo Assinante Telecomunicação")]
    public class TipoAssinanteTelecomunicacaoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column("cTipoAssinanteTelecomunicacao", Header = "Código", Description = "Código de Tipo Assinante Telecomunicação")]
        public double? Id { get; protected set; }

        [Column("Descricao", Header = "Descrição", Description = "Descrição do Tipo Assinante Telecomunicação", Length = 200)]
        public string Descricao { get; set; }

        public override string DefaultText => Descricao;
    }
}
