/*
 * Answers whether a company has a given module enabled. When Repository.ModulosPorEmpresa holds
 * entries, the check uses that map, keyed by the company's primary key. When the map is null or
 * empty, the check falls back to the company's Contrato string, which is decrypted and
 * deserialized, and then its module values are searched. The named helpers only pass fixed module
 * names to this check.
 */
using PelnoDex.Core;
using System;
using System.Linq;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Business.Sistema
{
    public static class ModuloBusiness
    {
        /// <summary>
        /// The module of the collector's stock count (the stock balance).
        /// </summary>
        public const string MODULO_COLETOR_BALANCO = Repository.MODULO_BALANCO;

        /// <summary>
        /// An empty or null map defers to the contract check. A company missing from a populated
        /// map yields false. Any exception also yields false, for example a null empresa once the
        /// map is populated.
        /// </summary>
        public static bool HasModulo(this EmpresaVO empresa, string modulo)
        {
            try
            {
                if (Repository.ModulosPorEmpresa == null || Repository.ModulosPorEmpresa.Count == 0)
                {
                    return ModuloBusiness.HasModulo(empresa?.Contrato, modulo);
                }

                if (Repository.ModulosPorEmpresa.ContainsKey(empresa.PrimaryKey))
                {
                    return Repository.ModulosPorEmpresa[empresa.PrimaryKey]
                        .Contains(modulo);
                }

                return false;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// A missing or unreadable contract, or an empty module name, gives false. Otherwise the
        /// result is true when any entry in contrato.Modulos has a Value equal to modulo under
        /// ordinal string equality.
        /// </summary>
        public static bool HasModulo(string contratoStr, string modulo)
        {
            var contrato = Deserialize(contratoStr);
            if (contrato == null || String.IsNullOrEmpty(modulo)) return false;

            var contratoModulo = contrato.Modulos.Where(c => c.Value == modulo);

            return contratoModulo.Any();
        }

        public static bool HasModuloCalreLia(EmpresaVO empresa)
        {
            return HasModulo(empresa, "CalreLia");
        }

        public static bool HasModuloRestaurante(EmpresaVO empresa)
        {
            return HasModulo(empresa, "Restaurante");
        }

        public static bool HasModuloConfecoes(EmpresaVO empresa)
        {
            return HasModulo(empresa, "Confeccoes");
        }

        public static bool HasModuloZeDelivery(EmpresaVO empresa)
        {
            return HasModulo(empresa, "ZeDelivery");
        }

        public static bool HasModuloVipCommerce(EmpresaVO empresa)
        {
            return HasModulo(empresa, "VipCommerce");
        }

        /// <summary>
        /// Returns null for an empty input or a failed deserialization. Before returning, it passes
        /// a non-empty Cnpj and HdSerialNumber through StringUtils.OnlyNumericChars, so later
        /// comparisons see the normalized values.
        /// </summary>
        private static Core.Schema.Contrato Deserialize(String contrato)
        {
            if (String.IsNullOrEmpty(contrato))
            {
                return null;
            }

            var contratoDecrypt = Veltatec.Base.Utils.EncryptUtils.Decrypt(contrato);

            var contratoEntity = Core.Schema.Contrato.Deserialize(contratoDecrypt);

            if (contratoEntity == null)
            {
                return null;
            }

            if (!String.IsNullOrEmpty(contratoEntity.Empresa?.Cnpj))
            {
                contratoEntity.Empresa.Cnpj = StringUtils.OnlyNumericChars(contratoEntity.Empresa.Cnpj);
            }

            if (!string.IsNullOrEmpty(contratoEntity.HdSerialNumber))
            {
                contratoEntity.HdSerialNumber = StringUtils.OnlyNumericChars(contratoEntity.HdSerialNumber);
            }

            return contratoEntity;
        }
    }
}
