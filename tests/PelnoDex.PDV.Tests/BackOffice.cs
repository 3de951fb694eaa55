using PelnoDex.PDV.Web.Tests;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// The back office the terminal syncs with: the PDV web server (056) as the web tests start it
    /// (an ERP database made by the updater, one company), served as the IIS application PDVWeb,
    /// the virtual directory the PDV's web-service URL names.
    /// </summary>
    public class BackOffice : SiteFixture
    {
        protected override string DiretorioVirtual => "PDVWeb";

        /// <summary>
        /// The ERP's company is the terminal's (its CNPJ, which the SOAP service compares), with the
        /// cost centre of the register openings.
        /// </summary>
        protected override void Preparar()
        {
            Execute($"UPDATE TbCad_Pessoa SET CpfCnpj = '{PdvFixture.Cnpj}' WHERE cPessoa = 1",
                "INSERT INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao) VALUES (20, 'REGISTRADORAS')",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, '20' " +
                "FROM TbSys_EmpresaParametro WHERE `Key` = 'CentroCustoPadraoRegistradora'");
        }

        /// <summary>The web-service URL the terminal's global settings keep.</summary>
        public string WebServiceUrl => $"http://127.0.0.1:{Port}/PDVWeb/Services/PDVService.asmx";
    }
}
