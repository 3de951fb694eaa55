/*
 * Records one e-Pharma exchange in TbOpr_EpharmaTransacao, tied to a required operation and an
 * optional sale. A row holds the request and reply XML, the response code, the message and the
 * pharmacy, agreement and card codes. Every value is a plain property with a length limit on its
 * column attribute. ToString shows the transaction code when one is present.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Epharma
{
    [Table(Name = "TbOpr_EpharmaTransacao", Description = "Tabela de Transações e-Pharma")]
    public class EpharmaTransacaoVO : PdvEntity
    {
        #region Campos

        [IncrementalKey]
        [Column(Name = "cTransacao", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Declared IsNullable = false, unlike Venda, so the mapping marks the operation as
        /// required for every transaction row.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", IsNullable = false, Lazy = false)]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cVenda", ForeignKey = "cVenda", IsNullable = true, Lazy = false)]
        public VendaVO Venda { get; set; }

        [Column(Name = "DataHora", Header = "Data", DbType = System.Data.DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "Transacao", Header = "Transação e-Pharma", Length = 4)]
        public string Transacao { get; set; }

        [Column(Name = "TipoTransacao", Header = "Tipo Transação e-Pharma", Length = 10)]
        public string TipoTransacao { get; set; }

        [Column(Name = "CodigoFarmacia", Header = "Farmácia e-Pharma", Length = 20)]
        public string CodigoFarmacia { get; set; }

        [Column(Name = "CodigoConvenio", Header = "Convênio e-Pharma", Length = 20)]
        public string CodigoConvenio { get; set; }

        [Column(Name = "NumeroCartao", Header = "Número Cartão e-Pharma", Length = 20)]
        public string NumeroCartao { get; set; }

        /// <summary>
        /// Both XML columns are capped at 4000 characters by their attribute, so a longer request
        /// or reply exceeds the declared column length.
        /// </summary>
        [Column(Name = "XmlEnvio", Header = "Xml Envio", Length = 4000)]
        public string XmlEnvio { get; set; }

        [Column(Name = "XmlRetorno", Header = "Xml Retorno", Length = 4000)]
        public string XmlRetorno { get; set; }

        /// <summary>
        /// The response code is limited to five characters and the message that follows to 100.
        /// </summary>
        [Column(Name = "CodigoResposta", Header = "Código Resposta", Length = 5)]
        public string CodigoResposta { get; set; }

        [Column(Name = "Mensagem", Header = "Mensagem Erro", Length = 100)]
        public string Mensagem { get; set; }

        [Column(Name = "NSUHost", Header = "NSU do Host", Length = 20)]
        public string NSUHost { get; set; }

        [Column(Name = "Usuario", Header = "Usuário", Length = 60)]
        public string Usuario { get; set; }

        #endregion Campos

        public override string ToString()
        {
            // Falls back to the base text only when Transacao is null.
            return Transacao ?? base.ToString();
        }


    }
}
