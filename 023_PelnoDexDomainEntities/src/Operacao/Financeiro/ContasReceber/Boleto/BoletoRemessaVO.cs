/*
 * Maps TbFin_BoletoRemessa, one remessa per row. Each row holds the file text and name, the date
 * and time of day it records, the user, an occurrence code and description, a numeric code and a
 * confirmation flag. It is keyed by an IncrementalKey Id together with the Cedente reference.
 * BoletoParcelaReceberVO points to it twice, through PrimeiraRemessa and UltimaRemessa.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;
using System.Data;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto {
    [Table( Name = "TbFin_BoletoRemessa", Description = "Tabela de Remessas de Boleto" )]
    public class BoletoRemessaVO : PelnoDexEntity {

        /// <summary>
        /// Protected setter, so code outside the class and its subclasses cannot assign the key.
        /// Its column, cBoletoRemessa, is the ForeignKey that both parcel remessa links name.
        /// </summary>
        [IncrementalKey]
        [Column( Name = "cBoletoRemessa", Header = "Código", Description = "Código da Remessa" )]
        public Nullable<double> Id { get; protected set; }

        /// <summary>
        /// Cedente is also a composite key part and is marked Lazy.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo( Name = "cCedente", ForeignKey = "cCedente", Description = "Código do Cedente", Lazy = true )]
        public FinanceiroCedenteVO Cedente { get; set; }

        [BelongsTo( Name = "cUsuario", ForeignKey = "cUsuario" )]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Arquivo is stored as DbType.AnsiString, which is non-Unicode text, with no Length given.
        /// </summary>
        [Column( Name = "Arquivo", Header = "Arquivo", Description = "Arquivo", DbType = DbType.AnsiString, IsNullable = true )]
        public String Arquivo { get; set; }

        [Column( Name = "NomeArquivo", Header = "Nome Arquivo", IsNullable = true )]
        public String NomeArquivo { get; set; }

        /// <summary>
        /// DataRemessa holds the date and HoraRemessa the time of day as a TimeSpan; both are
        /// non-nullable.
        /// </summary>
        [Column( Name = "DataRemessa", Header = "Data Remessa", Description = "Data de Remessa" )]
        public DateTime DataRemessa { get; set; }

        [Column( Name = "HoraRemessa", Header = "Hora Remessa", Description = "Hora de Remessa" )]
        public TimeSpan HoraRemessa { get; set; }

        [Column( Name = "CodigoOcorrencia", Header = "Ocorrência", IsNullable = true )]
        public String CodigoOcorrencia { get; set; }

        [Column( Name = "DescricaoOcorrencia", Header = "Desc. Ocorrência", IsNullable = true )]
        public String DescricaoOcorrencia { get; set; }

		/// <summary>
		/// CodigoRemessa is a nullable Int32, so a remessa can be stored without one. IsConfirmado
		/// defaults to false.
		/// </summary>
		[Column( Name = "CodigoRemessa", Header = "Codigo da Remessa", IsNullable = true )]
		public Int32? CodigoRemessa { get; set; }

		[Column( Name = "IsConfirmado", Default = false )]
        public bool IsConfirmado { get; set; }

		/// <summary>
		/// Marked both [Obsolete] and IsDeprecated, so C# code that uses this property gets a
		/// warning.
		/// </summary>
		[Obsolete]
		[BelongsTo( Name = "cBoletoRemessaTipoMovimento", ForeignKey = "cBoletoRemessaTipoMovimento", Description = "Código do Tipo da Ocorrência da Remessa", IsDeprecated = true )]
		public BoletoRemessaTipoMovimentoVO RemessaTipoMovimento { get; set; }
	}
}
