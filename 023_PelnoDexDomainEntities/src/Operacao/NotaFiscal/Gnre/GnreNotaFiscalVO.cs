/*
 * Links a supplier invoice to a GNRE guide; the row holds only these two references, and both are
 * composite key parts, so one invoice may be linked to several guides and a guide to several
 * invoices.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Gnre
{
    [Table(Name = "TbOpr_GnreNotaFiscal", Description = "Tabela ne Gnre")]
    public class GnreNotaFiscalVO : PelnoDexPersistableEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada")]
        public NotaFiscalFornecedorVO NotaFiscalFornecedor { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cGnreGuia", ForeignKey = "cGnreGuia", Description = "GNRE Código")]
        public GnreGuiaVO GnreGuia { get; set; }

    }
}
