using System;


using Veltatec.Data.Framework.Attributes;

using Newtonsoft.Json;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.CalreLia.Enums;

namespace PelnoDex.Domain.Entities.CalreLia
{
    /// <summary>
    /// One row per product the tax-rule service returned or rejected during an access. The key is
    /// the incremental Id plus the parent access, so every row belongs to exactly one
    /// CalreLiaHistoricoAcessoVO. DataInclusao, DataDevolucao and MotivoDevolucao are nullable, so a
    /// row can exist before the product has any return date or reason. Descricao is capped at 200
    /// characters.
    /// </summary>
    [Table( Name = "TbInt_CalreLiaHistoricoAcessoProdutosDevolvidos",
    Description = "Tabela de Históricos de Produtos Devolvidos da CalreLia" )]
    public class CalreLiaHistoricoAcessoProdutosDevolvidosVO : PelnoDexEntity
    {
        /// <summary>
        /// Código
        /// </summary>
        [IncrementalKey]
        [Column( Name = "cCalreLiaHistoricoAcessoDetalhe" )]
        public double? Id { get; set; }

        /// <summary>
        /// Código do Acesso da CalreLia
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo( Name = "cCalreLiaHistoricoAcesso", ForeignKey = "cCalreLiaHistoricoAcesso" )]
        public CalreLiaHistoricoAcessoVO CalreLiaHistoricoAcesso { get; set; }

        /// <summary>
        ///     <para>Descrição: Código do Produto</para>
        /// </summary>
        [Column( Name = "Codigo" )]
        public string Codigo { get; set; }

        /// <summary>
        ///     <para>Descrição: Código do Sistema</para>
        /// </summary>
        [Column( Name = "CalreLiaId" )]
        public double? CalreLiaId { get; set; }

        /// <summary>
        /// Descrição
        /// </summary>
        [Column( Name = "Descricao", Length = 200 )]
        public string Descricao { get; set; }

        /// <summary>
        /// Data de Inclusão
        /// </summary>
        [Column( Name = "DataInclusao", IsOnlyDatePart = false, IsNullable = true )]
        public DateTime? DataInclusao { get; set; }

        /// <summary>
        /// Data de Devolução
        /// </summary>
        [Column( Name = "DataDevolucao", IsOnlyDatePart = false, IsNullable = true )]
        public DateTime? DataDevolucao { get; set; }

        /// <summary>
        /// Motivo da Devolução
        /// </summary>
        [Column( Name = "MotivoDevolucao", Length = 200, IsNullable = true )]
        public string MotivoDevolucao { get; set; }
        
    }
}
