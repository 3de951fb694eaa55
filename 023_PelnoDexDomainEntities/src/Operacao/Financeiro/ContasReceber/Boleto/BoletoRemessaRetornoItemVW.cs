/*
 * Reads VwCad_BoletoRemessaRetornoItem, a view described as a boleto's life cycle, where a row
 * carries a remessa-item id and a retorno-item id side by side with a Tipo string and a
 * NossoNumero. Its occurrence columns repeat those of BoletoRetornoItemVO. DataOperacao and
 * HoraOperacao follow the same date-plus-TimeSpan split as BoletoRemessaVO and BoletoRetornoVO.
 * The class declares no key attribute.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.Financeiro;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto {
    [Table( Name = "VwCad_BoletoRemessaRetornoItem", Description = "Tabela de Ciclo de vida do boleto", IsView = true, Resource = "View.VwCad_BoletoRemessaRetornoItem.sql" )]
    public class BoletoRemessaRetornoItemVW : PelnoDexEntity {

        [Column( Name = "NossoNumero", Header = "Nosso Número", Description = "Nosso Número" )]
        public String NossoNumero { get; set; }

        /// <summary>
        /// The three ids are nullable doubles, matching the double Id keys of the tables, so a row
        /// can hold one id without another. Only this one has a public setter.
        /// </summary>
        [Column( Name = "cBoletoParcelaReceber", Header = "Código", Description = "Código do Boleto Parcela Receber" )]
        public double? BoletoParcelaReceberId { get; set; }

        /// <summary>
        /// Protected setter, like the next id and Tipo: outside code can read these values but
        /// cannot assign them.
        /// </summary>
        [Column( Name = "cBoletoRemessaItem", Header = "Código", Description = "Código do Item de Remessa" )]
        public double? BoletoRemessaItemId { get; protected set; }

        [Column( Name = "cBoletoRetornoItem", Header = "Código", Description = "Código do Item de Retorno" )]
        public double? BoletoRetornoItemId { get; protected set; }

        [Column( Name = "Tipo", Header = "Tipo", Description = "Tipo do Item de Remessa/Retorno" )]
        public string Tipo { get; protected set; }

        [Column( Name = "CodigoOcorrencia", Header = "Ocorrência", IsNullable = true )]
        public String CodigoOcorrencia { get; set; }

        /// <summary>
        /// Length 300 matches DescricaoOcorrencia on BoletoRetornoItemVO.
        /// </summary>
        [Column( Name = "DescricaoOcorrencia", Header = "Desc. Ocorrência", IsNullable = true, Length = 300 )]
        public String DescricaoOcorrencia { get; set; }

        [Column( Name = "DataOcorrencia", Header = "Data Ocorrência", Description = "Data de Ocorrência", IsNullable = true )]
        public DateTime? DataOcorrencia { get; set; }

        /// <summary>
        /// Defaults to TipoOcorrenciaRetornoEnum.Ocorrencia, the same default that
        /// BoletoRetornoItemVO declares.
        /// </summary>
        [Column( Name = "TipoOcorrencia", Header = "Tipo Ocorrência", Default = TipoOcorrenciaRetornoEnum.Ocorrencia )]
        public TipoOcorrenciaRetornoEnum TipoOcorrencia { get; set; }

        /// <summary>
        /// DataOperacao and HoraOperacao are non-nullable, unlike DataOcorrencia, and keep the date
        /// and time of day in separate columns.
        /// </summary>
        [Column( Name = "DataOperacao", Header = "Data Remessa/Retorno", Description = "Data de Remessa/Retorno" )]
        public DateTime DataOperacao { get; set; }

        [Column( Name = "HoraOperacao", Header = "Hora Remessa/Retorno", Description = "Hora de Remessa/Retorno" )]
        public TimeSpan HoraOperacao { get; set; }

    }
}
