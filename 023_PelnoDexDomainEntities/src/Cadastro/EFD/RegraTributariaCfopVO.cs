using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.EFD
{
    /// <summary>
    ///     Tabela: TbCad_RegraTributariaCfop
    ///     Engine: InnoDB
    ///     Schema: PUBLIC
    ///     Descricao: Tabela de Regras Tributarias de CFOP
    /// </summary>
    [Table(Name = "TbCad_RegraTributariaCfop", Description = "Tabela de Regras Tributarias de CFOP")]
    public class RegraTributariaCfopVO : PelnoDexEntity
    {
        #region Properties

        /// <summary>
        ///     Coluna: cCfop
        ///     Cabeçalho: Código de CFOP
        ///     Tamanho: (0,0)
        ///     Nulo: NO
        ///     Chave: FK
        ///     Descricao: Código de CFOP
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", IsNullable = false, Lazy = true)]
        public EfdCfopVO Cfop { get; set; }

        /// <summary>
        ///     Coluna: cEmpresa
        ///     Cabeçalho: Código da Empresa
        ///     Tamanho: (0,0)
        ///     Nulo: YES
        ///     Chave: FK
        ///     Descricao: Código da Empresa
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        ///     Coluna: cRegraTributaria
        ///     Cabeçalho: Regra Tributária
        ///     Tamanho: (0,0)
        ///     Nulo:
        ///     Chave:
        ///     Descricao: Regra Tributária
        /// </summary>
        [BelongsTo(Name = "cRegraTributaria", ForeignKey = "cRegraTributaria", Description = "Regra Tributária")]
        public RegraTributariaVO RegraTributaria { get; set; }

        #endregion

        /// <summary>
        /// Cfop is mapped with Lazy set to true, so reading Descricao here may trigger a load of
        /// the CFOP row. If Cfop is null, this throws NullReferenceException. Because the key is
        /// the CFOP and the company together, rows for different companies show the same text.
        /// </summary>
        public override string DefaultText { get { return Cfop.Descricao; } }
    }
}
