/*
 * Unit tests for the base libraries that need no server. Serializers must round-trip a sample
 * order and a DataSet. Validators and formatters are checked against good inputs and inputs one
 * digit off. Encryption, compression and base64 are checked by round trip, and the logger is
 * checked for passing each message to several writers. Only the static sample order is shared
 * between tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Veltatec.Base.Logger;
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Serialization.Enums;
using Veltatec.Serialization.Serializers;
using Xunit;

namespace Veltatec.Tests
{
    [Serializable]
    public class Pedido
    {
        public int Numero { get; set; }
        public string Cliente { get; set; }
        public decimal Total { get; set; }
    }

    public class SerializationTests
    {
        /// <summary>
        /// One shared sample whose accented client name checks that text encoding survives each
        /// serializer.
        /// </summary>
        private static readonly Pedido pedido = new Pedido { Numero = 7, Cliente = "Ana Lúcia", Total = 12.5m };

        [Theory]
        [InlineData(SerializationType.Json)]
        [InlineData(SerializationType.Xml)]
        public void TextSerializersRoundTrip(SerializationType tipo)
        {
            var serializer = SerializerFactory.CreateSerializer(tipo);
            var texto = serializer.Serialize(pedido);
            // The raw text must hold the accented name as written, not escaped.
            Assert.Contains("Ana Lúcia", texto);
            var lido = (Pedido)serializer.Deserialize(texto, typeof(Pedido));
            Assert.Equal((7, "Ana Lúcia", 12.5m), (lido.Numero, lido.Cliente, lido.Total));
        }

        [Fact]
        public void BinaryAndZippedBase64RoundTrip()
        {
            // Serializing with one instance and reading with another shows that nothing is kept
            // between the two calls.
            var lido = SerializerFactory.CreateBinarySerializer().Deserialize<Pedido>(SerializerFactory.CreateBinarySerializer().Serialize(pedido));
            Assert.Equal("Ana Lúcia", lido.Cliente);
            Assert.Equal(12.5m, BinarySerializer.DeserializeBase64Zipped<Pedido>(BinarySerializer.SerializeBase64Zipped(pedido)).Total);
        }

        [Fact]
        public void DataSetRoundTrip()
        {
            var dataSet = new DataSet("Vendas");
            var tabela = dataSet.Tables.Add("Itens");
            tabela.Columns.Add("Produto", typeof(string));
            tabela.Columns.Add("Quantidade", typeof(decimal));
            tabela.Rows.Add("Café", 2.5m);

            var lido = DataSetSerialize.DeserializeDataSet(DataSetSerialize.SerializeDataSet(dataSet));
            // Assert.Equal compares boxed objects here, so the column must come back typed
            // decimal; a double 2.5 would not equal 2.5m.
            Assert.Equal("Café", lido.Tables["Itens"].Rows[0]["Produto"]);
            Assert.Equal(2.5m, lido.Tables["Itens"].Rows[0]["Quantidade"]);
        }
    }

    public class ValidatorTests
    {
        [Fact]
        public void DocumentsAndKeysAreCheckedByTheirDigits()
        {
            Assert.True("529.982.247-25".ValidarCpf());
            Assert.False("529.982.247-24".ValidarCpf());
            // 111.111.111-11 satisfies the digit arithmetic: for the first digit the sum is 54, 54
            // mod 11 = 10 and 11 − 10 = 1, and the second works out the same. Its expected
            // rejection therefore shows a check beyond the digits.
            Assert.False("111.111.111-11".ValidarCpf());
            Assert.True("11.222.333/0001-81".ValidarCnpj());
            Assert.False("11.222.333/0001-80".ValidarCnpj());
            // ValidarCnpjCpf accepts an unmasked 11-digit string as a CPF.
            Assert.True("52998224725".ValidarCnpjCpf());
            Assert.True(ValidatorHelper.ValidarEan("4006381333931"));
            Assert.False(ValidatorHelper.ValidarEan("4006381333932"));
            Assert.True("ana.lucia@empresa.com.br".ValidarEmail());
            Assert.False("ana.lucia@".ValidarEmail());
            Assert.True("123e4567-e89b-12d3-a456-426614174000".ValidarChaveAleatoriaPix());
            Assert.False("123e4567-e89b-12d3-a456-42661417400!".ValidarChaveAleatoriaPix());
        }

        [Fact]
        public void GeneratedCpfsPassTheirOwnCheck()
        {
            for (var codigo = 1; codigo <= 30; codigo++)
                Assert.True(DocumentoUtils.GerarCpf(codigo).ValidarCpf(), DocumentoUtils.GerarCpf(codigo));
        }
    }

    public class FormatAndConvertTests
    {
        [Fact]
        public void DocumentsAndPhonesAreMasked()
        {
            Assert.Equal("529.982.247-25", "52998224725".FormatCpf());
            Assert.Equal("11.222.333/0001-81", 11222333000181L.FormatCnpj());
            Assert.Equal("80010-000", "80010000".FormatCep());
            // A CEP made only of separators, with no digits, formats to an empty string rather
            // than a partial mask.
            Assert.Equal(string.Empty, "--".FormatCep());
            // Spaces are dropped. 11 digits take a 5-4 split and 10 digits a 4-4 split, while a
            // number given with +55 keeps the country code in its own layout.
            Assert.Equal("(41)99876-5432", "41 99876 5432".FormatPhone());
            Assert.Equal("(41)3333-4444", "4133334444".FormatPhone());
            Assert.Equal("+55 41 99876-5432", "+55 (41) 99876-5432".FormatPhone());
        }

        [Fact]
        public void NumbersFollowTheCultureAsked()
        {
            Assert.Equal("1.234,50", 1234.5m.FormatDecimalPTBR());
            Assert.Equal("1,234.50", 1234.5m.FormatDecimalENUS());
            Assert.Equal(1234.5m, "1.234,50".ToDecimalPTBR());
            // ToDecimal reads a dot as the decimal separator and turns an empty string into 0
            // rather than throwing.
            Assert.Equal(12.75m, "12.75".ToDecimal());
            Assert.Equal(0m, "".ToDecimal());
            Assert.Equal(42, "42".ToInteger());
        }

        [Fact]
        public void OnlyDateKeepsDayAndMonthInAnyCulture()
        {
            var data = new DateTime(2024, 3, 25, 14, 30, 0);
            // Day 25 cannot be a month, so mixing up day and month in either culture could not
            // give this date; the time 14:30 is dropped.
            Assert.Equal(new DateTime(2024, 3, 25), data.OnlyDate(new CultureInfo("en-US")));
            Assert.Equal(new DateTime(2024, 3, 25), data.OnlyDate(new CultureInfo("pt-BR")));
        }

        [Fact]
        public void Base64KeepsAccentedText()
        {
            Assert.Equal("Ana Lúcia, São Paulo", "Ana Lúcia, São Paulo".EncodeToBase64().DecodeFrom64());
        }
    }

    public class EncryptAndCompressTests
    {
        [Fact]
        public void EncryptedTextDecryptsBack()
        {
            var cifrado = "senha do operador".Encrypt();
            Assert.NotEqual("senha do operador", cifrado);
            Assert.Equal("senha do operador", cifrado.Decrypt());
            // The hash is lower-cased so the check holds whichever hex case EncryptMd5 returns.
            Assert.Equal("e10adc3949ba59abbe56e057f20f883e", "123456".EncryptMd5().ToLowerInvariant());
        }

        [Fact]
        public void ZippedTextUnzipsBack()
        {
            var texto = new string('x', 2000) + "fim";
            var zipado = texto.Zip();
            // 2000 repeated characters compress well, so the zipped form must be shorter; the
            // base64 variant is checked by round trip only.
            Assert.True(zipado.Length < texto.Length);
            Assert.Equal(texto, zipado.UnZip());
            Assert.Equal(texto, texto.ZipToBase64String().UnZipFromBase64String());
        }

        [Fact]
        public void DataThatIsNotZippedIsRefused()
        {
            // ThrowsAny accepts any exception type, so the test fixes only that plain UTF-8 bytes
            // are refused, not how.
            Assert.ThrowsAny<Exception>(() => System.Text.Encoding.UTF8.GetBytes("texto sem compressão").UnZip());
        }
    }

    public class LoggerTests
    {
        private class MemoriaLogWriter : ILogWriter
        {
            public readonly List<string> Linhas = new List<string>();
            public void WriteLog(ILogItem log) => Linhas.Add("log:" + log.LogMessage);
            public void WriteWarning(ILogItem log) => Linhas.Add("aviso:" + log.LogMessage);
            /// <summary>
            /// The ILogItem overload records Error, not LogMessage, which is why the third expected
            /// line is erro:tabela.
            /// </summary>
            public void WriteError(ILogItem log) => Linhas.Add("erro:" + log.Error);
            public void WriteError(string log) => Linhas.Add("erro:" + log);
            public void Clear() => Linhas.Clear();
        }

        [Fact]
        public void EveryWriterGetsEachMessage()
        {
            var logger = new Logger();
            var a = new MemoriaLogWriter();
            var b = new MemoriaLogWriter();
            logger.AddLogWriter(a);
            logger.AddLogWriter(b);

            logger.Log("iniciado");
            logger.LogError("falhou");
            logger.LogError(new LogItem { Error = "tabela" });
            Assert.Equal(new[] { "log:iniciado", "erro:falhou", "erro:tabela" }, a.Linhas);
            // Both writers hold the same lines in the same order, so each call reaches every
            // registered writer.
            Assert.Equal(a.Linhas, b.Linhas);

            logger.Clear();
            // Logger.Clear reaches the writers and empties their lists.
            Assert.Empty(a.Linhas);
        }
    }
}
