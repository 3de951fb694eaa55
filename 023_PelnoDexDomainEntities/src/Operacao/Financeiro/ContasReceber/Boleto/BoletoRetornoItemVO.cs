/*
 * Maps TbFin_BoletoRetornoItem, one item of a retorno. It belongs to a BoletoRetornoVO and may
 * point at a BoletoParcelaReceberVO and a DocumentoRecebimentoVO. It also holds the NossoNumero, a
 * value and the occurrence fields. Its Id is an IncrementalKey and the class has no composite key
 * part. The same occurrence columns appear in BoletoRemessaRetornoItemVW.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Enums.Financeiro;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto {
    [Table( Name = "TbFin_BoletoRetornoItem", Description = "Tabela de Itens de Retornos de Boleto" )]
    public class BoletoRetornoItemVO : PelnoDexEntity {

        [IncrementalKey]
        [Column( Name = "cBoletoRetornoItem", Header = "Código", Description = "Código do Item de Retorno" )]
        public double? Id { get; protected set; }

        /// <summary>
        /// ForeignKey cBoletoRetorno matches the key column of BoletoRetornoVO.Id. The relation is
        /// marked Lazy and sets no IsNullable.
        /// </summary>
        [BelongsTo( Name = "cBoletoRetorno", ForeignKey = "cBoletoRetorno", Description = "Código do Retorno", Lazy = true )]
        public BoletoRetornoVO Retorno { get; set; }

        /// <summary>
        /// Nullable, so an item can be stored without a parcel. ForeignKey cDocumentoParcelaReceber
        /// is the column that BoletoParcelaReceberVO uses as its key.
        /// </summary>
        [BelongsTo( Name = "cBoletoParcelaReceber", ForeignKey = "cDocumentoParcelaReceber", Lazy = true, IsNullable = true )]
        public BoletoParcelaReceberVO BoletoParcelaReceber { get; set; }

        /// <summary>
        /// Valor is a nullable decimal, while NossoNumero below is declared IsNullable = false.
        /// </summary>
        [Column( Name = "Valor", Header = "Valor (R$)", IsNullable = true )]
        public decimal? Valor { get; set; }

        [Column( Name = "NossoNumero", Header = "Nosso Número", Description = "Nosso Número", IsNullable = false )]
        public String NossoNumero { get; set; }

        [Column( Name = "CodigoOcorrencia", Header = "Ocorrência", IsNullable = true )]
        public String CodigoOcorrencia { get; set; }

        [Column( Name = "DescricaoOcorrencia", Header = "Desc. Ocorrência", IsNullable = true, Length = 300 )]
        public String DescricaoOcorrencia { get; set; }

        [Column( Name = "DataOcorrencia", Header = "Data Ocorrência", Description = "Data de Ocorrência", IsNullable = true )]
        public DateTime? DataOcorrencia { get; set; }

        /// <summary>
        /// Defaults to TipoOcorrenciaRetornoEnum.Ocorrencia when declared through the Column
        /// attribute.
        /// </summary>
        [Column( Name = "TipoOcorrencia", Header = "Tipo Ocorrência", Default = TipoOcorrenciaRetornoEnum.Ocorrencia )]
        public TipoOcorrenciaRetornoEnum TipoOcorrencia { get; set; }

		/// <summary>
		/// This relation and the two code columns below are marked [Obsolete] and IsDeprecated, so
		/// C# code that uses them gets a warning.
		/// </summary>
		[Obsolete]
		[BelongsTo( Name = "cBoletoRetornoTipoMovimento", ForeignKey = "cBoletoRetornoTipoMovimento", IsDeprecated = true )]
		public BoletoRetornoTipoMovimentoVO RetornoTipoMovimento { get; set; }

		[Obsolete]
		[Column( Name = "CodigoRetornoConfirmacao", Header = "Código de Confirmação", IsDeprecated = true )]
		public String CodigoRetornoConfirmacao { get; set; }

		[Obsolete]
		[Column( Name = "CodigoRetornoRejeicao", Header = "Código de Rejeição", IsDeprecated = true )]
		public String CodigoRetornoRejeicao { get; set; }

        /// <summary>
        /// A nullable link to a DocumentoRecebimentoVO through cDocumentoRecebimento.
        /// </summary>
        [BelongsTo( Name = "cDocumentoRecebimento", ForeignKey = "cDocumentoRecebimento", Description = "Código da Operação", IsNullable = true)]
        public DocumentoRecebimentoVO DocumentoRecebimento { get; set; }

        public BoletoRetornoItemVO() { }
    }
}
