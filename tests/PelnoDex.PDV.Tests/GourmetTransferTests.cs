using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Panels.Venda;
using PelnoDex.PDV.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Gui.Controls;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// A table's comanda opened on the gourmet tab (PanelAtendimentoMesa), its attendance received
    /// from the back office (the PDV web server on an ERP database), and the tab's change-table and
    /// transfer actions, the operator answering their dialogs and the supervisor (4321) authorising.
    /// </summary>
    [Collection("pdv")]
    public class GourmetTransferTests : IClassFixture<BackOffice>, IDisposable
    {
        private readonly BackOffice backOffice;
        private readonly string urlAnterior;

        public GourmetTransferTests(BackOffice backOffice)
        {
            this.backOffice = backOffice;
            var preferencias = PreferencesHelper.GetGlobalPreferences();
            urlAnterior = preferencias.SistemaWebServiceUrl;
            preferencias.SistemaWebServiceUrl = backOffice.WebServiceUrl;
            preferencias.SavePreferences();
            Terminal.Entrar();
            // The main screen's network check (FrmMain.ChecarServico) finds the back office on-line.
            WebServiceUtils.ChecarServicotAsync(Tela.Principal().MostrarEstadoRede).Wait();
            Assert.True(AppConfig.Ambiente.IsOnline);

            // Tables 22 (attendance 80: two ARROZ 5KG) and 23 (free), the salesperson 1, the
            // packaging 10 (the PDV's product 10).
            backOffice.Execute(
                "INSERT IGNORE INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, cEmpresaPadrao, Ativo) VALUES (1, 'OPERADOR', 'operador', '', 1, 1)",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa, DataInclusao) VALUES (7, 'JOAO VENDEDOR', '', 'F', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_Vendedor (cVendedor, cEmpresa, cPessoa, cUsuario) VALUES (1, 1, 7, 1)",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao) VALUES (10, 'ARROZ 5KG')",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, QtdeEmbalagem, Fator, Ean) VALUES (10, 10, 1, 100, '7890000000017')",
                "DELETE FROM TbOpr_AtendimentoItem", "DELETE FROM TbOpr_Atendimento WHERE cComanda IS NOT NULL",
                "INSERT IGNORE INTO TbCad_Comanda (cComanda, cEmpresa, Descricao, Numero, IsBloqueado, IsEntrega) VALUES (22, 1, 'MESA 22', 22, 0, 0), (23, 1, 'MESA 23', 23, 0, 0)",
                "INSERT IGNORE INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (80, 1, 1, 'ATENDIMENTO', '2026-12-01', '10:00')",
                "INSERT INTO TbOpr_Atendimento (cAtendimento, cEmpresa, cOperacao, cVendedor, cCliente, DataHora, Estado, cComanda, ValorTotalLiquido) VALUES (80, 1, 80, 1, 60, '2026-12-01 10:00', 1, 22, 50)",
                "INSERT INTO TbOpr_AtendimentoItem (cAtendimentoItem, cAtendimento, cEmpresa, cProdutoEmbalagem, Ean, Descricao, PrecoVenda, ValorUnitarioBruto, ValorUnitarioLiquido, " +
                "Quantidade, ValorTotalBruto, ValorTotalLiquido, cVendedor, Estado) VALUES (1, 80, 1, 10, '7890000000017', 'ARROZ 5KG', 25, 25, 25, 2, 50, 50, 1, 0)");
        }

        public void Dispose()
        {
            var preferencias = PreferencesHelper.GetGlobalPreferences();
            preferencias.SistemaWebServiceUrl = urlAnterior;
            preferencias.SavePreferences();
            // Off-line again, as the other tests' closed back office leaves the terminal.
            AppConfig.Ambiente.IsOnline = false;
        }

        /// <summary>A step of the main form's tab control.</summary>
        private static void Aba(string passo, params object[] args)
        {
            var abas = typeof(FrmMain).GetProperty("TabControl", Tela.Privado).GetValue(Tela.Principal());
            Tela.NaTela(() => abas.GetType().GetMethod(passo, Array.ConvertAll(args, a => a is Control ? typeof(Control) : a.GetType())).Invoke(abas, args));
        }

        /// <summary>
        /// The gourmet tab with the table's comanda opened as its list opens it (the attendance
        /// received from the back office).
        /// </summary>
        private static PanelAtendimentoMesa Abrir(double comandaId)
        {
            var painel = (PanelAtendimentoMesa)typeof(FrmMain).GetProperty("PanelAtendimentoGourmet", Tela.Privado).GetValue(Tela.Principal());
            // The gourmet tab of a restaurant's terminal (FrmMain's constructor adds it then), opened.
            Aba("AddTab", painel, "Gourmet (G)");
            Aba("OpenTab", painel);
            var comanda = AtendimentoMesaHelper.ReceiveAndGetComanda(comandaId);
            var operacao = typeof(PanelAtendimentoMesa).GetProperty("PanelOperacao", Tela.Privado).GetValue(painel);
            var atendimento = operacao.GetType().GetField("_atendimento", Tela.Privado);
            Func<bool> aberta = () => (atendimento.GetValue(operacao) as AtendimentoTempVO)?.Comanda?.Id == comandaId;
            var mensagens = Dialogo.Operar(() =>
            {
                typeof(PanelAtendimentoMesa).GetMethod("CarregarPanelAtendimentoOperacao", Tela.Privado, null, new[] { comanda.GetType() }, null).Invoke(painel, new object[] { comanda });
                for (var i = 0; i < 300 && !aberta(); i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }
            }, form => form.Close());
            Assert.Empty(mensagens);
            Assert.True(aberta());
            return painel;
        }

        /// <summary>
        /// The tab's action run on the form's thread, its dialogs answered by responder (the
        /// supervisor's by the password); a dialog still open 5 s after its answer is given up.
        /// </summary>
        private static List<string> Executar(PanelAtendimentoMesa painel, string acao, Action<Form> responder) =>
            Dialogo.Operar(() => typeof(PanelAtendimentoMesa).GetMethod(acao, Tela.Privado).Invoke(painel, null), form =>
            {
                if (form.GetType().Name == "MaskedDialog")
                    return;
                if (form is FrmAutenticaPessoa)
                {
                    Dialogo.Campo<PTextBox>(form, "txtSenha").Text = "4321";
                    ((FrmAutenticaPessoa)form).BtnConfirmar.PerformClick();
                }
                else
                    responder(form);
                var desistir = new System.Windows.Forms.Timer { Interval = 5000 };
                desistir.Tick += (s, e) =>
                {
                    desistir.Dispose();
                    if (!form.IsDisposed && form.Visible)
                        form.Close();
                };
                desistir.Start();
            });

        /// <summary>
        /// A comanda's code typed into a dialog's search box and Enter pressed.
        /// </summary>
        private static void Digitar(Form form, string campo, string codigo)
        {
            var comanda = Dialogo.Campo<SearchBox>(form, campo);
            comanda.Text = codigo;
            typeof(SearchBox).GetMethod("OnKeyDown", Tela.Privado).Invoke(comanda, new object[] { new KeyEventArgs(Keys.Enter) });
        }

        [Fact]
        public void ChangeTable_TheAttendanceAndItsItemsNowBelongToTheFreeTable()
        {
            var painel = Abrir(22);
            AtendimentoMesaHelper.ReceiveAndGetComanda(23);

            var mensagens = Executar(painel, "AlterarComanda", form =>
            {
                if (form is FrmAtendimentoMesaTrocaMesa)
                    Digitar(form, "txtComanda", "23");
            });

            Assert.Empty(mensagens);
            Assert.Equal(23, Convert.ToInt32(backOffice.Value("SELECT cComanda FROM TbOpr_Atendimento WHERE cAtendimento = 80")));
            var atendimento = AtendimentoGourmetBusiness.GetAtendimentoPorComandaId(23);
            Assert.Equal(80d, atendimento.Id);
            Assert.Equal(2m, Assert.Single(AtendimentoGourmetBusiness.GetAtendimentoItens(atendimento, null)).Quantidade);
        }

        [Fact]
        public void Transfer_ToTheSameComandaIsRefusedAndNothingMoves()
        {
            var painel = Abrir(22);

            var mensagens = Executar(painel, "EfetuarTransferencia", form =>
            {
                if (form is FrmAtendimentoMesaEfetuaTransferencia)
                    Digitar(form, "txtComandaDestino", "22");
            });

            Assert.Contains(mensagens, m => m.Contains("Comanda deve ser diferente de"));
            Assert.Equal(80, Convert.ToInt32(backOffice.Value("SELECT cAtendimento FROM TbOpr_AtendimentoItem WHERE cAtendimentoItem = 1")));
        }

        [Fact]
        public void Transfer_OneOfTheItemsUnitsGoesToTheFreeTablesNewAttendance()
        {
            // The item has an add-on (3.00 a unit).
            backOffice.Execute("DELETE FROM TbOpr_AtendimentoItemAdicional", "INSERT IGNORE INTO TbCad_ProdutoAdicionalCategoriaItem (cProdutoAdicionalCategoriaItem) VALUES (5)",
                "INSERT INTO TbOpr_AtendimentoItemAdicional (cAtendimentoItemAdicional, cAtendimentoItem, cProdutoAdicionalCategoriaItem, ProdutoAdicionalTipo, Quantidade, Valor, ValorTotal) VALUES (1, 1, 5, 0, 1, 3, 3)");
            var painel = Abrir(22);
            AtendimentoMesaHelper.ReceiveAndGetComanda(23);

            // The supervisor's dialog of the transfer is owned by the program's first open form (the
            // shown main window, which the tests keep hidden): a plain window stands there.
            var janela = new Form();
            Tela.NaTela(() => janela.Show());
            var mensagens = Executar(painel, "EfetuarTransferencia", form =>
            {
                if (form is FrmAtendimentoMesaEfetuaTransferencia)
                {
                    Digitar(form, "txtComandaDestino", "23");
                    // Enter on the item asks its quantity (a modal of its own, answered below) and
                    // the selection is confirmed, after this answer returns.
                    var itens = Dialogo.Campo<DataGridView>(form, "dataGrid");
                    var passos = new System.Windows.Forms.Timer { Interval = 300 };
                    passos.Tick += (s, e) =>
                    {
                        passos.Dispose();
                        itens.CurrentCell = System.Linq.Enumerable.First(System.Linq.Enumerable.Cast<DataGridViewCell>(itens.Rows[0].Cells), c => c.Visible);
                        Dialogo.Chamar(form, "DataGrid_KeyDown", itens, new KeyEventArgs(Keys.Return));
                        ((FrmAtendimentoMesaEfetuaTransferencia)form).BtnConfirmar.PerformClick();
                    };
                    passos.Start();
                }
                else if (form is FrmAtendimentoMesaEfetuaTransferenciaInformaQtde)
                {
                    Dialogo.Campo<TextBox>(form, "txtQuantidade").Text = "1";
                    ((FrmAtendimentoMesaEfetuaTransferenciaInformaQtde)form).BtnConfirmar.PerformClick();
                }
            });
            Tela.NaTela(() => janela.Close());

            Assert.Empty(mensagens);
            Assert.Equal(23, Convert.ToInt32(backOffice.Value("SELECT a.cComanda FROM TbOpr_AtendimentoItem i JOIN TbOpr_Atendimento a ON a.cAtendimento = i.cAtendimento WHERE i.cAtendimentoItem <> 1 AND i.Quantidade = 1")));
            Assert.Equal(1m, Convert.ToDecimal(backOffice.Value("SELECT Quantidade FROM TbOpr_AtendimentoItem WHERE cAtendimentoItem = 1 AND cAtendimento = 80")));
            Assert.Equal(25m, Convert.ToDecimal(backOffice.Value("SELECT ValorTotalLiquido FROM TbOpr_Atendimento WHERE cAtendimento = 80")));
            // The unit moved carries the item's add-on.
            Assert.Equal(3m, Convert.ToDecimal(backOffice.Value("SELECT d.ValorTotal FROM TbOpr_AtendimentoItemAdicional d JOIN TbOpr_AtendimentoItem i ON i.cAtendimentoItem = d.cAtendimentoItem WHERE i.cAtendimento <> 80 AND d.cProdutoAdicionalCategoriaItem = 5")));
        }
    }
}
