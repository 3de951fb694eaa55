/*
 * Tests PTextBox formatting, validation and value reading for the decimal, CNPJ, date-time and
 * date types. Each builds a control with a DataType and disposes it afterwards.
 */
using System;
using Veltatec.Base.Enums;
using Veltatec.Util.Lib.Windows.Controls;
using Xunit;

namespace Veltatec.Windows.Tests
{
    public class PTextBoxTests
    {
        [Fact]
        public void DecimalIsFormattedWithTheBrazilianSeparators()
        {
            using (var textBox = new PTextBox { DataType = DataType.Decimal, Decimals = 2 })
            {
                // The comma is the decimal separator. The output gains a dot for thousands and is
                // padded to Decimals = 2 places.
                textBox.Text = "1234,5";

                Assert.Equal("1.234,50", textBox.Text);
                Assert.Equal(1234.5m, textBox.DecimalValue);
            }
        }

        [Fact]
        public void CnpjKeepsTheDigitsAndAWrongCheckDigitIsAValidationError()
        {
            using (var textBox = new PTextBox { DataType = DataType.Cnpj })
            {
                // The mask characters are stripped and the 14 digits are kept. Valid check digits
                // leave ValidationError empty.
                textBox.Text = "11.222.333/0001-81";
                textBox.ValidateTextValue();

                Assert.Equal("11222333000181", textBox.Text);
                Assert.True(string.IsNullOrEmpty(textBox.ValidationError));

                // Only the last check digit changes, from 1 to 0. The error shows the number in
                // its masked form.
                textBox.Text = "11222333000180";
                textBox.ValidateTextValue();

                Assert.Equal("CNPJ '11.222.333/0001-80' inválido.", textBox.ValidationError);
            }
        }

        [Fact]
        public void DateTimeValueIsReadBack()
        {
            using (var textBox = new PTextBox { DataType = DataType.DateTime })
            {
                // Hours and minutes survive the round trip through the text.
                textBox.SetValue(new DateTime(2024, 6, 10, 14, 30, 0));

                Assert.Equal(new DateTime(2024, 6, 10, 14, 30, 0), textBox.ValueAsDateTime());
            }
        }

        [Fact]
        public void PartialDateWithATwoDigitYearGetsTheCentury()
        {
            using (var textBox = new PTextBox { DataType = DataType.Date })
            {
                // Read as day 01, month 01 and two-digit year 05.
                textBox.Text = "010105";
                textBox.ValidateTextValue();

                // Integer division drops the year to its century, so any current year in the 2000s
                // gives 2000 + 5 = 2005.
                Assert.Equal(new DateTime(DateTime.Now.Year / 100 * 100 + 5, 1, 1), textBox.ToDateTime());
            }
        }
    }
}
