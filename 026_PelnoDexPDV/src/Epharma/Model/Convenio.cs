/*
 * Holds one agreement entry from the initialization reply; XmlSerializer rejects the document if
 * either enum element carries a value the enum does not define.
 */
using PelnoDex.PDV.Epharma.Enums;

namespace PelnoDex.PDV.Epharma.Model;

public class Convenio
{
    public string? CodigoConvenio { get; set; }
    public string? NomeConvenio { get; set; }
    public TipoConvenioEnum TipoConvenio { get; set; }
    public TipoReceitaEnum TipoReceita { get; set; }
    public int TipoTabelaPreco { get; set; }
}
