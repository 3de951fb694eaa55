using System;
using System.IO;
using System.Linq;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Operacoes.EFD;
using PelnoDex.Fiscal.EnumsFiscal;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The SPED ICMS/IPI page (Operacoes/EFD/FrmSPEDIcms): the month's file of the logged company,
    /// read from the company's view as the page reads it, with the invoices chosen by their
    /// authorisation date (the page's second date option).
    /// </summary>
    [Collection("NotaFiscal")]
    public class SpedFiscalTests
    {
        private readonly NotaFiscalFixture fixture;

        public SpedFiscalTests(NotaFiscalFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void MonthFileByAuthorisationDateTakesTheInvoicesAuthorisedInTheMonth()
        {
            // 601 issued on 31 October and authorised on 3 November; 602 issued and authorised in October
            fixture.Executar(
                "INSERT INTO TbOpr_NotaFiscalPropria (Numero, cEmpresa, cNotaFiscalModelo, Serie, cCfop, DataEmissao, DataAutorizacao, Estado, Motivo, cRegimeFiscal, " +
                "cDestinatarioPessoa, TotalProdutosValor, TotalNotaValor) VALUES " +
                "(601, 1, '55', '1', 5102, '2026-10-31 22:00:00', '2026-11-03 08:00:00', 3, '', 1, 3, 40.00, 40.00), " +
                "(602, 1, '55', '1', 5102, '2026-10-20 10:00:00', '2026-10-20 10:01:00', 3, '', 1, 3, 15.00, 15.00)");

            var sped = SpedFiscalBusiness.GerarSPED(new SpedIcmsArgs
            {
                Empresa = EmpresaBusiness.GetEmpresa(1d, null),
                DataInicial = new DateTime(2026, 11, 1),
                DataFinal = new DateTime(2026, 11, 30),
                TipoData = SpedTipoDataEnum.DataAutorizacao,
                CodFinalidade = CodFinalidadeFiscal.Original,
                VersaoLeiaute = UltimoLeiaute()
            });
            sped.CreateFileStream();
            string[] linhas = File.ReadAllText(sped.Pasta + sped.Arquivo).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            Assert.StartsWith("|0000|", linhas[0]);
            Assert.Contains("|01112026|30112026|EMPRESA TESTE LTDA|00000000000191|", linhas[0]);
            Assert.Equal(new[] { "601" }, linhas.Where(l => l.StartsWith("|C100|")).Select(l => l.Split('|')[8]));
            Assert.Equal("|9999|" + linhas.Length + "|", linhas.Last());
        }

        /// <summary>The newest layout, as the page selects it.</summary>
        private static VersaoLeiauteFiscal UltimoLeiaute() =>
            Enum.GetValues(typeof(VersaoLeiauteFiscal)).Cast<VersaoLeiauteFiscal>().OrderByDescending(v => (int)v).First();
    }
}
