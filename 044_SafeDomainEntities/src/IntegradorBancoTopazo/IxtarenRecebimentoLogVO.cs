namespace Safe.Domain.Entities.IntegradorBancoTopazo
{
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Enum;
    using Safe.Domain.Contracts;
    using System;

	/// <summary>
	/// Entidade que representa o log de Confirmações de Recebimento de Titulo registrado do Topázio
	/// </summary>
	[Table(Name = "IxtarenRecebimentoLog", Description = "Tabela de Log de recebimentos do banco topázio")]
    public class IxtarenRecebimentoLogVO : SafeEntity
    {
        /// <summary>
        /// Contrato
        /// </summary>
        [Column(Name = "cContrato", Description = "Código do contrato")]
        public double? Contrato { get; set; }
        
        /// <summary>
        /// Parcela
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cParcela", Description = "Código da Parcela")]
        public double? Parcela { get; set; }

        /// <summary>
        /// Filial
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Filial", Description = "Código da Empresa")]
        public double? Filial { get; set; }

        /// <summary>
        /// Arquivo
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(ForeignKey = "cArquivo", Name = "cArquivo", Description = "Codigo do arquivo gerado")]
        public IxtarenArquivoLogVO Arquivo { get; set; }

        /// <summary>
        /// Numero da Parcela
        /// </summary>
        [Column(Name = "nParcela", Description = "Numero sequencial da parcela")]
        public Int32 NumeroParcela { get; set; }

        /// <summary>
        /// Emissao
        /// </summary>
        [Column(Name = "DataEmissao", Description = "Data de Emissão do Arquivo")]
        public DateTime Emissao { get; set; }

        /// <summary>
        /// HoraEmissao
        /// </summary>
        [Column(Name = "HoraEmissao", Description = "Hora de Emissão do Arquivo")]
        public TimeSpan HoraEmissao { get; set; }

        /// <summary>
        /// Retorno
        /// </summary>
        [Column(Name = "DataRetorno", Description = "Data do retorno do arquivo", IsNullable = true)]
        public DateTime? Retorno { get; set; }
        

        /// <summary>
        /// Hora do retorno
        /// </summary>
        [Column(Name = "HoraRetorno", Description = "Hora de Emissão do Arquivo")]
        public TimeSpan? HoraRetorno { get; set; }

        /// <summary>
        /// Usuario
        /// </summary>
        [Column(Name = "Usuario", Description = "Código do usuario logado")]
        public string Usuario { get; set; }

        /// <summary>
        /// Enviada?
        /// </summary>
        [Column(Name = "IsEnviada", Description = "Foi enviada?")]
        public bool IsEnviada{ get; set; }

        /// <summary>
        /// Recebida?
        /// </summary>
        [Column(Name = "IsRecebida", Description = "Foi recebida?")]
        public bool IsRecebida { get; set; }

        /// <summary>
        /// Tipo do arquivo
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Tipo", Description = "Tipo do arquivo Enum", Length = 1)]
        public TipoArquivoEnum Tipo { get; set; }
    }
}
