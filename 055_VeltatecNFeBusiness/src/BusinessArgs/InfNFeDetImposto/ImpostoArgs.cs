namespace Veltatec.NFe.Business.BusinessArgs
{
    /// <summary>
    /// Valores do ICMS de um item; o CST (ou CSOSN) escolhe o grupo gerado.
    /// </summary>
    public class IcmsArgs
    {
        public string orig { get; set; }
        public string cst { get; set; }
        public decimal vBC { get; set; }
        public decimal pRedBC { get; set; }
        public decimal pICMS { get; set; }
        public decimal vICMS { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal? vBCST { get; set; }
        public decimal? pICMSST { get; set; }
        public decimal? vICMSST { get; set; }
        public decimal? pFCP { get; set; }
        public decimal? vFCP { get; set; }
        public decimal? pFCPST { get; set; }
        public decimal? vFCPST { get; set; }
        public decimal pCredSN { get; set; }
        public decimal vCredICMSSN { get; set; }
        public decimal? qBCMonoRet { get; set; }
        public decimal? adRemICMSRet { get; set; }
        public decimal? vICMSMonoRet { get; set; }
    }

    /// <summary>
    /// Valores do IBS e da CBS de um item (reforma tributária).
    /// </summary>
    public class IbsCbsArgs
    {
        public string cst { get; set; }
        public string cClassTrib { get; set; }
        public decimal vBC { get; set; }
        public decimal pIBSUF { get; set; }
        public decimal pIBSMun { get; set; }
        public decimal pCBS { get; set; }
        public decimal pRedAliqIBS { get; set; }
        public decimal pRedAliqCBS { get; set; }
    }
}
