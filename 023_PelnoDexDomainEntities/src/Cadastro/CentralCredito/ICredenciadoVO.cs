/*
 * Declares the contract for a credenciado value object, which exposes only a nullable numeric Id.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.CentralCredito {
    public interface ICredenciadoVO {
        double? Id { get; set; }
    }
}
