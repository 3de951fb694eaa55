/*
 * Reseeds one month of own sale invoices and the company's SPED profile parameter, then runs three
 * fiscal file generators over that month. It checks the fiscal SPED file line by line as written
 * to disk, the contributions SPED through its record objects, and the Sintegra file by fixed-width
 * positions. Every test reseeds first, because the deletes clear invoices and parameter rows that
 * other tests in the shared "Business" collection may have left. The company handed to each
 * generator is built in memory by Empresa, while the invoices and their participant are read from
 * the database.
 */
using System;
using System.IO;
using System.Linq;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Operacoes.EFD;
using PelnoDex.Business.Preferencias;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Fiscal.EnumsFiscal;
using Contribuicoes = PelnoDex.Fiscal.Enums;
using Xunit;

namespace PelnoDex.Tests
{
    [Collection("Business")]
    public class SpedFiscalBusinessTests
    {
        private readonly BusinessFixture fixture;

        public SpedFiscalBusinessTests(BusinessFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Builds the company whose name, CNPJ, state registration and municipality reappear in the
        /// expected header records, with punctuation removed. The municipality Id is written
        /// through reflection as a double, and the 0000 record and the Sintegra header carry that
        /// value.
        /// </summary>
        private static EmpresaVW Empresa()
        {
            var municipio = new MunicipioVO { Nome = "Curitiba", Sigla = "PR" };
            typeof(MunicipioVO).GetProperty("Id").SetValue(municipio, 4106902d);
            return new EmpresaVW
            {
                Id = 1,
                PessoaJuridica = new PessoaJuridicaVO { Pessoa = new PessoaVO { NomeRazao = "Mercado Exemplo Ltda", CpfCnpj = "11.222.333/0001-81", RgIe = "90.123.456-7" } },
                Endereco = new PessoaEnderecoVO { Municipio = municipio },
            };
        }

        /// <summary>
        /// Sale invoice 101 (authorized, November) with two items taxed at 18% and one with ICMS
        /// charged before (CST 60); 102 cancelled in the month; 103 of December.
        /// </summary>
        private void SemearNotasDeNovembro()
        {
            // The items are deleted before their invoices, and then the parameter config, so that
            // each test sees only the three invoices seeded below. The profile parameter is looked
            // up by its Key rather than by a fixed id.
            fixture.Execute(
                "DELETE FROM TbOpr_NotaFiscalPropriaItem", "DELETE FROM TbOpr_NotaFiscalPropria",
                "DELETE FROM TbCad_EmpresaParametroConfig",
                // The company's SPED profile (the parameter the updater registers) is B
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) " +
                "SELECT cEmpresaParametro, 1, '1' FROM TbSys_EmpresaParametro WHERE `Key` = 'PerfilSpedFiscal'",
                // Sale invoice 101 (authorized, November): two items taxed at 18% and one with ICMS charged before (CST 60)
                "INSERT INTO TbOpr_NotaFiscalPropria " + BusinessFixture.NotaColunas + " VALUES (101, 1, '55', '1', '41261111222333000181550010000001011000001010', " +
                "'2026-11-10 09:30:00', '2026-11-10 10:00:00', '2026-11-10 09:31:00', 3, 0, 7, 170.00, 175.00, 5.00, 0, 0, 0, 0, 9)",
                "INSERT INTO TbOpr_NotaFiscalPropriaItem " + BusinessFixture.ItemColunas + " VALUES (1, 101, 1, '55', '1', 'P1', 'Arroz 5kg', 2, 'UN', 100.00, 0, 0, 0, 0, 0, " +
                "'00', 5102, 100.00, 18.00, 18.00, 0, 0, 0, 0, 0.65, 3.00, '50', '01', '01')",
                "INSERT INTO TbOpr_NotaFiscalPropriaItem " + BusinessFixture.ItemColunas + " VALUES (2, 101, 1, '55', '1', 'P2', 'Feijao 1kg', 5, 'UN', 50.00, 0, 0, 0, 0, 0, " +
                "'00', 5102, 50.00, 18.00, 9.00, 0, 0, 0, 0, 0.33, 1.50, '50', '01', '01')",
                "INSERT INTO TbOpr_NotaFiscalPropriaItem " + BusinessFixture.ItemColunas + " VALUES (3, 101, 1, '55', '1', 'P3', 'Refrigerante 2l', 4, 'UN', 20.00, 5.00, 0, 0, 0, 0, " +
                "'60', 5405, 0, 0, 0, 0, 0, 0, 0, 0, 0, '50', '04', '04')",
                // Invoice 102 cancelled in the month, invoice 103 of December (outside the period)
                "INSERT INTO TbOpr_NotaFiscalPropria " + BusinessFixture.NotaColunas + " VALUES (102, 1, '55', '1', '41261111222333000181550010000001021000001020', " +
                "'2026-11-20 15:00:00', NULL, '2026-11-20 15:01:00', 5, 0, NULL, 30.00, 30.00, 0, 0, 0, 0, 0, 9)",
                "INSERT INTO TbOpr_NotaFiscalPropria " + BusinessFixture.NotaColunas + " VALUES (103, 1, '55', '1', NULL, '2026-12-01 08:00:00', NULL, NULL, 3, 0, NULL, " +
                "10.00, 10.00, 0, 0, 0, 0, 0, 9)");
            // The site loads the companies and their preferences on start
            PreferenciaBusiness.InitParametros();
        }

