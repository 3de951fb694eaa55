using System;
using System.Globalization;
using System.Threading;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    /// <summary>
    /// Runs a block under the invariant culture and puts the thread's culture back when disposed,
    /// so values written into SQL keep '.' as the decimal separator.
    /// </summary>
    internal sealed class InvariantCultureScope : IDisposable
    {
        private readonly CultureInfo culture;

        public InvariantCultureScope()
        {
            culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
