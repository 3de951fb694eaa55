using System;
using PelnoDex.Business.Preferencias;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Sistema;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The main page's own jobs, through the business calls the pages make.
    /// </summary>
    [Collection("Cadastro")]
    public class SistemaTests
    {
        private readonly CadastroFixture fixture;

        public SistemaTests(CadastroFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void FavoritosContamAsAberturasDoMenuPeloUsuario()
        {
            fixture.Executar("INSERT INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, cEmpresaPadrao) VALUES (60, 'CAIXA', 'caixa', '', 1)");
            var usuario = new UsuarioVO();
            usuario.SetEntityId(60);
            double menuId = Convert.ToDouble(fixture.Valor("SELECT MIN(cMenu) FROM TbSys_MenuPrincipal"));

            // Each page opened from a menu counts one more use of it (WPGenerica); a menu no longer
            // stored counts nothing.
            foreach (double id in new[] { menuId, menuId, 999999 })
            {
                var menu = new MenuVO { Id = id };
                FavoritosBusiness.ComputarFavoritos(usuario, menu);
            }

            Assert.Equal(2L, Convert.ToInt64(fixture.Valor($"SELECT Contador FROM TbSys_Favoritos WHERE cUsuario = 60 AND cMenu = {menuId}")));
            Assert.Equal(1L, Convert.ToInt64(fixture.Valor("SELECT COUNT(*) FROM TbSys_Favoritos WHERE cUsuario = 60")));
        }

        [Fact]
        public void PreferenciaDoUsuarioValeSoParaEleOsOutrosTemOPadrao()
        {
            // The preferences page keeps a user's setting per company; the main page reads it
            // (the notification sound) from the preferences loaded at the site's start.
            fixture.Executar(
                "INSERT INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, cEmpresaPadrao) VALUES (61, 'VENDEDOR', 'vendedor', '', 1), (62, 'ESTOQUISTA', 'estoquista', '', 1)",
                "INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) " +
                "SELECT cUsuarioParametro, 61, 1, 'true' FROM TbSys_UsuarioParametro WHERE `Key` = 'NotificacaoSonoraTelaPrincipal'");
            PreferenciaBusiness.InitParametros();

            var empresa = new EmpresaVO { Id = 1 };
            var vendedor = new UsuarioVO();
            vendedor.SetEntityId(61);
            var estoquista = new UsuarioVO();
            estoquista.SetEntityId(62);

            Assert.True(PreferenciaUsuarioCadastroBusiness.HasNotificacaoSonoraTelaPrincipal(empresa, vendedor));
            Assert.False(PreferenciaUsuarioCadastroBusiness.HasNotificacaoSonoraTelaPrincipal(empresa, estoquista));
        }
    }
}
