/*
 * Maps one parcel of TbFin_BoletoParcelaReceber, extending DocumentoParcelaReceberImpl with boleto
 * data: payment codes, remessa tracking, protest days, issuance type and online-registration
 * fields. The row's key is its DocumentoParcelaReceber reference, which is overridden here to
 * attach the key and relation attributes. Three remessa actions (inclusion, alteration and baixa)
 * each get a flag, a user and a date. PrimeiraRemessa and UltimaRemessa point at BoletoRemessaVO
 * rows. BoletoRetornoItemVO links back to this class through cDocumentoParcelaReceber, and
 * BoletoParcelaReceberVW inherits every mapping declared here.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts;
using PelnoDex.Domain.Enums.Financeiro;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto {
    [Table( Name = "TbFin_BoletoParcelaReceber", Description = "Tabela de Parcelas de Boleto Financeiro" )]
    public class BoletoParcelaReceberVO : DocumentoParcelaReceberImpl {

        /// <summary>
        /// Overridden only to add attributes: the parcel reference becomes the composite key part.
        /// Its column name, cDocumentoParcelaReceber, is the ForeignKey that BoletoRetornoItemVO
        /// names when it links to a parcel.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo( Name = "cDocumentoParcelaReceber", ForeignKey = "cDocumentoParcelaReceber", Description = "Código da Parcela do Boleto", Lazy = true )]
        public override DocumentoParcelaReceberVO DocumentoParcelaReceber { get; set; }

        [BelongsTo( Name = "cDocumentoContratoReceber", ForeignKey = "cDocumentoContratoReceber", Description = "Código do Boleto", Lazy = true )]
        public BoletoContratoReceberVO BoletoContratoReceber { get; set; }

        /// <summary>
        /// Cedente is the only relation in this class that explicitly sets IsNullable = false; like
        /// the two relations above, it is marked Lazy.
        /// </summary>
        [BelongsTo( Name = "cCedente", ForeignKey = "cCedente", Description = "Código do Cedente", IsNullable = false, Lazy = true )]
        public FinanceiroCedenteVO Cedente { get; set; }

        /// <summary>
        /// CodigoBarra, NossoNumero and NossoNumeroFormatado carry Index, while LinhaDigitavel and
        /// its formatted form do not. All five are nullable, so a parcel can be stored without
        /// them.
        /// </summary>
        [Index]
        [Column( Name = "CodigoBarra", Header = "Código de Barra", Description = "Código de Barra", IsNullable = true )]
        public String CodigoBarra { get; set; }

        [Column( Name = "LinhaDigitavel", Header = "Linha Digitável", Description = "Linha Digitável", IsNullable = true )]
        public String LinhaDigitavel { get; set; }

        [Column( Name = "LinhaDigitavelFormatada",Header = "Linha Digitável Formatada", Description = "Linha Digitável", IsNullable = true)]
        public String LinhaDigitavelFormatada { get; set; }

        [Index]
        [Column( Name = "NossoNumero", Header = "Nosso Número", Description = "Nosso Número", IsNullable = true )]
        public String NossoNumero { get; set; }

        [Index]
        [Column( Name = "NossoNumeroFormatado", Header = "Nosso Número Formatado", Description = "Nosso Número", IsNullable = true )]
        public String NossoNumeroFormatado { get; set; }

        [Column( Name = "Instrucao", Header = "Instrução", Description = "Instrução do Boleto", IsNullable = true )]
        public String Instrucao { get; set; }

        /// <summary>
        /// IsEnviadoRemessa defaults to false. IsRemessaAlteracao and IsRemessaBaixa below follow
        /// the same pattern, and each flag is paired with a user and a date column for that remessa
        /// action.
        /// </summary>
        [Index]
        [Column( Name = "IsEnviadoRemessa", Header = "Ja foi enviado em remessa?", Default=false)]
        public bool IsEnviadoRemessa { get; set; }

        /// <summary>
        /// The three user relations all use ForeignKey cUsuario and differ only in Name, so each
        /// action has its own column while all of them point at the same user key.
        /// </summary>
        [BelongsTo(Name = "cUsuarioRemessaInclusao", ForeignKey = "cUsuario", IsNullable = true )]
        public UsuarioVO UsuarioRemessaInclusao { get; set; }

        /// <summary>
        /// This date and the other two action dates set IsOnlyDatePart = false. BoletoRemessaVO and
        /// BoletoRetornoVO instead split date and time of day into a DateTime plus a TimeSpan.
        /// </summary>
        [Index]
        [Column( Name = "DataRemessaInclusao", Header = "Data Remessa Inclusão", IsOnlyDatePart = false, IsNullable = true )]
        public DateTime? DataRemessaInclusao { get; set; }

        [BelongsTo( Name = "cUsuarioUltimaAlteracao", ForeignKey = "cUsuario", IsNullable = true )]
        public UsuarioVO UsuarioUltimaAlteracao { get; set; }

        [Index]
        [Column( Name = "IsRemessaAlteracao", Header = "Alterar em remessa?", Default= false)]
        public bool IsRemessaAlteracao { get; set; }

        [Index]
        [Column( Name = "DataUltimaAlteracao", Header = "Data Ultima Alteração", IsOnlyDatePart = false, IsNullable = true )]
        public DateTime? DataUltimaAlteracao { get; set; }

        [BelongsTo( Name = "cUsuarioUltimaBaixa", ForeignKey = "cUsuario", IsNullable = true )]
        public UsuarioVO UsuarioUltimaBaixa { get; set; }

        [Index]
        [Column( Name = "IsRemessaBaixa", Header = "Baixar em remessa?", Default= false)]
        public bool IsRemessaBaixa { get; set; }

        [Index]
        [Column( Name = "DataUltimaBaixa", Header = "Data Ultima Baixa", IsOnlyDatePart = false, IsNullable = true )]
        public DateTime? DataUltimaBaixa { get; set; }

        /// <summary>
        /// Both remessa links name cBoletoRemessa, the key column of BoletoRemessaVO.Id, as their
        /// ForeignKey. Their separate column names let a parcel reference two different remessas at
        /// once.
        /// </summary>
        [BelongsTo( Name = "cPrimeiraRemessa", ForeignKey = "cBoletoRemessa", Description = "Primeira remessa", IsNullable = true )]
        public BoletoRemessaVO PrimeiraRemessa { get; set; }

        [BelongsTo( Name = "cUltimaRemessa", ForeignKey = "cBoletoRemessa", Description = "Ultima remessa", IsNullable = true )]
        public BoletoRemessaVO UltimaRemessa { get; set; }

        /// <summary>
        /// Declared with Default 0; TipoEmissao below is declared with Default
        /// TipoEmissaoBoleto.Propria.
        /// </summary>
        [Column( Name = "DiasProtesto", Header = "Dias Protesto", Default = 0 )]
        public int DiasProtesto { get; set; }

        [Index]
        [Column( Name = "TipoEmissao", Header = "Tipo Emissão", Description = "Tipo Emissão", Default = TipoEmissaoBoleto.Propria )]
        public TipoEmissaoBoleto TipoEmissao { get; set; }

		/// <summary>
		/// IdeBoleto and CopiaCola are nullable strings capped at 100 and 500 characters. QrCode is
		/// nullable binary with IsMax, so no length cap is set.
		/// </summary>
		[Column( Name = "IdeBoleto", Header = "Ide Boleto", Description = "Ide Boleto Registro Online", IsNullable = true, Length = 100 )]
		public String IdeBoleto { get; set; }

		[Column( Name = "CopiaCola", Header = "Texto Copia e Cola", Description = "Texto Copia e Cola do QR Code", IsNullable = true, Length = 500 )]
		public String CopiaCola { get; set; }

		[Column( Name = "QrCode", Header = "QR Code", Description = "QR Code do Boleto", IsNullable = true, IsMax = true, DbType = System.Data.DbType.Binary )]
		public byte[] QrCode { get; set; }

		public BoletoParcelaReceberVO() { }

    }
}
