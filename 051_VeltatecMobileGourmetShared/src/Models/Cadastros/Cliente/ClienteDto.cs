/*
 * Entity type with no members; its inherited GetId throws when called.
 */
namespace Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Cliente
{
    public class ClienteDto : Contracts.Entity
    {
    }
}
