using System;
using PelnoDex.Business.Cadastros.EFD;
using PelnoDex.Business.Sistema;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Business.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Mobile.Gourmet.Web.Importer;
using Veltatec.Mobile.Web.Generic;
using Veltatec.Mobile.Web.Protocols;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The register pages, the look-ups and the mobile services, through the business calls they
    /// make.
    /// </summary>
    [Collection("Cadastro")]
    public class CadastroTests
    {
        private readonly CadastroFixture fixture;

        public CadastroTests(CadastroFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ProductGroupIsSavedListedAndDeletedAsTheMvcRegisterDoes()
        {
            var grupo = new ProdutoGrupoVO { Descricao = "BEBIDAS" };
            grupo.SaveSingleOperation();

            var consulta = new ProdutoGrupoVO();
            var grupos = consulta.GetAll(ExpressionList.New(() => consulta.Id, () => consulta.Descricao), DetachedCriteria.New(() => consulta.Descricao == "BEBIDAS"));
            Assert.Single(grupos);
            Assert.Equal(grupo.Id, grupos[0].Id);

            grupos[0].DeleteSingleOperation();
            Assert.Equal(0L, Convert.ToInt64(fixture.Valor("SELECT COUNT(*) FROM TbCad_ProdutoGrupo WHERE Descricao = 'BEBIDAS'")));
        }

        [Fact]
        public void ProductRegisterRefusesAMissingOrMalformedNcm()
        {
            var validator = new NcmValidator();

            Assert.Equal("O NCM do produto deve ser informado.", Assert.Throws<Exception>(() => validator.ValidateNcm("")).Message);
            Assert.Throws<Exception>(() => validator.ValidateNcm("2203000"));
            validator.ValidateNcm("22030000");
        }

        [Fact]
        public void SavingATaxRuleMarksTheProductsOfItsPackagingsChanged()
        {
            fixture.Executar("INSERT INTO TbCad_RegraTributaria (cRegraTributaria, cEmpresa, Descricao) VALUES (5, 1, 'TRIBUTADO')",
                             "UPDATE TbCad_ProdutoEmbalagem SET cRegraTributaria = 5 WHERE cProdutoEmbalagem = 100",
                             "UPDATE TbCad_Produto SET DataAlteracao = NULL");

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                RegraTributariaBusiness.AtualizarDataAlteracaoProdutos(em, EntityUtils.NewLoaded<RegraTributariaVO>(5d));
                em.CommitTransaction();
            }

            Assert.IsType<DateTime>(fixture.Valor("SELECT DataAlteracao FROM TbCad_Produto WHERE cProduto = 10"));
            Assert.IsType<DBNull>(fixture.Valor("SELECT DataAlteracao FROM TbCad_Produto WHERE cProduto = 11"));
        }

        [Fact]
        public void WaiterLocksAComanda()
        {
            var result = new PelnoDexImporter().BloquearComanda(1, 3, 7);

            Assert.Equal(string.Empty, result.Erro);
            Assert.Equal(1, Convert.ToInt32(fixture.Valor("SELECT IsBloqueado FROM TbCad_Comanda WHERE cComanda = 7")));
        }

        [Fact]
        public void MobileServicesRefuseAWrongPassword()
        {
            var servico = new GenericServices { UserCredentialsSoapHeader = new UserCredentials { Usuario = "veltatec", Senha = "senha-errada", Empresa = 1 } };

            Assert.False(servico.IsAuthenticatedSemEmpresa());
        }

        [Fact]
        public void CollectorCountIsRefusedToACompanyWithoutTheBalanceModule()
        {
            Assert.False(ModuloBusiness.HasModulo(EntityUtils.NewLoaded<EmpresaVO>(1d), ModuloBusiness.MODULO_COLETOR_BALANCO));
        }
    }
}
