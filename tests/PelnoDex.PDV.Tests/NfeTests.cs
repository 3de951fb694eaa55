using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Forms.Consultas.Venda;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Panels.Menus;
using PelnoDex.PDV.Utils;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// A finished sale issued as NF-e (model 55) from the administration menu's "Emitir NF-e"
    /// (PanelMenuAdm), its number reserved at the back office (the PDV web server on an ERP
    /// database whose company issues NF-e in series 2) and the NF-e authorised by the SEFAZ
    /// stand-in; the terminal has NF-e enabled.
    /// </summary>
    [Collection("pdv")]
    public class NfeTests : IClassFixture<NfeTests.BackOfficeNfe>, IDisposable
    {
        public class BackOfficeNfe : BackOffice
        {
            protected override void Preparar()
            {
                base.Preparar();
                Execute("INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, " +
                    "CASE `Key` WHEN 'SerieNFeVenda' THEN '2' ELSE '1' END FROM TbSys_EmpresaParametro WHERE `Key` IN ('SerieNFeVenda', 'NumeroInicialNFe')");
            }
        }

        private readonly string urlAnterior;

        public NfeTests(BackOfficeNfe backOffice)
        {
            var preferencias = PreferencesHelper.GetGlobalPreferences();
            urlAnterior = preferencias.SistemaWebServiceUrl;
            preferencias.SistemaWebServiceUrl = backOffice.WebServiceUrl;
            preferencias.NfeHabilita = true;
            preferencias.SavePreferences();
            Terminal.Entrar();
            WebServiceUtils.ChecarServicotAsync(Tela.Principal().MostrarEstadoRede).Wait();
            Assert.True(AppConfig.Ambiente.IsOnline);
            // The main screen's SEFAZ status check.
            var (online, _, motivo) = WebServiceUtils.ChecarStatusServicoSefazAsync().Result;
            Assert.True(online, motivo);
            AppConfig.Nfce.IsOnlineServicoSefaz = online;

            // The ERP's user of the operator, the company's address, the CFOP and model 55; the
            // terminal's customer with an address.
            backOffice.Execute(
                "INSERT IGNORE INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, cEmpresaPadrao, Ativo) VALUES (1, 'OPERADOR', 'operador', '', 1, 1)",
                "INSERT IGNORE INTO TbCad_UF (cUF, Nome, UF, Sistema) VALUES (41, 'PARANA', 'PR', 1)",
                "INSERT IGNORE INTO TbCad_Municipio (cMunicipio, Nome, UF, cUF, Sistema) VALUES (4106902, 'CURITIBA', 'PR', 41, 1)",
                "INSERT IGNORE INTO TbCad_Bairro (cBairro, Nome) VALUES (1, 'CENTRO')",
                "INSERT IGNORE INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, cMunicipio, cBairro, Padrao) VALUES (1, 1, '80020310', 'RUA XV DE NOVEMBRO', '100', 4106902, 1, 1)",
                "INSERT IGNORE INTO TbCad_PessoaFone (cFone, cPessoa, Fone, Padrao) VALUES (1, 1, '4133334444', 1)",
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (5102, 'VENDA DE MERCADORIA', 0)",
                "INSERT IGNORE INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao) VALUES ('55', 'NF-E')");
            PdvFixture.Run("INSERT IGNORE INTO TbCad_Cliente (cCliente, NomeRazao, CpfCnpj, RgIe, Endereco, Numero, Bairro, Cep, cMunicipio, Municipio, UF, Limite, ValorTitulosEmAberto) " +
                "VALUES (4, 'ANA LIMA', '11144477735', 'ISENTO', 'RUA DAS FLORES', '10', 'CENTRO', '80010000', 4106902, 'CURITIBA', 'PR', 0, 0)");
        }

        public void Dispose()
        {
            var preferencias = PreferencesHelper.GetGlobalPreferences();
            preferencias.SistemaWebServiceUrl = urlAnterior;
            preferencias.NfeHabilita = false;
            preferencias.SavePreferences();
            AppConfig.Ambiente.IsOnline = false;
        }

        /// <summary>
        /// A sale of one ARROZ 5KG to the customer, paid in cash and finished (without its NFC-e).
        /// </summary>
        private static VendaVO VendaFinalizada(double clienteId)
        {
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 1);
            VendaHelper.IdentificarConsumidorVenda(venda, ClienteBusiness.GetClienteVOById(clienteId));
            VendaBusiness.SubTotalizarVenda(venda);
            Terminal.Pagar(venda, 1, 25m);
            VendaBusiness.FinalizarVenda(venda, VendaEstadoEnum.Finalizada);
            return venda;
        }

        /// <summary>
        /// The menu's tab opened (F3) and its "Ctrl+2 - Emitir NF-e" run as its click runs it once
        /// the options are chosen (manual selection, today's date): the newest sale picked in the
        /// NF-e sales look-up, the emission confirmed and NF-e chosen; a failing sale ends the
        /// batch. The messages shown are returned.
        /// </summary>
        private static List<string> Emitir()
        {
            var menu = (Control)typeof(FrmMain).GetProperty("PanelMenuAdm", Tela.Privado).GetValue(Tela.Principal());
            var abas = typeof(FrmMain).GetProperty("TabControl", Tela.Privado).GetValue(Tela.Principal());
            Tela.NaTela(() => abas.GetType().GetMethod("OpenTab", new[] { typeof(Control) }).Invoke(abas, new object[] { menu }));
            return Dialogo.Operar(() =>
            {
                var emissao = (Task)typeof(PanelMenuAdm).GetMethod("EmitirNFe", Tela.Privado, null,
                    new[] { typeof(NFeOpcaoEmissaoData?), typeof(NFeOpcaoEmissaoSelecao?), typeof(DateTime?), typeof(DateTime?) }, null)
                    .Invoke(menu, new object[] { NFeOpcaoEmissaoData.DataAtual, NFeOpcaoEmissaoSelecao.SelecaoManual, null, null });
                for (var i = 0; i < 600 && !emissao.IsCompleted; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }
            }, form =>
            {
                if (form is FrmVenda consulta)
                    consulta.BtnConfirmar.PerformClick();
                else if (form is FrmVendaMenuModeloDocumentoFiscal)
                    ((Button)Dialogo.Chamar(form, "GetButton", 1)).PerformClick();
                else
                    form.Close();
            }, texto => texto.StartsWith("Deseja continuar ?") || texto.StartsWith("Você tem certeza"));
        }

        [Fact]
        public void AFinishedSaleIsIssuedAsAuthorisedNfeFromTheMenu()
        {
            var venda = VendaFinalizada(4);
            using (var impressora = new Impressora())
            {
                var mensagens = Emitir();

                Assert.Equal(new[] { "Deseja continuar ?" }, mensagens);
                var nfe = new NfeVO();
                nfe = NfeBusiness.GetNFe(venda, ExpressionList.New(() => nfe.Modelo, () => nfe.Serie, () => nfe.Status, () => nfe.Chave, () => nfe.NumeroProtocolo, () => nfe.XmlProcessoNFe));
                Assert.Equal("55 2 100", $"{nfe.Modelo} {nfe.Serie} {nfe.Status}");
                Assert.Contains($"<chNFe>{nfe.Chave}</chNFe><dhRecbto>", nfe.XmlProcessoNFe);
                Assert.Contains($"<nProt>{nfe.NumeroProtocolo}</nProt>", nfe.XmlProcessoNFe);
                for (var i = 0; i < 600 && impressora.Servidor.Trabalhos.Count == 0; i++)
                    Thread.Sleep(100);
                // The DANFE (one sale: printed without asking).
                Assert.Contains(nfe.Chave, impressora.Impresso);
            }
        }

        [Fact]
        public void ASaleToACustomerWithoutAddressIsRefused()
        {
            // JOSE DA SILVA has a CPF but no address.
            var venda = VendaFinalizada(2);

            var mensagens = Emitir();

            Assert.Contains(mensagens, m => m.Contains("Endereço do destinatário não pode ser vázio."));
            Assert.Null(NfeBusiness.GetNFe(venda));
        }
    }
}
