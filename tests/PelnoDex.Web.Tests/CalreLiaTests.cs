using System;
using System.Linq;
using CalreLia;
using Newtonsoft.Json.Linq;
using PelnoDex.Business.Integracoes.CalreLia;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.CalreLia;
using Veltatec.Domain.Contracts.Contracts;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The CalreLia clean-up control's look-up (Gui/UserControls/CalreLia): products searched by
    /// description at the tax-rule service (its stand-in on localhost, at the client's default
    /// address), then the rules of the one chosen, by its service code.
    /// </summary>
    [Collection("NotaFiscal")]
    public class CalreLiaTests
    {
        private static T Entidade<T>(object id) where T : Entity, new()
        {
            var entidade = new T();
            entidade.SetEntityId(id);
            return entidade;
        }

        [Fact]
        public void ProductFoundByDescriptionBringsItsGroupRulesForTheCompanyState()
        {
            using (var servico = new CalreLiaServer(new Uri(RegrasFiscaisService.URL_PADRAO).Port))
            {
                servico.Grupos.Add(JObject.Parse("{ codigo: 7, ncm: '22021000', regra: [ { codigo: 1, uf: 'PR', cst: '60' }, { codigo: 2, uf: 'SP', cst: '00' } ], " +
                    "produtos: [ { id: '9001', ean: '7891000100103', descricao: 'REFRIGERANTE COLA 2L' }, { id: '9002', ean: '7891000100110', descricao: 'AGUA MINERAL 500ML' } ] }"));
                var business = new CalreLiaSaneamentoBusiness(Entidade<EmpresaVO>(1d), Entidade<UsuarioVO>(1d));

                // The description search keeps the service's answer as the last search
                var encontrados = business.GetConsultaProdutoPorDescricaoList("cola");
                Assert.Equal("9001", encontrados.Single().Id);

                // The chosen product's rules, by its service code, for the company's state (PR) only
                var grupo = business.GetSaneamentoRetornoPorCodigoCalreLia(encontrados[0].PrimaryKey).grupo.Single();
                Assert.Equal(7, grupo.codigo);
                Assert.Equal("60", grupo.regra.Single().cst);
                Assert.Equal("7891000100103", grupo.produto.Single());

                // A code not among the last search's products is refused
                var outro = new CalreLiaConsultaProdutoPorDescricaoVO { Id = "9002" }.PrimaryKey;
                var erro = Assert.Throws<Exception>(() => business.GetSaneamentoRetornoPorCodigoCalreLia(outro));
                Assert.Equal("Produto CalreLia '9002' inválido.", erro.Message);
            }
        }
    }
}
