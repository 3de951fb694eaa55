/*
 * Loads and builds the EFD tax-code entities (CST ICMS, IPI, PIS, COFINS) and maps ICMS codes to
 * derived values. Each Get method creates an empty entity, uses it both as the query template and
 * inside the criteria lambda, and returns whatever EntityUtils.GetEntityByCriteria gives back.
 * Each Build method only sets Id in memory, with no database access. GetCstIcmsOrigem and
 * GetCstIcmsId split one ICMS code into an origin and a code, and Simples Nacional codes are
 * handled apart. GetSituacaoTributariaECF turns a three-digit CST and a rate into a one-letter ECF
 * situation.
 */
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Base.Utils;

using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Business.Arguments.EFD;

namespace PelnoDex.Business.Cadastros.EFD
{
    public static class EfdBusiness
    {
        #region Methods

        /// <summary>
        /// The local cstIcms is the entity instance handed to the query and the source of the Id
        /// property in the criteria, and the query result replaces it.
        /// </summary>
        public static EfdCstIcmsVO GetCstIcms(IEntityManager em, string id)
        {
            EfdCstIcmsVO cstIcms = new EfdCstIcmsVO();
            cstIcms = EntityUtils.GetEntityByCriteria<EfdCstIcmsVO>(em, cstIcms,
                DetachedCriteria.New(() => cstIcms.Id == id));

            return cstIcms;
        }

        /// <summary>
        /// Creates a new instance with only Id set; nothing is read from the database, and the same
        /// holds for the other Build methods.
        /// </summary>
        public static EfdCstIcmsVO BuildCstIcms(string id)
        {
            return new EfdCstIcmsVO() { Id = id };
        }

        public static EfdCstIpiVO GetCstIpi(IEntityManager em, string id)
        {
            EfdCstIpiVO cstIpi = new EfdCstIpiVO();
            cstIpi = EntityUtils.GetEntityByCriteria<EfdCstIpiVO>(em, cstIpi,
                DetachedCriteria.New(() => cstIpi.Id == id));

            return cstIpi;
        }

        public static EfdCstIpiVO BuildCstIpi(string id)
        {
            return new EfdCstIpiVO() { Id = id };
        }

        public static EfdCstPisVO GetCstPis(IEntityManager em, string id)
        {
            EfdCstPisVO cstPis = new EfdCstPisVO();
            cstPis = EntityUtils.GetEntityByCriteria<EfdCstPisVO>(em, cstPis,
                DetachedCriteria.New(() => cstPis.Id == id));

            return cstPis;
        }

        public static EfdCstPisVO BuildCstPis(string id)
        {
            return new EfdCstPisVO() { Id = id };
        }

        public static EfdCstCofinsVO GetCstCofins(IEntityManager em, string id)
        {
            EfdCstCofinsVO cstCofins = new EfdCstCofinsVO();
            cstCofins = EntityUtils.GetEntityByCriteria<EfdCstCofinsVO>(em, cstCofins,
                DetachedCriteria.New(() => cstCofins.Id == id));

            return cstCofins;
        }

        public static EfdCstCofinsVO BuildCstCofins(string id)
        {
            return new EfdCstCofinsVO() { Id = id };
        }

        public static string GetCstIcmsOrigem(EfdCstIcmsVO cstIcms)
        {
            // For Simples Nacional codes the origin is fixed to "0" instead of being cut from Id.
            if (cstIcms.IsSimplesNacional)
            {
                return "0";
            }
            return StringUtils.GetStringInterval(cstIcms.Id, 0);
        }

        /// <summary>
        /// Simples Nacional codes are returned whole. Other codes are cut from Id by
        /// StringUtils.GetStringInterval with arguments 1 and 2, while GetCstIcmsOrigem cuts the
        /// same Id starting at position 0.
        /// </summary>
        public static string GetCstIcmsId(EfdCstIcmsVO cstIcms)
        {
            if (cstIcms.IsSimplesNacional)
            {
                return cstIcms.Id;
            }
            return StringUtils.GetStringInterval(cstIcms.Id, 1, 2);
        }

        public static string GetSituacaoTributariaECF(string cst, decimal aliquota)
        {
            // Matching is on the exact string, so codes must be three digits. "00", " 000" or a
            // null cst all fall to default and give "N".
            switch (cst)
            {
                case "000":
                    return "T";
                case "010":
                    return "T";
                case "020":
                    return "T";
                case "030":
                    return "F";
                case "040":
                    return "I";
                case "041":
                    return "I";
                case "050":
                    return "F";
                case "060":
                    return "F";
                case "070":
                    return "F";
                // "090" is the only code whose result depends on aliquota: ("090", 18m) gives "T",
                // while ("090", 0m) or a negative rate gives "N".
                case "090":
                    if (aliquota > 0)
                    {
                        return "T";
                    }
                    return "N";
                default:
                    return "N";
            }

        }

        public static EfdClassificacaoTributariaVO BuildClassificacaoTributaria(string id)
        {
            return new EfdClassificacaoTributariaVO() { Id = id };
        }

        #endregion
    }
}
