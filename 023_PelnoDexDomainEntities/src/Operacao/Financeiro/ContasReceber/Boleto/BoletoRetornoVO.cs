/*
 * Maps TbFin_BoletoRetorno, one retorno per row. Each row holds the file name and text, a
 * DataRetorno/HoraRetorno pair and two decimal totals. Like BoletoRemessaVO, it is keyed by an
 * IncrementalKey Id with Cedente as a composite key part. BoletoRetornoItemVO rows reference it
 * through cBoletoRetorno.
 */
using Veltatec.Data.Framework.Attributes;
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using System;
using System.Data;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto {
    [Table( Name = "TbFin_BoletoRetorno", Description = "Tabela de Retornos de Boleto" )]
    public class BoletoRetornoVO : PelnoDexEntity {

        [IncrementalKey]
        [Column( Name = "cBoletoRetorno", Header = "Código", Description = "Código da Retorno" )]
        public double? Id { get; protected set; }

        [CompositeKeyPart]
        [BelongsTo( Name = "cCedente", ForeignKey = "cCedente", Description = "Código do Cedente", Lazy = true )]
        public FinanceiroCedenteVO Cedente { get; set; }

        /// <summary>
        /// ArquivoNome is capped at 200 characters; Arquivo below is AnsiString with no length set.
        /// </summary>
        [Column( Name = "ArquivoNome", Header = "Nome Arquivo", Description = "Nome do Arquivo", IsNullable = true, Length = 200)]
        public String ArquivoNome { get; set; }

        [Column( Name = "Arquivo", Header = "Arquivo", Description = "Arquivo", DbType = DbType.AnsiString, IsNullable = true )]
        public String Arquivo { get; set; }

        [Column( Name = "DataRetorno", Header = "Data Retorno", Description = "Data de Retorno" )]
        public DateTime DataRetorno { get; set; }

        [Column( Name = "HoraRetorno", Header = "Hora Retorno", Description = "Hora de Retorno" )]
        public TimeSpan HoraRetorno { get; set; }

        /// <summary>
        /// ValorArquivo and ValorLiquidado are non-nullable decimals declared with Default 0.
        /// </summary>
        [Column( Name = "ValorArquivo", Header = "Valor Arquivo", Description = "Valor Total do Arquivo", Default = 0 )]
        public decimal ValorArquivo { get; set; }

        [Column( Name = "ValorLiquidado", Header = "Valor Liquidado", Description = "Valor Liquidado do Arquivo", Default = 0 )]
        public decimal ValorLiquidado { get; set; }

    }
}
