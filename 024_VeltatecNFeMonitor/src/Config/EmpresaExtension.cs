/*
 * Turns a company's stored DANFE paper model name into ModeloPapelDanfeNfce: a null or empty name
 * gives the enum's default member, and any other name is parsed by name.
 */
using Veltatec.Base.Utils;
using Veltatec.NFe.Impressao.Enums;

namespace Veltatec.NFe.Monitor.Config
{
    internal static class EmpresaExtension
    {
        public static ModeloPapelDanfeNfce GetModeloPapelDanfe(this Empresa empresa)
        {
            if (string.IsNullOrEmpty(value: empresa.ModeloPapelDanfe))
            {
                return default(ModeloPapelDanfeNfce); // padrão
            }

            return EnumUtils.GetEnumByName<ModeloPapelDanfeNfce>(empresa.ModeloPapelDanfe);
        }
    }
}
