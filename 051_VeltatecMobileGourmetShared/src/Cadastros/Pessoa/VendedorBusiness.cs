/*
 * Checks a seller's typed password by passing it through EncryptUtils.Encrypt and comparing the
 * result with the stored value; an empty or null stored value always fails.
 */
using Veltatec.Base.Utils;

namespace Veltatec.Mobile.Gourmet.Shared.Cadastros.Pessoa
{
    public static class VendedorBusiness
    {
        public static bool IsVendedorAutenticado(string vendedorSenha, string senha)
        {
            if (string.IsNullOrEmpty(vendedorSenha))
            {
                return false;
            }
            else
            {
                string vendedorSenhaEncriptada = EncryptUtils.Encrypt(senha);
                return vendedorSenha == vendedorSenhaEncriptada;
            }
        }
    }

}
