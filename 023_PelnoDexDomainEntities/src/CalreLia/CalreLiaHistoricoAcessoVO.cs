using System;


using Veltatec.Data.Framework.Attributes;

using Newtonsoft.Json;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.CalreLia.Enums;

namespace PelnoDex.Domain.Entities.CalreLia
{
    /// <summary>
    /// Access history for the tax-rule service, keyed by the incremental Id together with the
    /// company, so access records belong to a single company. Both consumption dates are nullable,
    /// so an access that has never consumed anything has no first or last date. The three pending
    /// counters default to 0 rather than null, which lets callers add to them without a null check.
    /// They count returned products, products with an invalid EAN and products with an invalid
    /// internal code.
    /// </summary>
    [Table( Name = "TbInt_CalreLiaHistoricoAcesso",
    Description = "Tabela de Históricos de Acessos da CalreLia" )]
    public class CalreLiaHistoricoAcessoVO : PelnoDexEntity
    {
        /// <summary>
        /// Código
        /// </summary>
        [IncrementalKey]
        [Column( Name = "cCalreLiaHistoricoAcesso" )]
        public double? Id { get; set; }

        /// <summary>
        /// Código da Empresa
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo( Name = "cEmpresa", ForeignKey = "cEmpresa" )]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Data do Primeiro Consumo
        /// </summary>
        [Column( Name = "DataPrimeiroConsumo", IsNullable = true, IsOnlyDatePart = false )]
        public DateTime? DataPrimeiroConsumo { get; set; }

        /// <summary>
        /// Data do último consumo
        /// </summary>
        [Column( Name = "DataUltimoConsumo", IsNullable = true, IsOnlyDatePart = false )]
        public DateTime? DataUltimoConsumo { get; set; }

        /// <summary>
        /// Data de Inicio dos Produtos Pendentes
        /// </summary>
        [Column( Name = "ProdutosPendentesDataInicio", IsNullable = true, IsOnlyDatePart = false )]
        public DateTime? ProdutosPendentesDataInicio { get; set; }

        #region Configuração de Produtos Devolvidos
        
        /// <summary>
        /// Qtde de Produtos da Calrelia Devolvidos
        /// </summary>
        [Column( Name = "ProdutosPendentesDevolvidos" , Default = 0 )]
        public int ProdutosPendentesDevolvidos { get; set; }

        /// <summary>
        /// Qtde de produtos ja enviados cujo ean esteja inválido
        /// </summary>
        [Column( Name = "ProdutosPendentesEan", Default = 0 )]
        public int ProdutosPendentesEan { get; set; }

        /// <summary>
        /// Qtde de produtos ja enviados cujo código interno esteja inválido
        /// </summary>
        [Column( Name = "ProdutosPendentesInterno", Default = 0 )]
        public int ProdutosPendentesInterno { get; set; }

        #endregion

    }
}
