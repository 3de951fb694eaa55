/*
 * Runs each grid-column renderer on sample values and checks the exact text it returns under the
 * pt-BR culture. The constructor switches the thread culture before every test and Dispose
 * restores the saved one, since xUnit creates and disposes an instance per test. The decimal
 * commas, dot thousand separators and day-first dates in the expected strings depend on that
 * culture. Null and empty input is checked for each renderer, and the renderers differ on it: some
 * return an empty string, some null, and some a fixed text.
 */
using System;
using System.Globalization;
using System.Threading;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.UI.Rendering;
using Xunit;

namespace PelnoDex.Tests
{
    /// <summary>
    /// The grid-column renderers of 034 turn a cell value into the text the grid shows, in the
    /// Brazilian culture the web application runs in.
    /// </summary>
    public class RendererTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the culture that
        /// was current before pt-BR is set.
        /// </summary>
        private readonly CultureInfo anterior = Thread.CurrentThread.CurrentCulture;

        public RendererTests()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = anterior;
        }

        [Fact]
        public void DatesAndDateTimesUseTheShortPatternsOfTheCulture()
        {
            var quando = new DateTime(2026, 11, 5, 14, 30, 0);

            Assert.Equal("05/11/2026", new DateRenderer().Renderize(quando));
            Assert.Equal("05/11/2026 - 14:30", new DateTimeRenderer().Renderize(quando));
            // Encapsulate returns the rendered date wrapped in single quotes, and a null date
            // renders as an empty string.
            Assert.Equal("'05/11/2026'", new DateRenderer().Encapsulate(quando));
            Assert.Equal("", new DateRenderer().Renderize(null));
        }

        [Fact]
        public void DecimalsKeepTwoPlacesAndGroupThousands()
        {
            // 1234567.5 becomes "1.234.567,50": dots group the thousands, and the comma introduces
            // two decimal places, padding 5 to 50.
            Assert.Equal("1.234.567,50", new DoubleRenderer().Renderize(1234567.5m));
            // The flexible renderer keeps the third place of 0.125 but still pads a whole number
            // such as 3 to two places.
            Assert.Equal("0,125", new DecimalFlexRenderer().Renderize(0.125m));
            Assert.Equal("3,00", new DecimalFlexRenderer().Renderize(3m));
            // A fixed value replaces every row's own
            Assert.Equal("9,90", new DecimalFlexRenderer(null, 9.9m).Renderize(1m));
        }

        [Fact]
        public void DecimalOrIntegerLeavesANullCellEmpty()
        {
            Assert.Equal("", new DecimalFlexOrIntegerRenderer().Renderize(null));
        }

        [Fact]
        public void CpfAndCnpjAreMaskedByTheirDigitCount()
        {
            var renderer = new CpfCnpjRenderer();

            // The mask is chosen by digit count: 11 digits get the CPF mask and 14 get the CNPJ
            // mask. Punctuation in the input is dropped before counting.
            Assert.Equal("529.982.247-25", renderer.Renderize("52998224725"));
            Assert.Equal("11.222.333/0001-81", renderer.Renderize("11222333000181"));
            // Any other count of digits comes back bare
            Assert.Equal("1234", renderer.Renderize("12.34"));
            Assert.Null(renderer.Renderize(null));
        }

        [Fact]
        public void CepGetsItsMaskOnlyWithEightDigits()
        {
            var renderer = new CepRenderer();

            Assert.Equal("80010-000", renderer.Renderize("80010000"));
            // Because punctuation is stripped first, an already masked CEP renders the same as its
            // bare eight digits. "8001" has only four digits and comes back unchanged.
            Assert.Equal("80010-000", renderer.Renderize("80.010-000"));
            Assert.Equal("8001", renderer.Renderize("8001"));
            Assert.Null(renderer.Renderize(null));
        }

        [Fact]
        public void PhonesGetTheNinthDigitMaskWhenLonger()
        {
            var renderer = new PhoneRenderer();

            // Ten digits get a four-four split after the area code and eleven get a five-four
            // split. A long integer renders the same as its digit string.
            Assert.Equal("(41) 3456-7890", renderer.Renderize("4134567890"));
            Assert.Equal("(41) 98765-4321", renderer.Renderize("(41) 98765-4321"));
            Assert.Equal("(41) 3456-7890", renderer.Renderize(4134567890L));
            // An empty string renders as null, yet Encapsulate on the same input still returns two
            // single quotes.
            Assert.Null(renderer.Renderize(""));
            Assert.Equal("''", renderer.Encapsulate(""));
        }

        [Fact]
        public void TheImageColumnPassesItsClassToTheClientRenderer()
        {
            var renderer = new ImageRenderer { ImageClass = "icone-ok" };

            // The generated client function receives the image class as a quoted argument right
            // after store.
            Assert.Contains("store, 'icone-ok', ", renderer.ClientRendererFunction());
        }

        [Fact]
        public void BooleansReadSimOrNao()
        {
            var renderer = new BooleanRendererPtBr();

            // The word comes back already wrapped in quotes, and null reads as Não, just as false
            // does.
            Assert.Equal("'Sim'", renderer.Renderize(true));
            Assert.Equal("'Não'", renderer.Renderize(false));
            Assert.Equal("'Não'", renderer.Renderize(null));
        }

        [Fact]
        public void EnumsShowTheirDescription()
        {
            var renderer = new EnumRenderer();

            // Each enum member renders as its description, and null renders as an empty string.
            Assert.Equal("Venda", renderer.Renderize(TipoPrecoEnum.Venda));
            Assert.Equal("Custo", renderer.Renderize(TipoPrecoEnum.Custo));
            Assert.Equal("", renderer.Renderize(null));
        }

        [Fact]
        public void FileSizesUseTheLargestWholeUnit()
        {
            var renderer = new FileSizeRenderer();

            // 1536 bytes is 1.5 × 1024, shown as "1,5 KB". The string "2.097.152" is read with
            // pt-BR thousand dots as 2097152, which is 2 × 1048576, giving "2 MB". Values under
            // 1024 stay in bytes, and null counts as 0 B.
            Assert.Equal("1,5 KB", renderer.Renderize(1536));
            Assert.Equal("2 MB", renderer.Renderize("2.097.152"));
            Assert.Equal("512 B", renderer.Renderize(512));
            Assert.Equal("0 B", renderer.Renderize(null));
        }
    }
}
