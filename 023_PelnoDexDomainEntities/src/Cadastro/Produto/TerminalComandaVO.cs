/*
 * Holds one terminal comanda service setting per company: an Id defaulting to 1, a unique
 * EmpresaVO reference and an active flag defaulting to false.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbThr_TerminalComanda", Description = "Tabela de Configuração do Serviço de Terminal Comanda")]
    public class TerminalComandaVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cTerminalComanda", Header = "Código", Default = 1)]
        public double? Id { get; set; }

        /// <summary>
        /// IsUnique marks the company reference as unique, so a company has at most one row here.
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", IsUnique = true)]
        public EmpresaVO Empresa { get; set; }

        [Column(Name = "IsAtivo", Header = "Ativo?", Default = false)]
        public bool IsAtivo { get; set; }
    }
}
