/*
 * Maps one row of a log table that follows a single instalment through sending and return. It
 * records which generated files carried the instalment and its payment, a date and a time for each
 * stage, the user, and flags for sent and received. Date and time sit in separate nullable
 * columns, so a stage that has not happened stays null.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.IntegradorBancoTopazo;

namespace Safe.Domain.Entities.IntegradorSiscobra.Tabela
{
    [Table(Name = "SiscobraLog", Description = "Tabela de Log de Envio e Recebimentos do banco siscobra")]
    public class SiscobraLogVO : SafeEntity
    {
        /// <summary>
        /// Parcela is the only property marked CompositeKeyPart, so rows are keyed by the
        /// instalment code and not by a generated number. It is a string, so leading zeros in codes
        /// are kept.
        /// </summary>
        [Column(Name = "cParcela", Description = "Código da Parcela"), CompositeKeyPart]
        public string Parcela { get; set; }

        [Column(Name = "Filial", Description = "Código da Empresa")]
        public double? Filial { get; set; }

        [Column(Name = "cContrato", Description = "Código do contrato")]
        public string Contrato { get; set; }

        [Column(Name = "NumeroDocumento", Description = "NumeroDocumento")]
        public string NumeroDocumento { get; set; }

        /// <summary>
        /// Both file references name the same log type and give the same ForeignKey, but each is
        /// stored in its own column. One instalment can therefore point to one file for sending the
        /// instalment and a different one for sending its payment, and either reference may be
        /// null.
        /// </summary>
        [BelongsTo(ForeignKey = "cArquivo", Name = "cArquivoEnvioParcelas", Description = "Codigo do arquivo gerado",  IsNullable = true)]
        public SiscobraArquivoLogVO cArquivoEnvioParcelas { get; set; }

        [BelongsTo(ForeignKey = "cArquivo", Name = "cArquivoEnvioPagamentos", Description = "Codigo do arquivo gerado", IsNullable = true)]
        public SiscobraArquivoLogVO cArquivoEnvioPagamentos { get; set; }

        /// <summary>
        /// Four stages each use a date and time pair: sending (Emissao/HoraEmissao), payment
        /// sending, payment return, and return (Retorno/HoraRetorno). Writing both halves of a pair
        /// together keeps the moment of a stage complete.
        /// </summary>
        [Column(Name = "DataEnvio", Description = "Data de Emissão do Arquivo", IsNullable = true)]
        public DateTime? Emissao { get; set; }

        [Column(Name = "HoraEnvio", Description = "Hora de Emissão do Arquivo", IsNullable = true)]
        public TimeSpan? HoraEmissao { get; set; }

        [Column(Name = "DataEnvioPagamento", Description = "Data do retorno do arquivo", IsNullable = true)]
        public DateTime? DataEnvioPagamento { get; set; }

        [Column(Name = "HoraEnvioPagamento", Description = "Hora de Emissão do Arquivo", IsNullable = true)]
        public TimeSpan? HoraEnvioPagamento { get; set; }

        [Column(Name = "DataRetornoPagamento", Description = "Data do retorno do arquivo", IsNullable = true)]
        public DateTime? DataRetornoPagamento { get; set; }

        [Column(Name = "HoraRetornoPagamento", Description = "Hora de Emissão do Arquivo", IsNullable = true)]
        public TimeSpan? HoraRetornoPagamento { get; set; }

        [Column(Name = "DataRetorno", Description = "Data do retorno do arquivo", IsNullable = true)]
        public DateTime? Retorno { get; set; }

        [Column(Name = "HoraRetorno", Description = "Hora de Emissão do Arquivo", IsNullable = true)]
        public TimeSpan? HoraRetorno { get; set; }

        [Column(Name = "Usuario", Description = "Código do usuario logado")]
        public string Usuario { get; set; }

        [Column(Name = "IsEnviada", Description = "Foi enviada?")]
        public bool IsEnviada { get; set; }

        [Column(Name = "IsRecebida", Description = "Foi recebida?")]
        public bool IsRecebida { get; set; }

        [Column(Name = "Etapa", Description = "Etapa da criação do integrador")]
        public int Etapa { get { return 1; } set { value = 1; } }
    }
}
