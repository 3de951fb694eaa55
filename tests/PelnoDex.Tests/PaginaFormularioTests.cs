using System;
using System.Globalization;
using System.Threading;
using System.Web.UI.HtmlControls;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Master.Pages;
using Veltatec.Base.Enums;
using Xunit;

namespace PelnoDex.Tests
{
    /// <summary>
    /// A register page built on the 059 page base: its fields are bound to the entity's columns
    /// (SetDataColumn) and filled from the entity it is given (FillContainerFromEntityInstance), as
    /// the edit masters do; the page is run for a GET in an ASP.NET domain and its HTML read back.
    /// </summary>
    public class PaginaFormularioTests
    {
        // The fields bound outside a page find their columns in the ERP entities' mapping
        public PaginaFormularioTests()
        {
            BusinessFixture.Registrar();
        }

        public class FichaPessoaPage : BasePage
        {
            private readonly PessoaVO pessoa;
            private HtmlForm form;
            private PPanel painel;

            public PTextBox TxtCodigo, TxtNome, TxtCpf;
            public PDateBox TxtInclusao;
            public PCheckBox ChkInativo;

            public FichaPessoaPage(double id, string nome, string cpf, DateTime inclusao, bool inativo)
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
                pessoa = new PessoaVO { Id = id, NomeRazao = nome, CpfCnpj = cpf, DataInclusao = inclusao, Inativo = inativo };
            }

            protected override void OnInit(EventArgs e)
            {
                var modelo = new PessoaVO();
                form = new HtmlForm { ID = "form1" };
                painel = new PPanel { ID = "pnlPessoa", Title = "Pessoa" };
                TxtCodigo = new PTextBox { ID = "txtCodigo", TipoDeDado = DataType.Integer };
                TxtCodigo.SetDataColumn(() => modelo.Id);
                TxtNome = new PTextBox { ID = "txtNome" };
                TxtNome.SetDataColumn(() => modelo.NomeRazao);
                TxtCpf = new PTextBox { ID = "txtCpf", TipoDeDado = DataType.Cpf };
                TxtCpf.SetDataColumn(() => modelo.CpfCnpj);
                TxtInclusao = new PDateBox { ID = "txtInclusao" };
                TxtInclusao.SetDataColumn(() => modelo.DataInclusao);
                ChkInativo = new PCheckBox { ID = "chkInativo" };
                ChkInativo.SetDataColumn(() => modelo.Inativo);

                painel.Items.Add(TxtCodigo);
                painel.Items.Add(TxtNome);
                painel.Items.Add(TxtCpf);
                painel.Items.Add(TxtInclusao);
                painel.Items.Add(ChkInativo);
                form.Controls.Add(painel);
                Controls.Add(form);
                base.OnInit(e);
            }

            protected override void OnLoad(EventArgs e)
            {
                base.OnLoad(e);
                if (!IsPostBack)
                    ControlUtils.FillContainerFromEntityInstance(painel, pessoa);
            }
        }

        /// <summary>
        /// An image button and a menu item that block the screen on click, each with a script of its
        /// own set before the page runs; the click scripts they end up with are written to the page.
        /// </summary>
        public class BotoesPage : BasePage
        {
            private readonly PImageButton botao = new PImageButton { ID = "btnConferir" };
            private readonly PMenuItem item = new PMenuItem { ID = "menuImprimir" };
            private readonly System.Web.UI.WebControls.Literal scripts = new System.Web.UI.WebControls.Literal();

            protected override void OnInit(EventArgs e)
            {
                botao.DirectEvents.Click.Before = "conferir();";
                item.DirectEvents.Click.Success = "recarregar();";
                var form = new HtmlForm { ID = "form1" };
                form.Controls.Add(botao);
                form.Controls.Add(item);
                form.Controls.Add(scripts);
                Controls.Add(form);
                base.OnInit(e);
            }

            protected override void OnPreRender(EventArgs e)
            {
                base.OnPreRender(e);
                scripts.Text = "<p id=\"antes\">" + botao.DirectEvents.Click.Before + "</p><p id=\"fim\">" + item.DirectEvents.Click.Complete
                    + "</p><p id=\"sucesso\">" + item.DirectEvents.Click.Success + "</p>";
            }
        }

        [Fact]
        public void FormShowsTheValuesOfTheEntityItWasGiven()
        {
            string html = PaginaHost.Executar<FichaPessoaPage>("FrmCad_Pessoa.aspx", 42d, "Ana & Filhos", "52998224725", new DateTime(2026, 3, 9), true);

            // Each field holds its value and takes its label and length from the entity's column
            Assert.Contains("<label for=\"txtCodigo\">C&#243;digo:</label><input id=\"txtCodigo\" type=\"text\" name=\"txtCodigo\" value=\"42\"", html);
            Assert.Contains("name=\"txtNome\" value=\"Ana &amp; Filhos\" maxlength=\"150\"", html);
            Assert.Contains("<label for=\"txtCpf\">CPF/CNPJ:</label><input id=\"txtCpf\" type=\"text\" name=\"txtCpf\" value=\"52998224725\" maxlength=\"14\"", html);
            Assert.Contains("name=\"txtInclusao\" value=\"09/03/2026\"", html);
            Assert.Contains("name=\"chkInativo\" value=\"True\" checked=\"checked\"", html);
            Assert.Contains("<form method=\"post\" action=\"FrmCad_Pessoa.aspx\" id=\"form1\">", html);
        }

