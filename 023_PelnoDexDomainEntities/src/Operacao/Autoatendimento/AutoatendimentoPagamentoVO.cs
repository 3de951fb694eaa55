/*
 * Describes one payment of a self-service sale as a persistable entity whose attributes map each
 * property to a column of TbOpr_AutoatendimentoPagamento. The required BelongsTo on
 * Autoatendimento ties every payment to its parent AutoatendimentoVO through cAutoatendimento, so
 * one sale can have several payment rows. Card and TEF details sit in nullable columns, so a
 * payment can leave them empty. Estado and IdOrigem are indexed for lookups. No logic lives here;
 * the data framework reads and writes the values through the attributes.
 */
using System;
using System.Data;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Enums.Autoatendimento;

namespace PelnoDex.Domain.Entities.Operacao.Autoatendimento
{
    [Table(Name = "TbOpr_AutoatendimentoPagamento", Description = "Pagamentos de Autoatendimento")]
    public class AutoatendimentoPagamentoVO : PelnoDexEntity
    {
        /// <summary>
        /// The setter is protected, so code outside the entity hierarchy cannot assign the key.
        /// IncrementalKey marks it as generated.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cAutoatendimentoPagamento", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// IsNullable = false means a payment cannot be stored without a parent self-service
        /// record.
        /// </summary>
        [BelongsTo(Name = "cAutoatendimento", ForeignKey = "cAutoatendimento", Description = "Código do Autoatendimento", IsNullable = false)]
        public AutoatendimentoVO Autoatendimento { get; set; }

        /// <summary>
        /// Length 32 fits a GUID written as 32 hex digits without hyphens; a hyphenated GUID (36
        /// characters) would not fit.
        /// </summary>
        [Index]
        [Column(Name = "IdOrigem", Header = "Código Origem (GUID)",  IsNullable = false, Length = 32)]
        public String IdOrigem { get; set; }

        /// <summary>
        /// This link is not marked IsNullable = false, unlike the parent link above.
        /// </summary>
        [BelongsTo(Name = "cFormaPagamento", ForeignKey = "cFormaPagamento")]
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

        /// <summary>
        /// This is a non-nullable Int32, so a payment that never sets it is stored as 0
        /// installments.
        /// </summary>
        [Column(Name = "QtdParcelas", Header = "Parcelas")]
        public Int32 QtdParcelas { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public Decimal Valor { get; set; }

        /// <summary>
        /// Pairs with TefEndToEndIdPix below, which holds the PIX transaction identifier when there
        /// is one.
        /// </summary>
        [Column(Name = "IsPix", Header = "É PIX?")]
        public Boolean IsPix { get; set; }
            
        #region Campos Para Pagamentos por TEF

        [Column(Name = "TefSessao", Header= "Sessão TEF", Length = 60, IsNullable = true)]
        public String TefSessao { get; set; }
        /// <summary>
        /// AnsiString with no Length stores the receipt text as non-Unicode with no size limit
        /// declared here. The customer copy below uses the same mapping.
        /// </summary>
        [Column(Name = "TefCupomEstabelecimento", Header = "Via Cupom Estabelecimento TEF", DbType = DbType.AnsiString, IsNullable = true)]
        public String TefCupomEstabelecimento { get; set; }
        [Column(Name = "TefCupomCliente", Header = "Via Cupom Cliente TEF", DbType = DbType.AnsiString, IsNullable = true)]
        public String TefCupomCliente { get; set; }
        [Column(Name = "TefModalidadePagamento", Header = "Modalidade Pagamento TEF", IsNullable = true)]
        public Int32? TefModalidadePagamento { get; set; }
        [Column(Name = "TefNsuSitef", Header = "NSU Sitef TEF", Length = 60, IsNullable = true)]
        public String TefNsuSitef { get; set; }
        [Column(Name = "TefNsuHost", Header = "NSU Host TEF", Length = 60, IsNullable = true)]
        public String TefNsuHost { get; set; }
        [Column(Name = "TefCodigoAutorizacao", Header = "Código Autorização TEF", Length = 20, IsNullable = true)]
        public String TefCodigoAutorizacao { get; set; }
        [Column(Name = "TefNumeroCartao", Header = "Número Cartão TEF", Length = 60, IsNullable = true)]
        public String TefNumeroCartao { get; set; }
        [Column(Name = "TefBandeira", Header = "Bandeira TEF", Length = 60, IsNullable = true)]
        public String TefBandeira { get; set; }
        [Column(Name = "TefRede", Header = "Rede TEF", Length = 60, IsNullable = true)]
        public String TefRede { get; set; }
        [Column(Name = "TefEndToEndIdPix", Header = "EndToEndIdPix TEF", Length = 32, IsNullable = true)]
        public String TefEndToEndIdPix { get; set; }

        /// <summary>
        /// Also AnsiString with no declared length, for the free-form TEF field data.
        /// </summary>
        [Column(Name = "TefCampos", Header = "Campos TEF", DbType = DbType.AnsiString, IsNullable = true)]
        public String TefCampos { get; set; }
        #endregion

        [Index]
        [Column(Name = "Estado", Header = "Estado", Description = "Estado do Pagamento do Autoatendimento")]
        public AutoatendimentoPagamentoEstado Estado { get; set; }

        /// <summary>
        /// Nullable, so a payment can exist without an issue time.
        /// </summary>
        [Column(Name = "Emissao", Header = "Emissão")]
        public DateTime? Emissao { get; set; }
    }
}
