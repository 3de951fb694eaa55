/*
 * Maps a company's cash register to TbCad_FinanceiroRegistradora, holding its password,
 * description, PDV flag, change date and active flag. FinanceiroRegistradoraVW maps the view
 * VwCad_FinanceiroRegistradora. Unlike FinanceiroRedeCartaoVW, it does not inherit from the table
 * class; it declares its own four columns instead. It also holds the company as the numeric
 * cEmpresa value rather than as an EmpresaVO. Neither class overrides DefaultTextExpressions, so
 * both use the base member.
 */
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using Veltatec.Base;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;


namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    /// <summary>
    /// Entidade de mapeamento da tabela "TbCad_FinanceiroRegistradora"
    /// </summary>
    [Table(Name = "TbCad_FinanceiroRegistradora", Description = "Tabela de Cadastro de Caixas Registradoras")]
    public class FinanceiroRegistradoraVO: PelnoDexEntity
    {

        /// <summary>
        /// Key column cRegistradora with a protected setter, so only this class and its subclasses
        /// can assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name="cRegistradora", Header="Código", Description="Código da Caixa Registradora")]
        public double? Id { get; protected set; }

        [BelongsTo(Name= "cEmpresa", ForeignKey= "cEmpresa", Description= "Código da Empresa", IsNullable=false)]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Required text of up to 60 characters.
        /// </summary>
        [Column(Name="Senha", Header="Senha", Description="Senha da Registradora", IsNullable=false, Length=60)]
        public string Senha { get; set; }

        [Column(Name="Descricao", Header="Descrição", Description="Descrição da Caixa Registradora", IsNullable=false, Length=60)]
        public string Descricao { get; set; }

        /// <summary>
        /// The reference is named cVendedorPadrao but joins on cVendedor. It is flagged both in the
        /// mapping, with IsDeprecated, and in C#, with Obsolete, so any code that uses it draws a
        /// warning.
        /// </summary>
        [BelongsTo(Name="cVendedorPadrao", ForeignKey="cVendedor", Description="Código do Vendedor", IsDeprecated=true)]
        [Obsolete]
        public VendedorVO VendedorPadrao { get; set; }

        /// <summary>
        /// Defaults to false, so a new register is not marked as a PDV.
        /// </summary>
        [Column(Name="IsPDV", Header="É PDV?", Description="Marca se registradora é um PDV", Default=false)]
        public bool IsPDV { get; set; }

        [Column(Name="DataAlteracao", Header="Data Alteração", Description="Data da Alteração do Cadastro", IsNullable=true, IsOnlyDatePart=false)]
        public DateTime? DataAlteracao { get; set; }

        /// <summary>
        /// Indexed flag that defaults to true, so a new register starts active.
        /// </summary>
        [Index]
		[Column(Name = "Ativo", Header = "Ativo", Description = "Verifica se a Registradora está Ativa", Default = true)]
        public bool Ativo { get; set; }

        #region Default

        /// <summary>
        /// Falls back to the base text when Descricao is null.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;

        #endregion
    }

    /// <summary>
    /// Entidade de mapeamento da view da Tabela "TbCad_FinanceiroRegistradora"
    /// </summary>
    [Table(Name = "VwCad_FinanceiroRegistradora", Description = "TbCad_FinanceiroRegistradora", IsView = true, Resource = "View.VwCad_FinanceiroRegistradora.sql")]
    public class FinanceiroRegistradoraVW : PelnoDexEntity
    {
        /// <summary>
        /// Uses the same key column as the table class, but here the setter is public.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cRegistradora", Header = "Código", Description = "Código da Registradora")]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Registradora", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        [Column(Name = "DataAlteracao", Header = "Data da ultima alteração", Description="Data da ultima alteração", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime? DataAlteracao { get; set; }

        /// <summary>
        /// The company is held as its numeric code rather than as an EmpresaVO reference, so
        /// readers get the code itself and not an entity.
        /// </summary>
        [Column(Name="cEmpresa", Header="Código da empresa", Description="Código da empresa", IsNullable=false)]
        public double? Empresa { get; set; }

        #region Default

        /// <summary>
        /// No fallback to the base text: a row whose Descricao is null gives null.
        /// </summary>
        public override string DefaultText => Descricao;

        #endregion
    }
}
