/*
 * Fills only the 0000 header of an in-memory fiscal SPED, writes it to a new temp folder and
 * checks the closing records the writer produces: each block's count record and the block 9
 * totals. The random folder name keeps runs from sharing a file.
 */
using System;
using System.IO;
using System.Linq;
using PelnoDex.Fiscal.EnumsFiscal;
using PelnoDex.Fiscal.SpedFiscal;
using Xunit;

namespace PelnoDex.Tests
{
    public class SpedFiscalTests
    {
        [Fact]
        public void FileClosesEachBlockAndCountsEveryLine()
        {
            var sped = new SpedFiscal
            {
                Pasta = Path.Combine(Path.GetTempPath(), "sped-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar,
                Arquivo = "SPED.txt",
                DT_INI = new DateTime(2026, 11, 1),
                DT_FIN = new DateTime(2026, 11, 30),
            };
            var r0000 = sped.Bloco_0.Registro0000;
            r0000.NOME = "Posto Exemplo Ltda";
            r0000.CNPJ = "11222333000181";
            r0000.UF = "PR";
            r0000.IE = "1234567890";
            r0000.COD_MUN = 4106902;
            r0000.IND_PERFIL = PerfilFiscal.PerfilA;

            sped.CreateFileStream();
            var linhas = File.ReadAllLines(sped.Pasta + sped.Arquivo);

            Assert.StartsWith("|0000|", linhas[0]);
            Assert.Contains("|01112026|30112026|Posto Exemplo Ltda|11222333000181|", linhas[0]);
            // With only the header filled, block 0 still counts 3 lines: 0000, 0001 and 0990
            // itself.
            Assert.Equal("|0990|3", linhas.Single(l => l.StartsWith("|0990|")));
            var blocoC = linhas.Where(l => l.StartsWith("|C")).ToArray();
            // C990 counts every C line, itself included, even though no invoice was added.
            Assert.Equal("|C990|" + blocoC.Length, blocoC.Last());
            Assert.Contains("|9900|0000|1", linhas);
            Assert.Equal("|9999|" + linhas.Length, linhas.Last());
            Assert.Equal("|9990|" + linhas.Count(l => l.StartsWith("|9")), linhas.Single(l => l.StartsWith("|9990|")));
        }
    }
}
