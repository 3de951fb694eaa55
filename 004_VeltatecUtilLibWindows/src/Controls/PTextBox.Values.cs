namespace Veltatec.Util.Lib.Windows.Controls
{
    public partial class PTextBox
    {
        private double GetNumericValue()
            => ToDouble();

        private decimal GetDecimalValue()
            => ToDecimal();
    }
}