        [Fact]
        public void MonthFileCarriesTheOwnInvoicesAndTheIcmsAssessment()
        {
            SemearNotasDeNovembro();

            // Filtering by emission date over the month keeps invoices 101 and 102 and leaves
            // December's 103 out.
            var sped = SpedFiscalBusiness.GerarSPED(new SpedIcmsArgs
            {
                Empresa = Empresa(),
                DataInicial = new DateTime(2026, 11, 1),
                DataFinal = new DateTime(2026, 11, 30),
                TipoData = SpedTipoDataEnum.DataEmissao,
                CodFinalidade = CodFinalidadeFiscal.Original,
                VersaoLeiaute = VersaoLeiauteFiscal.Versao020,
            });
            sped.CreateFileStream();
            // CreateFileStream writes the file under Pasta + Arquivo. It is read back and split on
            // CRLF, with empty entries dropped so that a final line break adds no line.
            string[] linhas = File.ReadAllText(sped.Pasta + sped.Arquivo).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            // Every record must be framed by pipes. The line is passed as the failure message so
            // that the offending record is shown.
            Assert.All(linhas, l => Assert.True(l.StartsWith("|") && l.EndsWith("|"), l));
            // Bloco selects records by the character after the leading pipe, which is the block
            // letter. In block C the C190 for CST 000 and CFOP 5102 adds items 1 and 2: base 100 +
            // 50 = 150 and ICMS 18 + 9 = 27, which is also the E110 debit. PIS 0,65 + 0,33 = 0,98
            // and COFINS 3,00 + 1,50 = 4,50 appear in the C100 totals.
            string[] Bloco(char b) => linhas.Where(l => l[1] == b).ToArray();

            // Block 0: the company, its profile from the preferences, opened with data
            Assert.Equal(new[]
            {
                "|0000|020|0|01112026|30112026|Mercado Exemplo Ltda|11222333000181||PR|901234567|4106902|||B|1|",
                "|0001|0|",
                "|0990|3|",
            }, Bloco('0'));

            // Block C: the authorized invoice with its totals and one C190 per CST/CFOP/rate; the
            // cancelled one with its identification only; December's is left out
            Assert.Equal(new[]
            {
                "|C001|0|",
                "|C100|1|0|7|55|00|1|101|41261111222333000181550010000001011000001010|10112026|10112026|170,00|0|5,00|0,00|175,00|9|" +
                "0,00|0,00|0,00|150,00|27,00|0,00|0,00|0,00|0,98|4,50|0,00|0,00|",
                "|C190|000|5102|18,00|150,00|150,00|27,00|0,00|0,00|0,00|0,00||",
                "|C190|060|5405|0,00|20,00|0,00|0,00|0,00|0,00|0,00|0,00||",
                "|C100|1|0||55|02|1|102|41261111222333000181550010000001021000001020|||||||||||||||||||||",
                "|C990|6|",
            }, Bloco('C'));

            // Block E: the month's ICMS debits of the sales, to be paid
            Assert.Equal(new[]
            {
                "|E001|0|",
                "|E100|01112026|30112026|",
                "|E110|27,00|0,00|0,00|0,00|0,00|0,00|0,00|0,00|0,00|27,00|0,00|27,00|0,00|0,00|",
                "|E990|4|",
            }, Bloco('E'));

            // Block 9 counts every record and line
            Assert.Contains("|9900|C100|2|", linhas);
            // Two C190 records: one per CST/CFOP/rate group of invoice 101, and none for the
            // cancelled 102.
            Assert.Contains("|9900|C190|2|", linhas);
            // 9990 is the second-to-last line and counts every record starting with 9, itself and
            // 9999 included. 9999 then counts every line in the file.
            Assert.Equal("|9990|" + Bloco('9').Length + "|", linhas[linhas.Length - 2]);
            Assert.Equal("|9999|" + linhas.Length + "|", linhas.Last());
        }

