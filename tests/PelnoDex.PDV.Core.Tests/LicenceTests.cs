using PelnoDex.PDV.Business.Operacoes.Sistema;
using PelnoDex.PDV.Shared.Helpers;
using Xunit;

namespace PelnoDex.PDV.Core.Tests
{
    /// <summary>
    /// The licence state and the module licence refuse when no licence or contract is held.
    /// </summary>
    [Collection("pdv")]
    public class LicenceTests
    {
        [Fact]
        public void NoStoredLicenceMeansBlocked()
        {
            var liberacao = LibercaoSistemaBusiness.GetSistemaLiberacao();

            Assert.True(liberacao.IsBloqueado);
            Assert.Contains("licença de uso inválida", liberacao.Mensagem);
        }

        [Fact]
        public void NoContractReleasesNoModule()
        {
            var (liberado, mensagem) = ContratoHelper.IsModuloLiberado("11222333000181", null, "TEF");

            Assert.False(liberado);
            Assert.Contains("Contrato não informado", mensagem);
        }
    }
}
