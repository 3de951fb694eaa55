/*
 * Models a Grupo with classification strings, the Piscofins, Ipi and Cbs blocks, and an array of
 * Regra entries, each of which may carry its own Ibs block. The Grupo constructor fills the arrays
 * and two of the three blocks, so a new instance can be read without null checks on those members.
 * Rates are held as decimal throughout. Piscofins, Cbs, Ibs and Regra keep optional dtVigIni and
 * dtVigFin values as nullable DateTime.
 */
using System;

namespace Veltatec.CalreLia.Model.Models
{
    /// <summary>
    /// A set of products that share one tax structure. produto and codCalreLia list the codes
    /// belonging to the group.
    /// </summary>
    public class Grupo
    {
        public Int32 codigo { get; set; }
        public string ncm { get; set; }
        public string cest { get; set; }
        public string lista { get; set; }
        public string tipo { get; set; }
        public string codanp { get; set; }
        public Piscofins piscofins { get; set; }
        public Ipi ipi { get; set; }
        public Cbs cbs { get; set; }
        public Regra[] regra { get; set; }
        public string[] produto { get; set; }
        public string[] codCalreLia { get; set; }

        /// <summary>
        /// Empty arrays let code loop over regra, produto and codCalreLia on a new Grupo, with each
        /// loop running zero times. cbs is not set here, so unlike piscofins and ipi it stays null
        /// until assigned.
        /// </summary>
        public Grupo()
        {
            regra = new Regra[0];
            produto = new string[0];
            codCalreLia = new string[0];

            piscofins = new Piscofins();
            ipi = new Ipi();
        }
    }

    public class Piscofins
    {
        public string cstEnt { get; set; }
        public string cstSai { get; set; }
        public decimal aliqPis { get; set; }
        public decimal aliqCofins { get; set; }
        public string nri { get; set; }
        /// <summary>
        /// Null when no date is given, and nothing here checks that dtVigIni falls before dtVigFin.
        /// </summary>
        public DateTime? dtVigIni { get; set; }
        public DateTime? dtVigFin { get; set; }
    }

    public class Ipi
    {
        public string cstEnt { get; set; }
        public string cstSai { get; set; }
        public decimal aliqipi { get; set; }
        public string codenq { get; set; }
        public string ex { get; set; }
    }

    /// <summary>
    /// Regra has no constructor, so ibs and every string member start as null.
    /// </summary>
    public class Regra
    {
        public int codigo { get; set; }
        public string uf { get; set; }
        /// <summary>
        /// Kept as a string, while aliqicms and the other rates below are decimal.
        /// </summary>
        public string pICMSPDV { get; set; }
        public string simbPDV { get; set; }
        public string cst { get; set; }
        public string csosn { get; set; }
        public decimal aliqicms { get; set; }
        public decimal reducaobcicms { get; set; }
        public decimal reducaobcicmsst { get; set; }
        public decimal aliqicmsst { get; set; }
        public decimal iva { get; set; }
        public decimal fcp { get; set; }
        public string codBenef { get; set; }
        public decimal pDifer { get; set; }
        public string antecipado { get; set; }
        /// <summary>
        /// Stored as int, so any leading zeros in a code cannot be kept.
        /// </summary>
        public int cfopCompra { get; set; }
        public int cfopVenda { get; set; }
        public string desonerado { get; set; }
        public decimal icmsdeson { get; set; }
        public string excecao { get; set; }
        /// <summary>
        /// Nothing creates this by default, so it is null unless assigned.
        /// </summary>
        public Ibs ibs { get; set; }
        public DateTime? dtVigIni { get; set; }
        public DateTime? dtVigFin { get; set; }
    }

    /// <summary>
    /// Cbs hangs off Grupo once, while Ibs hangs off each Regra, so Ibs values can differ per rule.
    /// </summary>
    public class Cbs
    {
        public string cClassTrib { get; set; }
        public string descrcClassTrib { get; set; }
        public string cst { get; set; }
        public string descrCST { get; set; }
        public decimal aliquota { get; set; }
        public decimal reducao { get; set; }
        public decimal reducaoBcCBS { get; set; }
        public string ampLegal { get; set; }
        public DateTime? dtVigIni { get; set; }
        public DateTime? dtVigFin { get; set; }

    }

    public class Ibs
    {
        public string cClassTrib { get; set; }
        public string descrcClassTrib { get; set; }
        public string cst { get; set; }
        public string descrCST { get; set; }
        public decimal ibsUF { get; set; }
        public decimal ibsMun { get; set; }
        public decimal reducaoaliqIBS { get; set; }
        public decimal reducaoBcIBS { get; set; }
        public DateTime? dtVigIni { get; set; }
        public DateTime? dtVigFin { get; set; }
    }


}
