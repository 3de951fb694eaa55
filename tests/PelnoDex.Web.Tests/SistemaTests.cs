using System;
using PelnoDex.Business.Sistema;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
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
    }
}
