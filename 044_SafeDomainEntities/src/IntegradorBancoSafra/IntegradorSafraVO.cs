namespace Safe.Domain.Entities.IntegradorBancoSafra
{
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Enum;
    using Safe.Domain.Contracts;
    using System;

    /// <summary>
    /// Entidade que representa os Arquivos do Integrador
    /// </summary>
    [Table(Name = "IntegradorSafra", Description = "Tabela de Cadastro Arquivos do Integrador")]
    public class IntegradorSafraVO : SafeEntity
    {


        /// <summary>
        /// Identificador da empresa (Cod)
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Empresa", Header = "Código da Empresa")]
        public Int32 Empresa { get; set; }

        /// <summary>
        /// Numero do arquivo (NumArquivo)
        /// </summary>
        [Column(Name = "NumArquivo", Header = "Numero do Arquivo")]
        public Int32 Arquivo { get; set; }

        /// <summary>
        /// CodigoBancoSafa
        /// </summary>
        [Column(Name = "CodigoEmpresaBancoSafa", Header = "Codigo da empresa fornecida pelo banco safa")]
        public String CodigoEmpresaBancoSafa { get; set; }
        
    }
}
