/*
 * Gives uniform access to the tax fields of NF-e items, whose concrete ICMS, PIS, COFINS and IPI
 * group classes differ in which fields they carry. Each getter names a field, and Valor looks that
 * field up on the group's runtime type through reflection. CST values are mapped back to their XML
 * codes, while CSOSN and orig come out as numbers.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Estadual;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Federal;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Reads the values of an imported NF-e's tax groups whatever the group is (ICMS00, ICMS10,
    /// PISAliq, PISNT, IPITrib...): a value the group does not carry reads as zero, and a CST as
    /// its code in the layout.
    /// </summary>
    public static class NFeImpostoExtensions
    {
        private static decimal Valor(object grupo, string campo)
        {
            // GetProperty matches the public name exactly and case-sensitively, so the field names
            // passed in must follow the layout's spelling. For example, an ICMS40 group has no
            // vBC, so GetvBC returns 0, and a nullable property left unset also reads as 0.
            object valor = grupo?.GetType().GetProperty(campo)?.GetValue(grupo);
            return valor == null ? 0m : Convert.ToDecimal(valor);
        }

        private static string Cst(object grupo)
        {
            object cst = grupo?.GetType().GetProperty("CST")?.GetValue(grupo);
            if (cst == null)
            {
                return null;
            }

            // The lookup finds the enum member named by the value and returns its XmlEnum name.
            // When the member has no such attribute, or the value matches no single member, the
            // ToString text is returned instead.
            var xmlEnum = cst.GetType().GetField(cst.ToString())?.GetCustomAttributes(typeof(XmlEnumAttribute), false).Cast<XmlEnumAttribute>().FirstOrDefault();
            return xmlEnum?.Name ?? cst.ToString();
        }

        public static decimal GetvBC(this ICMSBasico icms) => Valor(icms, "vBC");
        public static decimal GetpICMS(this ICMSBasico icms) => Valor(icms, "pICMS");
        public static decimal GetvICMS(this ICMSBasico icms) => Valor(icms, "vICMS");
        public static decimal GetpRedBC(this ICMSBasico icms) => Valor(icms, "pRedBC");
        public static decimal GetvICMSDeson(this ICMSBasico icms) => Valor(icms, "vICMSDeson");
        public static decimal GetpMVAST(this ICMSBasico icms) => Valor(icms, "pMVAST");
        public static decimal GetpRedBCST(this ICMSBasico icms) => Valor(icms, "pRedBCST");
        public static decimal GetvBCST(this ICMSBasico icms) => Valor(icms, "vBCST");
        public static decimal GetpICMSST(this ICMSBasico icms) => Valor(icms, "pICMSST");
        public static decimal GetvICMSST(this ICMSBasico icms) => Valor(icms, "vICMSST");
        public static decimal GetpFCP(this ICMSBasico icms) => Valor(icms, "pFCP");
        public static decimal GetvFCP(this ICMSBasico icms) => Valor(icms, "vFCP");
        public static decimal GetpFCPST(this ICMSBasico icms) => Valor(icms, "pFCPST");
        public static decimal GetvFCPST(this ICMSBasico icms) => Valor(icms, "vFCPST");

        public static string GetCSOSN(this ICMSBasico icms)
        {
            object csosn = icms?.GetType().GetProperty("CSOSN")?.GetValue(icms);
            // The unboxing cast needs CSOSN to hold an int or an int-based enum, and it returns
            // the numeric value rather than an XML name.
            return csosn == null ? null : ((int)csosn).ToString();
        }

        public static int? GetOrig(this ICMSBasico icms) => icms == null ? (int?)null : (int)icms.orig;
        public static decimal GetpCredSN(this ICMSBasico icms) => Valor(icms, "pCredSN");
        public static decimal GetvCredICMSSN(this ICMSBasico icms) => Valor(icms, "vCredICMSSN");

        public static string GetCST(this PISBasico pis) => Cst(pis);
        public static decimal GetvBC(this PISBasico pis) => Valor(pis, "vBC");
        public static decimal GetpPIS(this PISBasico pis) => Valor(pis, "pPIS");
        public static decimal GetvPIS(this PISBasico pis) => Valor(pis, "vPIS");

        public static string GetCST(this COFINSBasico cofins) => Cst(cofins);
        public static decimal GetvBC(this COFINSBasico cofins) => Valor(cofins, "vBC");
        public static decimal GetpCOFINS(this COFINSBasico cofins) => Valor(cofins, "pCOFINS");
        public static decimal GetvCOFINS(this COFINSBasico cofins) => Valor(cofins, "vCOFINS");

        /// <summary>
        /// These getters read ipi.TipoIPI, so ipi itself must not be null. A null TipoIPI reads as
        /// zero and as a null CST.
        /// </summary>
        public static string GetCST(this IPI ipi) => Cst(ipi.TipoIPI);
        public static decimal GetvBC(this IPI ipi) => Valor(ipi.TipoIPI, "vBC");
        public static decimal GetpIPI(this IPI ipi) => Valor(ipi.TipoIPI, "pIPI");
        public static decimal GetvIPI(this IPI ipi) => Valor(ipi.TipoIPI, "vIPI");
    }
}
