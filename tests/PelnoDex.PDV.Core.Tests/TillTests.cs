using System.Linq;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using Xunit;

namespace PelnoDex.PDV.Core.Tests
{
    [CollectionDefinition("pdv")]
    public class PdvCollection : ICollectionFixture<PdvFixture>
    {
    }

    /// <summary>
    /// The till of register 1 through the business classes, as the PDV program calls them.
    /// </summary>
    [Collection("pdv")]
    public class TillTests
    {
        private static OperadorVO Operador() => VendedorBusiness.GetOperadorById(1);

        [Fact]
        public void OpenTheTill()
        {
            using (var em = PdvFixture.NewEm())
            {
                em.BeginTransaction();
                var abertura = FinanceiroRegistradoraMovimentoBusiness.EfetuarAbertura(em, Operador(), 0, "127.0.0.1", "pdv");
                em.CommitTransaction();

                Assert.NotNull(abertura.Id);
            }

            Assert.True(FinanceiroRegistradoraMovimentoBusiness.ContemAbertura(Operador(), null));
        }
    }
}
