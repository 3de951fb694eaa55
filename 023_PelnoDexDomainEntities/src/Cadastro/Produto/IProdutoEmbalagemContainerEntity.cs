/*
 * Marks managed entities that carry a ProdutoEmbalagemVO, so shared code can read or set the
 * packaging of any implementer.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using Veltatec.Domain.Contracts.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Produto {
    public interface IProdutoEmbalagemContainerEntity : IManagedEntity {
        ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }
    }
}
