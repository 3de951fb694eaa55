namespace Safe.Domain.Entities.IntegradorBancoSafra
{
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Enum;
    using Safe.Domain.Contracts;
    using System;

    /// <summary>
    /// Entidade que representa logs dos envio e recebimento dos Arquivos do Integrador
    /// </summary>
    [Table(Name = "IntegradorSafraLog", Description = "Tabela de log de Arquivos do Integrador")]
    public class IntegradorSafraLogVO : SafeEntity
    {
        /// <summary>
        /// Codigo do arquivo (NumArquivo)
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "NumArquivo", Header = "Numero do Arquivo")]
        public Int32 Arquivo { get; set; }

        /// <summary>
        /// Identificador da empresa (Cod)
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Empresa", Header = "Código da Empresa", Length = 14)]
        public Int32 Empresa { get; set; }

        /// <summary>
        /// ArquivoConteudo
        /// </summary>
        [Column(Name = "ArquivoConteudo", Header = "Conteudo do Arquivo gerado")]
        public string ArquivoConteudo { get; set; }

        /// <summary>
        /// Data
        /// </summary>
        [Column(Name = "Data", Header = "Data de criacao do Log")]
        public DateTime Data { get; set; }
        /// <summary>
        /// Hora
        /// </summary>
        [Column(Name = "Hora", Header = "Hora de criacao do Log")]
        public TimeSpan Hora { get; set; }

        /// <summary>
        /// Usuario
        /// </summary>
        [Column(Name = "Usuario", Header = "Codigo do usuario")]
        public Int32 Usuario { get; set; }
        
        /// <summary>
        /// CodigoBancoSafa
        /// </summary>
        [Column(Name = "CodigoEmpresaSafra", Header = "Codigo da empresa fornecida pelo banco safa")]
        public String CodigoEmpresaBancoSafa { get; set; }

    }
}
