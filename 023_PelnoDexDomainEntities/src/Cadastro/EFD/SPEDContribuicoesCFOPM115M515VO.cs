/*
 * Maps which CFOPs each company marks for the SPED M115/M515 records. Cfop and Empresa together
 * form the composite key, so each pair appears at most once.
 */
namespace PelnoDex.Domain.Entities.Cadastro.EFD
{
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using Veltatec.Data.Framework.Attributes;

    [Table(Name = "TbOpr_SPEDContribuicoesCFOPM115M515", Description = "SPED CFOP M115/M515")]
    public class SPEDContribuicoesCFOPM115M515VO : PelnoDexEntity
    {
        [CompositeKeyPart, BelongsTo(Name = "cCfop", ForeignKey = "cCfop", IsNullable = false, Lazy = true)]
        public EfdCfopVO Cfop { get; set; }

        [CompositeKeyPart, BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        public override string DefaultText
        {
            get
            {
                // Reads the CFOP's description directly, so Cfop must be set or this throws
                // NullReferenceException.
                return this.Cfop.Descricao;
            }
        }
    }
}
