/*
 * Stores an attachment record in TbOpr_EmailAnexo. It holds an auto-numbered Id, a required
 * company reference, and a file name and an optional path, each declared with length 500.
 * AnexoPorEmailVO links these rows to emails.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Email
{
    [Table(Name = "TbOpr_EmailAnexo", Description = "Email Anexo")]
    public class EmailAnexoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cEmailAnexo", Header = "Email Anexo", Description = "Email Anexo")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cEmpresa",
                   ForeignKey = "cEmpresa",
                   Description = "Código da Empresa",
                   IsNullable = false)]
        public Cadastro.Tabelas.EmpresaVO Empresa { get; set; }

        [Column(Name = "NomeAnexo", Header = "Nome Anexo", Description = "Nome Anexo", Length = 500)]
        public string NomeAnexo { get; set; }

        /// <summary>
        /// Nullable, unlike NomeAnexo, so an attachment row may exist with only a name.
        /// </summary>
        [Column(Name = "PathAnexo", Header = "Path Anexo", Description = "Path Anexo", IsNullable = true, Length = 500)]
        public string PathAnexo { get; set; }
    }
}
