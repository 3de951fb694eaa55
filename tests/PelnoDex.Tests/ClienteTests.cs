using System;
using System.Linq;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using Veltatec.Data;
using Xunit;

namespace PelnoDex.Tests
{
    /// <summary>
    /// A customer registered as the customer page saves one: the person, the natural person and
    /// the customer in one transaction.
    /// </summary>
    [Collection("Business")]
    public class ClienteTests
    {
        private readonly BusinessFixture fixture;

        public ClienteTests(BusinessFixture fixture)
        {
            this.fixture = fixture;
        }

        private static ClientePessoaFisicaVO Cadastrar(string nome, string cpf)
        {
            var cliente = new ClientePessoaFisicaVO
            {
                PessoaFisica = new PessoaFisicaVO
                {
                    Pessoa = new PessoaVO { NomeRazao = nome, CpfCnpj = cpf, RgIe = "", IeProdutor = "", TipoPessoa = PessoaVO.PESSOA_FISICA, DataInclusao = DateTime.Now },
                    NascimentoData = new DateTime(1990, 5, 17),
                },
                DiaVencimento = 10,
            };
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                try
                {
                    em.Save(cliente.PessoaFisica.Pessoa);
                    em.Save(cliente.PessoaFisica);
                    em.Save(cliente);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            return cliente;
        }

        [Fact]
        public void CustomerIsRegisteredAndFoundByItsCpf()
        {
            var cliente = Cadastrar("Joana Souza", "52998224725");

            var pessoa = PessoaBusiness.GetPessoaByCpfCnpj("52998224725");
            Assert.Equal("Joana Souza", pessoa.NomeRazao);
            Assert.Equal(cliente.PessoaFisica.Pessoa.Id, pessoa.Id);
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                Assert.Equal("10", Dapper.SqlMapper.ExecuteScalar<string>(em.Connection,
                    "SELECT c.DiaVencimento FROM TbCad_Cliente c JOIN TbCad_PessoaFisica f ON f.cPessoa = c.cPessoa WHERE c.cCliente = " + cliente.Id));
        }

        [Fact]
        public void SecondPersonWithTheSameCpfIsRefused()
        {
            Cadastrar("Carlos Lima", "11144477735");

            var erro = Assert.ThrowsAny<Exception>(() => Cadastrar("Carlos Lima Filho", "11144477735"));

            Assert.Contains("Duplicate", erro.ToString());
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                Assert.Equal(1L, Dapper.SqlMapper.ExecuteScalar<long>(em.Connection, "SELECT COUNT(*) FROM TbCad_Pessoa WHERE CpfCnpj = '11144477735'"));
        }
    }
}