        [Fact]
        public void ContributionsFileCarriesTheInvoicesAndThePisCofinsDueLessTheCreditCarriedIn()
        {
            SemearNotasDeNovembro();

            // The 0.50 argument is what M200 subtracts from the month's PIS: 0,98 − 0,50 = 0,48
            // due. The following 0 leaves the COFINS due whole at 4,50.
            var sped = SpedContribuicoesBusiness.GerarSpedContribuicoes(Empresa(), new DateTime(2026, 11, 1), new DateTime(2026, 11, 30), 0.50m, 0m,
                Contribuicoes.CodIncidenciaTributaria.NaoCumulativo, null, null, null,
                new SpedContribuicoesArgs { VersaoLayout = Contribuicoes.VersaoLeiauteContribuicoes.Versao006, TipoEscrituracao = Contribuicoes.TipoEscrituracao.Original });

            // Single requires exactly one C010 record, and the C100 list hangs from it.
            var c100 = sped.Bloco_C.RegistroC001.RegistroC010.Single().RegistroC100;
            // Both November invoices appear in number order, and December's 103 is outside the
            // period.
            Assert.Equal(new[] { "101", "102" }, c100.Select(x => x.NUM_DOC));
            Assert.Equal(0.98m, c100[0].VL_PIS);
            Assert.Equal(4.50m, c100[0].VL_COFINS);
            // The cancelled invoice carries no PIS value: it is null, not zero.
            Assert.Null(c100[1].VL_PIS);

            // The PIS credit carried in is taken from the month's PIS; the COFINS is due whole
            var m001 = sped.Bloco_M.RegistroM001;
            Assert.Equal(0.98m, m001.RegistroM200.VL_TOT_CONT_NC_PER);
            Assert.Equal(0.48m, m001.RegistroM200.VL_TOT_CONT_REC);
            Assert.Equal(4.50m, m001.RegistroM600.VL_TOT_CONT_REC);
        }

        [Fact]
        public void SintegraFileHasTheCompanyOneRecordPerInvoiceAndRateAndTheTotals()
        {
            SemearNotasDeNovembro();
            // Person 7 is the participant of the invoices. With an 11-digit CPF and no state
            // registration, record 50 shows the CPF zero-padded to 14 digits and ISENTO in the
            // registration field.
            fixture.Execute("UPDATE TbCad_Pessoa SET CpfCnpj = '12345678909', RgIe = NULL WHERE cPessoa = 7");

            var empresa = Empresa();
            empresa.Endereco.Descricao = "Rua das Flores";
            empresa.Endereco.Numero = "100";
            empresa.Endereco.Cep = "80000-000";
            string[] linhas = SintegraBusiness.GerarSintegra(empresa, new DateTime(2026, 11, 1), new DateTime(2026, 11, 30), 3, 1)
                .Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            // The generator returns the whole file as one string, and every record has the same
            // fixed length of 126 characters.
            Assert.All(linhas, l => Assert.Equal(126, l.Length));
            // Records come in this order: header 10, then 11, then one 50 per invoice and rate
            // (101 at 18%, 101's CST 60 item, and the cancelled 102), and finally 90. Invoice 103
            // is left out.
            Assert.Equal(new[] { "10", "11", "50", "50", "50", "90" }, linhas.Select(l => l.Substring(0, 2)));
            Assert.StartsWith("10" + "11222333000181" + "901234567     " + "Mercado Exemplo Ltda", linhas[0]);
            Assert.EndsWith("2026110120261130" + "331", linhas[0]);
            // Invoice 101 at 18%: CFOP 5102, total 150,00, base 150,00, ICMS 27,00; the cancelled
            // 102 keeps its number with situation S and no values
            Assert.Equal("50" + "00012345678909" + "ISENTO        " + "20261110" + "PR" + "55" + "1  " + "000101" + "5102" + "P"
                + "0000000015000" + "0000000015000" + "0000000002700" + "0000000000000" + "0000000000000" + "1800" + "N", linhas[2]);
            Assert.EndsWith("N", linhas[3]);
            Assert.EndsWith("S", linhas[4]);
            // The closing record gives type 50 with a count of 3, then 99 with 6, the number of
            // lines in the whole file.
            Assert.Equal("90" + "11222333000181" + "901234567     " + "50" + "00000003" + "99" + "00000006", linhas[5].Substring(0, 50));
        }
    }
}