        [Fact]
        public void ImageButtonBlocksBeforeItsOwnScriptWhichRunsOnce()
        {
            string html = PaginaHost.Executar<BotoesPage>("FrmBotoes.aspx");

            // Block and disable first, then the button's own script, once
            Assert.Contains("<p id=\"antes\">blockScreen();if (btnConferir.disabled !== true) { btnConferir.disable(); btnConferir.isDisableForRequest = true; }conferir();</p>", html);
        }

        [Fact]
        public void MenuItemUnblocksWhenItsRequestEndsAndKeepsItsSuccessScript()
        {
            string html = PaginaHost.Executar<BotoesPage>("FrmBotoes.aspx");

            // A failed request unblocks too; the item's own Success script stays
            Assert.Contains("<p id=\"fim\">unblockScreen();</p>", html);
            Assert.Contains("<p id=\"sucesso\">recarregar();</p>", html);
        }

        [Fact]
        public void ConfirmWithJsonAnsweredNoCallsTheSamePathAsYes()
        {
            var botoes = MessageUtils.ButtonsConfirmYesNoBaseJson("Atenção", "Apagar?", Confirmar, "{}", "ctl01");

            Assert.Equal(" PelnoDex.Tests.ctl01.Confirmar(true, '{}');", botoes.Yes.Handler);
            Assert.Equal("PelnoDex.Tests.ctl01.Confirmar(false, '{}');", botoes.No.Handler);
        }

        private void Confirmar(bool sim, string json)
        {
        }

        [Fact]
        public void SavingTheFormKeepsTheTypedText()
        {
            var modelo = new PessoaVO();
            var painel = new PPanel { ID = "pnlPessoa" };
            var txtNome = new PTextBox { ID = "txtNome", TipoDeDado = DataType.String };
            txtNome.SetDataColumn(() => modelo.NomeRazao);
            txtNome.Text = "Ana Maria";
            var txtApelido = new PEntitySearchField { ID = "txtApelido" };
            txtApelido.SetDataColumn(() => modelo.ApelidoFantasia);
            txtApelido.Text = "Padaria Central";
            painel.Items.Add(txtNome);
            painel.Items.Add(txtApelido);

            var pessoa = new PessoaVO();
            painel.SetEntityFromContainer(pessoa);

            // A text field keeps its letters; a search field bound to a plain column keeps its text
            Assert.Equal("Ana Maria", pessoa.NomeRazao);
            Assert.Equal("Padaria Central", pessoa.ApelidoFantasia);
        }

        [Fact]
        public void FilledRequiredTextFieldIsNotReportedMissing()
        {
            var txtNome = new PTextBox { ID = "txtNome", TipoDeDado = DataType.String, ControleDeDado = DataControl.Obrigatorio, Text = "Ana" };

            Assert.False(ControlUtils.IsCampoObrigatorio(txtNome));
        }

        [Fact]
        public void AnIntegerBoxKeepsALongCodeAndStoresNoCodeWhenLeftEmpty()
        {
            var pessoa = new PessoaVO { Id = 7 };
            var codigo = new PTextBox { ID = "txtCodigo", TipoDeDado = DataType.Integer };
            codigo.SetDataColumn(() => pessoa.Id);

            codigo.Text = "3000000000";
            pessoa.SetEntityValue(codigo);
            Assert.Equal(3000000000d, pessoa.Id);

            codigo.Text = "";
            pessoa.SetEntityValue(codigo);
            Assert.Null(pessoa.Id);
        }

        [Fact]
        public void ADateBoxLeftEmptyStoresNoDate()
        {
            var pessoaFisica = new PessoaFisicaVO { RgDataEmissao = new DateTime(2020, 5, 12) };
            var emissao = new PDateBox { ID = "txtRGDataEmissao" };
            emissao.SetDataColumn(() => pessoaFisica.RgDataEmissao);

            pessoaFisica.SetEntityValue(emissao);

            Assert.Null(pessoaFisica.RgDataEmissao);
        }

        [Fact]
        public void SavingAFormWithItsDateBoxLeftEmptyStoresNoDate()
        {
            var pessoaFisica = new PessoaFisicaVO { RgDataEmissao = new DateTime(2020, 5, 12) };
            var emissao = new PDateBox { ID = "txtRGDataEmissao" };
            emissao.SetDataColumn(() => pessoaFisica.RgDataEmissao);
            var painel = new System.Web.UI.Control();
            painel.Controls.Add(emissao);

            painel.SetEntityFromContainer(pessoaFisica);

            Assert.Null(pessoaFisica.RgDataEmissao);
        }
    }
}
