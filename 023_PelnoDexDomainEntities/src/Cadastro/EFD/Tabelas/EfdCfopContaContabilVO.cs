/*
 * Maps the accounting account a company uses for each CFOP. Empresa and Cfop form the composite
 * key, so each company and CFOP pair holds a single account.
 */
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table(Name = "TbCad_CfopContaContabil", Description = "Tabela de Cadastro de Conta Contábil por CFOP e Empresa")]
    public class EfdCfopContaContabilVO : PelnoDexEntity
    {
        [CompositeKeyPart, BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        [CompositeKeyPart, BelongsTo(Name = "cCfop", ForeignKey = "cCfop")]
        public EfdCfopVO Cfop { get; set; }

        /// <summary>
        /// Declared without IsNullable, unlike the optional account references in
        /// RegraTributariaVO.
        /// </summary>
        [BelongsTo(Name = "cContaContabil", ForeignKey = "cContaContabil")]
        public ContaContabilVO ContaContabil { get; set; }
    }
}
