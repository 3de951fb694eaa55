/*
 * Sets up the supplier invoice entry page on every request and, on the first load, fills it with
 * its initial state. Each request binds lookup fields to entity properties, consultation pages and
 * shared key and trigger handlers. It attaches direct-event handlers for the invoice, product,
 * distribution, packaging and grade windows and grids, and rebuilds the tax-calculation arguments
 * from the posted field values. On the first load only, it sets visibility from company
 * preferences and modules and adds client-side completion scripts. When an encrypted key arrives
 * in the query string, it loads and renders the invoice; in edit mode it also reopens the invoice
 * and recalculates stock for its packagings.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Microsoft.AnalysisServices;
using PelnoDex.Business.Cadastros.EFD;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Veltatec.Domain.Contracts.Contracts;


using PelnoDex.Business.Cadastros;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Sistema;
using PelnoDex.Core;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Grade;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Transportadora.Views;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.PostoCombustivel;
using PelnoDex.Domain.Entities.Sistema.Empresa;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.EFD;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.UserControls;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;

using Ext.Net;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
    {
        /// <summary>
        /// Runs in two layers. The top part runs on every request, because handlers attached in
        /// code are not kept between ASP.NET requests and must be attached again before postback
        /// events fire. The part inside the IsPostBack check runs only on the initial render, so
        /// visibility, client scripts and the invoice load happen once. The query-string values are
        /// read first because the first-load block depends on both the invoice key and the
        /// operation type.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base page load runs before any of this page's wiring, so the base class's own
            // load steps come first.
            base.Page_Load(sender, e);

            try
            {
                // The invoice key arrives encrypted and is stored decrypted in the hidden field,
                // which is read again at the first-load check. When the parameter is absent, the
                // hidden field is left as it is, and on the first load an empty value leads to the
                // panels being disabled.
                if((Request.QueryString["PrimaryKey"]) != null) 
                {  
                    hiddenNotaPrimaryKey.StatelessValue = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]); 
                }
                // Unlike the key and the operation type, the tab id is taken as is, with no
                // decryption, and is null when the parameter is missing.
                TabId = Request.QueryString["TabId"];

                // This instance is only a template for the lambdas below. SetDataColumn receives
                // expressions such as () => entityInstance.Serie, so the instance's own values are
                // never read here.
                NotaFiscalFornecedorVO entityInstance = new NotaFiscalFornecedorVO();
                btnIniciarNota.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnIniciarNota_Click);
               
                // Supplier lookup. The pre-filter passes Inativo = false, so the consultation only
                // offers active people.
                PessoaVO pessoa = new PessoaVO();
                txtPessoa.SetDataColumn(() => pessoa);
                txtPessoa.DefaultTextControl = txtPessoaDescricao;
                txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                txtPessoa.AddPreFilter(() => pessoa.Inativo, false);
                txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Invoice model lookup, bound to the invoice's Modelo with no pre-filter.
                txtModelo.SetDataColumn(() => entityInstance.Modelo);
                txtModelo.DefaultTextControl = txtModeloDescricao;
                txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
                txtModelo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtModelo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtSerie.SetDataColumn(() => entityInstance.Serie);
                txtNumero.SetDataColumn(() => entityInstance.Numero);
                txtChave.SetDataColumn(() => entityInstance.Chave);

                // One CFOP template serves both the invoice header field and the product CFOP
                // field further down. Each field adds its own IsEntrada = true filter, so both
                // offer entry CFOPs only.
                EfdCfopVO cfop = new EfdCfopVO();
                txtCfop.SetDataColumn(() => cfop);
                txtCfop.AddPreFilter(() => cfop.IsEntrada, true);
                txtCfop.DefaultTextControl = txtCfopDescricao;
                txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
                txtCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtDataEmissao.SetDataColumn(() => entityInstance.DataEmissao);

                txtDataLancamento.SetDataColumn(() => entityInstance.DataLancamento);
                txtDataSaida.SetDataColumn(() => entityInstance.DataSaida);
                txtHoraSaida.SetDataColumn(() => entityInstance.HoraSaida);

                // This tax rule template is shared by the four product CST fields and by the tax
                // rule field of the several-products window.
                RegraTributariaVO regraTributaria = new RegraTributariaVO();
                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
                // Two unique-key expressions let the packaging be resolved either by its Id or by
                // its EAN typed into the same field.
                txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
                txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
                txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;
                txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
                txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // After a packaging search resolves, txtProdutoEmbalagem_SearchComplete is called
                // with the found packaging to fill the product window.
                txtProdutoEmbalagem.AddSearchComplete(produtoEmbalagem, txtProdutoEmbalagem_SearchComplete);

                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);
                // When the company preference is on, the packaging search criteria are widened
                // through ProdutoBusiness.Produto_CriteriaAddReferencia, so reference codes also
                // match. Without the preference the criteria stay as built by the field.
                Boolean isUtilizaReferenciaBusca = PreferenciaEmpresaEstoqueBusiness.IsUtilizaReferenciaBusca(empresaLogada);
                if (isUtilizaReferenciaBusca)
                {
                    txtProdutoEmbalagem.AlterCriteriaGeneric += ProdutoBusiness.Produto_CriteriaAddReferencia;
                }

                // Choosing a packaging in the combo posts a direct event, and the screen is
                // blocked while it runs, so no other input is taken until the server answers.
                cmbEmbalagens.DirectSelect += cmbEmbalagens_Select;
                cmbEmbalagens.AddEventBlockScreen(cmbEmbalagens.DirectEvents.Select);

                txtProdutoQuantidade.DirectEvents.TriggerClick.Event += txtProdutoQuantidade_TriggerClick;
                
                txtProdutoCfop.SetDataColumn(() => cfop);
                txtProdutoCfop.AddPreFilter(() => cfop.IsEntrada, true);
                txtProdutoCfop.DefaultTextControl = txtProdutoCfopDescricao;
                txtProdutoCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
                txtProdutoCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // The product CST fields bind to the entry-side CST properties of the tax rule
                // (CstIcmsEntrada, CstPisEntrada, CstCofinsEntrada, CstIpiEntrada), matching the
                // entry-only CFOP filter.
                txtProdutoCstIcms.SetDataColumn(() => regraTributaria.CstIcmsEntrada);
                txtProdutoCstIcms.DefaultTextControl = txtProdutoCstIcmsDescricao;
                txtProdutoCstIcms.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
                txtProdutoCstIcms.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoCstIcms.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtProdutoCstPis.SetDataColumn(() => regraTributaria.CstPisEntrada);
                txtProdutoCstPis.DefaultTextControl = txtProdutoCstPisDescricao;
                txtProdutoCstPis.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
                txtProdutoCstPis.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoCstPis.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtProdutoCstCofins.SetDataColumn(() => regraTributaria.CstCofinsEntrada);
                txtProdutoCstCofins.DefaultTextControl = txtProdutoCstCofinsDescricao;
                txtProdutoCstCofins.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
                txtProdutoCstCofins.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoCstCofins.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtProdutoCstIpi.SetDataColumn(() => regraTributaria.CstIpiEntrada);
                txtProdutoCstIpi.DefaultTextControl = txtProdutoCstIpiDescricao;
                txtProdutoCstIpi.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_IPI.aspx";
                txtProdutoCstIpi.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoCstIpi.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // Leaving the last tax field, the COFINS value, moves focus to the confirm button,
                // closing the keyboard path through the product form.
                txtProdutoCofinsValor.NextComponentFocus = btnConfirmarProduto;

                menuIncluirProduto.DirectEvents.Click.Event += menuIncluirProduto_Click;
                menuEditarProduto.DirectEvents.Click.Event += menuEditarProduto_Click;
                btnConfirmarProduto.DirectClick += btnConfirmarProduto_Click;
                btnCancelarProduto.DirectClick += btnCancelarProduto_Click;
                menuAtalhoIncluirNovoProduto.DirectEvents.Click.Event += menuAtalhoIncluirNovoProduto_Click;
                btnProdutoEditarCadastro.DirectEvents.Click.Event += btnProdutoEditarCadastro_Click;
                menuDetalharProduto.DirectEvents.Click.Event += menuDetalharProduto_Click;
                btnVoltarProduto.DirectEvents.Click.Event += btnVoltarProduto_Click;
                menuExcluirProduto.DirectEvents.Click.Event += menuExcluirProduto_Click;
                // ParameterMode.Raw makes Ext.Net evaluate confirmaExclusao(<grid client id>) in
                // the browser and send its result as the confirmaExclusao parameter, instead of
                // sending the text literally.
                menuExcluirProduto.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("confirmaExclusao", "confirmaExclusao('" + gridProdutos.ClientID + "')", ParameterMode.Raw));

                // Handlers for the product distribution window: include, edit, delete with the
                // same raw confirmation parameter, and close.
                btnDistribuicaoIncluir.DirectEvents.Click.Event += btnDistribuicaoIncluir_Click;                
                btnDistribuicaoEditar.DirectEvents.Click.Event += btnDistribuicaoEditar_Click;
                btnDistribuicaoExcluir.DirectEvents.Click.Event += btnDistribuicaoExcluir_Click;             
                btnDistribuicaoExcluir.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("confirmaExclusao", "confirmaExclusao('" + gridProdutos.ClientID + "')", ParameterMode.Raw));
                btnFecharDistribuicao.DirectEvents.Click.Event += btnFecharDistribuicao_Click;


                // Fuel distribution window. The tank lookup binds to the distribution's
                // PostoCombustivelTanque, and the quantity field binds to its Quantidade.
                btnCancelarDistribuirCombustivel.DirectEvents.Click.Event += btnCancelarDistribuicaoCombustivel_Click;                
                PostoCombustivelDistribuicaoTanqueVO postoCombustivelDistribuicaoTanqueVO = new PostoCombustivelDistribuicaoTanqueVO();
                txtDestribuicaoTanque.SetDataColumn(() => postoCombustivelDistribuicaoTanqueVO.PostoCombustivelTanque);
                txtDestribuicaoTanque.DefaultTextControl = txtDestribuicaoTanqueDescricao;
                txtDestribuicaoTanque.ConsultaUrl = "~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelTanque.aspx";
                txtDestribuicaoTanque.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtDestribuicaoTanque.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                txtDestribuicaoTanqueQuantidade.SetDataColumn(() => postoCombustivelDistribuicaoTanqueVO.Quantidade);
                btnConfirmarDistribuirCombustivel.DirectEvents.Click.Event += btnConfirmarDistribuirCombustivel_Click;

                // Handlers for products not yet registered: registering several at once, splitting
                // one, distributing fuel, linking to a packaging and printing the list.
                menuCadastrarVariosProdutosNovos.DirectEvents.Click.Event += menuCadastrarVariosProdutosNovos_Click;
                btnConfirmarVariosProdutosNovos.DirectEvents.Click.Event += btnConfirmarVariosProdutosNovos_Click;                
                menuDividirProdutoNaoCadastrado.DirectEvents.Click.Event += menuDividirProdutoNaoCadastrado_Click;                
                btnConfirmarDividirProdutoNaoCadastrado.DirectEvents.Click.Event += btnConfirmarDividirProdutoNaoCadastrado_Click;
                btnProdutoDistribuirCombustivel.DirectEvents.Click.Event += btnProdutoDistribuirCombustivel_Click;
                menuVincularEmbalagem.DirectEvents.Click.Event += menuVincularEmbalagem_Click;
                btnConfirmarVincularEmbalagem.DirectClick += btnConfirmarVincularEmbalagem_Click;
                menuImprimirProdutosNaoCadastrados.DirectEvents.Click.Event += btnImprimirProdutosNaoCadastrados_Click;

                // Lookup in the unregistered-product window. It uses the same packaging template
                // and the same Id or EAN matching as the main product field.
                txtProdutoEmbalagemNaoCadastrado.SetDataColumn(() => produtoEmbalagem);
                txtProdutoEmbalagemNaoCadastrado.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
                txtProdutoEmbalagemNaoCadastrado.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
                txtProdutoEmbalagemNaoCadastrado.DefaultTextControl = txtProdutoEmbalagemNaoCadastradoDescricao;
                txtProdutoEmbalagemNaoCadastrado.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
                txtProdutoEmbalagemNaoCadastrado.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoEmbalagemNaoCadastrado.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;


                txtProdutoEmbalagemExistente.SetDataColumn(() => produtoEmbalagem);
                txtProdutoEmbalagemExistente.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
                txtProdutoEmbalagemExistente.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
                txtProdutoEmbalagemExistente.DefaultTextControl = txtProdutoEmbalagemExistenteDescricao;
                // Besides the packaging itself, the expression list names the product's
                // taxable-unit rule Id and Descricao as extra values for this lookup.
                txtProdutoEmbalagemExistente.ExpressionList = ExpressionList.New(() => produtoEmbalagem.Produto.RegraTributariaUnidadeTributavel.Id, () => produtoEmbalagem.Produto.RegraTributariaUnidadeTributavel.Descricao);
                txtProdutoEmbalagemExistente.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
                txtProdutoEmbalagemExistente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoEmbalagemExistente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // When the existing packaging resolves,
                // txtProdutoEmbalagemExistente_SearchComplete receives it to fill the
                // new-packaging form.
                txtProdutoEmbalagemExistente.AddSearchComplete(produtoEmbalagem, txtProdutoEmbalagemExistente_SearchComplete);               

                // The tax rule for a new packaging of an existing product binds to the packaging's
                // RegraTributaria.
                txtRegraTributariaProdutoExistente.SetDataColumn(() => produtoEmbalagem.RegraTributaria);
                txtRegraTributariaProdutoExistente.DefaultTextControl = txtRegraTributariaProdutoExistenteDescricao;
                txtRegraTributariaProdutoExistente.ConsultaUrl = "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx";
                txtRegraTributariaProdutoExistente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtRegraTributariaProdutoExistente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                btnConfirmarCadastrarNovaEmbalagem.DirectClick += btnConfirmarCadastrarNovaEmbalagem_Click;
                menuCadastrarEmbalagemProdutoExistente.DirectEvents.Click.Event += btnCadastrarEmbalagemProdutoExistente_Click;

                // Lookup used when changing the packaging of an item. It matches by Id or EAN like
                // the other packaging fields, and is confirmed through
                // btnConfirmarAlterarEmbalagem.
                txtProdutoEmbalagemAlterar.SetDataColumn(() => produtoEmbalagem);
                txtProdutoEmbalagemAlterar.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
                txtProdutoEmbalagemAlterar.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
                txtProdutoEmbalagemAlterar.DefaultTextControl = txtProdutoEmbalagemAlterarDescricao;
                txtProdutoEmbalagemAlterar.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
                txtProdutoEmbalagemAlterar.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoEmbalagemAlterar.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                menuAlterarEmbalagem.DirectEvents.Click.Event += menuAlterarEmbalagem_Click;
                btnConfirmarAlterarEmbalagem.DirectClick += btnConfirmarAlterarEmbalagem_Click;



                // Product grid: PrepareGrid loads it, the hidden pre-filters and
                // PrepareGridFilters narrow its rows, and a double-click reuses the edit handler
                // with a mask shown while it runs.
                gridProdutos.PrepareGrid += gridProdutos_FrmLoad;
                gridProdutos.HiddenPreFilters = gridProdutosHiddenPreFilters;
                gridProdutos.PrepareGridFilters += gridProdutos_PrepareGridFilters;
                gridProdutos.DirectEvents.CellDblClick.Event += menuEditarProduto_Click;
                gridProdutos.DirectEvents.CellDblClick.EventMask.ShowMask = true;                
                gridProdutos.RowSelect += gridProdutos_RowSelect;

                // The fuel distribution grid uses the same load and filter pattern with its own
                // hidden pre-filters.
                gridProdutosDistribuicaoCombustivel.PrepareGrid += gridProdutosDistribuicaoCombustivel_FrmLoad;
                gridProdutosDistribuicaoCombustivel.HiddenPreFilters = gridProdutoDistribuicaoHiddenPreFilters;
                gridProdutosDistribuicaoCombustivel.PrepareGridFilters += gridProdutosDistribuicaoCombustivel_PrepareGridFilters;

                // A fresh TributacaoArgs is built on every request from the current product field
                // values. ASP.NET raises postback event handlers after Page_Load, so any handler
                // on this request sees the values just posted. For example, price 10.00 and
                // quantity 3 typed in the window arrive here as PrecoInicial 10.00 and Quantidade
                // 3.
                TributacaoArgs = new TributacaoArgs();
                TributacaoArgs.PrecoInicial = txtProdutoPrecoUnitarioBruto.GetDecimalValue();
                TributacaoArgs.Quantidade = txtProdutoQuantidade.GetDecimalValue();
                TributacaoArgs.ImpostoFreteValor = txtProdutoFreteValor.GetDecimalValue();
                TributacaoArgs.ImpostoFretePercentual = txtProdutoFretePercentual.GetDecimalValue();
                TributacaoArgs.ImpostoOutrasDespesasValor = txtProdutoOutrasDespesasValor.GetDecimalValue();
                TributacaoArgs.ImpostoOutrasDespesasPercentual = txtProdutoOutrasDespesasPercentual.GetDecimalValue();
                TributacaoArgs.ImpostoDescontosValor = txtProdutoDescontoValor.GetDecimalValue();
                TributacaoArgs.ImpostoDescontosPercentual = txtProdutoDescontoPercentual.GetDecimalValue();
                TributacaoArgs.ImpostoIcmsPercentual = txtProdutoIcmsPercentual.GetDecimalValue();
                TributacaoArgs.ImpostoIcmsDesoneradoValor = txtProdutoIcmsDesoneradoValor.GetDecimalValue();
                TributacaoArgs.ImpostoReducaoIcmsStPercentual = txtProdutoReducaoIcmsStPercentual.GetDecimalValue();
                TributacaoArgs.ImpostoIcmsCreditoStPercentual = txtProdutoIcmsStCreditoPercentual.GetDecimalValue();
                TributacaoArgs.ImpostoIcmsStPercentual = txtProdutoIcmsStPercentual.GetDecimalValue();
                TributacaoArgs.ImpostoMvaStPercentual = txtProdutoMvaPercentual.GetDecimalValue();
                TributacaoArgs.ImpostoPautaValor = txtProdutoPautaValor.GetDecimalValue();
                TributacaoArgs.ImpostoIpiPercentual = txtProdutoIpiPercentual.GetDecimalValue();
                TributacaoArgs.ImpostoPisPercentual = txtProdutoPisPercentual.GetDecimalValue();
                TributacaoArgs.ImpostoCofinsPercentual = txtProdutoCofinsPercentual.GetDecimalValue();
                // Product field blur events are wired only after TributacaoArgs is filled, so the
                // arguments exist by the time that wiring runs.
                InitializeProdutoControlBlurEvents();

                // The unregistered-products grid follows the same load and filter pattern as the
                // other two grids.
                gridProdutosNaoCadastrados.PrepareGrid += gridProdutosNaoCadastrados_FrmLoad;
                gridProdutosNaoCadastrados.HiddenPreFilters = gridProdutosNaoCadastradosHiddenPreFilters;
                gridProdutosNaoCadastrados.PrepareGridFilters += gridProdutosNaoCadastrados_PrepareGridFilters;

                // The carrier lookup binds to the transportadora view type, not to an editable
                // entity.
                TransportadoraVW transportadoraVO = new TransportadoraVW();
                txtTransportadora.SetDataColumn(() => transportadoraVO);
                txtTransportadora.DefaultTextControl = txtTransportadoraDescricao;
                txtTransportadora.ConsultaUrl = "~/Cadastros/Transportadora/FrmCad_Transportadora.aspx";
                txtTransportadora.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtTransportadora.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Each billing amount has a value field and a percentage field, and each field has
                // its own blur handler, so either one can be typed and handled separately.
                txtFreteFaturamentoValor.AddBlur(txtFreteFaturamentoValor_Blur);
                txtFreteFaturamentoPercentual.AddBlur(txtFreteFaturamentoPercentual_Blur);
                txtImpostosFaturamentoValor.AddBlur(txtImpostosFaturamentoValor_Blur);
                txtImpostosFaturamentoPercentual.AddBlur(txtImpostosFaturamentoPercentual_Blur);
                txtOutrosFaturamentoValor.AddBlur(txtOutrosFaturamentoValor_Blur);
                txtOutrosFaturamentoPercentual.AddBlur(txtOutrosFaturamentoPercentual_Blur);
                btnQuantidadeFator.DirectClick += btnQuantidadeFator_Click;

                // The operation type is encrypted and is resolved by enum name after decryption.
                // It must be set before the first-load block, which uses it to choose between edit
                // and detail behaviour. When the parameter is absent, OperacaoTipo keeps whatever
                // value it already holds.
                if (Request.QueryString["OperacaoTipo"] != null)
                {
                    OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));
                }

                // Lookups of the several-products window. The tax rule uses the shared template,
                // and brand, group, subgroup, section, family and line bind to properties of one
                // product template.
                txtRegraTributariaVarios.SetDataColumn(() => regraTributaria);
                txtRegraTributariaVarios.DefaultTextControl = txtRegraTributariaVariosDescricao;
                txtRegraTributariaVarios.ConsultaUrl = "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx";
                txtRegraTributariaVarios.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtRegraTributariaVarios.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                ProdutoVO produto = new ProdutoVO();
                txtMarcaVarios.SetDataColumn(() => produto.Marca);
                txtMarcaVarios.DefaultTextControl = txtMarcaVariosDescricao;
                txtMarcaVarios.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoMarca.aspx";
                txtMarcaVarios.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtMarcaVarios.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtGrupoVarios.SetDataColumn(() => produto.Grupo);
                txtGrupoVarios.DefaultTextControl = txtGrupoVariosDescricao;
                txtGrupoVarios.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoGrupo.aspx";
                txtGrupoVarios.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtGrupoVarios.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtSubGrupoVarios.SetDataColumn(() => produto.SubGrupo);
                txtSubGrupoVarios.DefaultTextControl = txtSubGrupoVariosDescricao;
                txtSubGrupoVarios.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSubGrupo.aspx";
                txtSubGrupoVarios.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtSubGrupoVarios.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtSecaoVarios.SetDataColumn(() => produto.Secao);
                txtSecaoVarios.DefaultTextControl = txtSecaoVariosDescricao;
                txtSecaoVarios.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSecao.aspx";
                txtSecaoVarios.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtSecaoVarios.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtFamiliaVarios.SetDataColumn(() => produto.Familia);
                txtFamiliaVarios.DefaultTextControl = txtFamiliaVariosDescricao;
                txtFamiliaVarios.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoFamilia.aspx";
                txtFamiliaVarios.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtFamiliaVarios.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtLinhaVarios.SetDataColumn(() => produto.Linha);
                txtLinhaVarios.DefaultTextControl = txtLinhaVariosDescricao;
                txtLinhaVarios.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoLinha.aspx";
                txtLinhaVarios.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtLinhaVarios.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtProdutoEmbalagemGradeBaseVarios.SetDataColumn(() => produtoEmbalagem);
                txtProdutoEmbalagemGradeBaseVarios.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
                txtProdutoEmbalagemGradeBaseVarios.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
                // For the base packaging of a grade, the expression list names the grade's Id and
                // Descricao through GradeColuna.Grade, and the search-complete handler receives
                // the resolved packaging.
                txtProdutoEmbalagemGradeBaseVarios.ExpressionList = ExpressionList.New(() => produtoEmbalagem.GradeColuna.Grade.Id,
                    () => produtoEmbalagem.GradeColuna.Grade.Descricao);
                txtProdutoEmbalagemGradeBaseVarios.DefaultTextControl = txtProdutoEmbalagemGradeBaseDescricao;
                txtProdutoEmbalagemGradeBaseVarios.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
                txtProdutoEmbalagemGradeBaseVarios.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoEmbalagemGradeBaseVarios.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                txtProdutoEmbalagemGradeBaseVarios.AddSearchComplete(produtoEmbalagem, txtProdutoEmbalagemGradeBaseVarios_AddSearchComplete);

                GradeVO grade = new GradeVO();
                txtGradeVarios.SetDataColumn(() => grade);
                txtGradeVarios.DefaultTextControl = txtGradeVariosDescricao;
                txtGradeVarios.ConsultaUrl = "~/Cadastros/Grade/FrmCad_Grade.aspx";
                txtGradeVarios.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtGradeVarios.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // A client script is injected so that clearing the grade also clears the column
                // and line fields. Those two fields are filtered by the chosen grade, so values
                // left behind would belong to a grade no longer selected.
                ControlUtils.Call(txtGradeVarios.ClientID + ".afterClearEntity = function () { "
                    + txtGradeColunaVarios.ClientID + ".clearEntity(true); "
                    + txtGradeLinhaVarios.ClientID + ".clearEntity(true); }");

                GradeColunaVO gradeColuna = new GradeColunaVO();
                txtGradeColunaVarios.SetDataColumn(() => gradeColuna);
                txtGradeColunaVarios.DefaultTextControl = txtGradeColunaVariosDescricao;
                txtGradeColunaVarios.ConsultaUrl = "~/Cadastros/Grade/FrmCad_GradeColuna.aspx";
                txtGradeColunaVarios.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtGradeColunaVarios.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // The pre-filter value is computed in the browser from the grade field's
                // Entity.DefaultId, falling back to -1. With grade 7 chosen, the columns are
                // filtered on Grade.Id = 7; with no grade, the filter uses -1.
                txtGradeColunaVarios.AddPreFilter(() => gradeColuna.Grade.Id, -1, txtGradeVarios.ClientID + ".Entity.DefaultId || -1");

                GradeLinhaVO gradeLinha = new GradeLinhaVO();
                txtGradeLinhaVarios.SetDataColumn(() => gradeLinha);
                txtGradeLinhaVarios.DefaultTextControl = txtGradeLinhaVariosDescricao;
                txtGradeLinhaVarios.ConsultaUrl = "~/Cadastros/Grade/FrmCad_GradeLinha.aspx";
                txtGradeLinhaVarios.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtGradeLinhaVarios.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // The grade line field uses the same browser-side grade filter as the column
                // field, with the same -1 fallback.
                txtGradeLinhaVarios.AddPreFilter(() => gradeLinha.Grade.Id, -1, txtGradeVarios.ClientID + ".Entity.DefaultId || -1");

                btnProdutoGrade.DirectClick += btnProdutoGrade_Click;
                btnConfirmarGrade.DirectEvents.Click.Event += btnConfirmarGrade_Click;

                // The calreLia handler is attached on every request, but only for companies that
                // have the module. The matching button is hidden on the first load further down
                // when the module is absent.
                if (ModuloBusiness.HasModuloCalreLia(empresaLogada))
                {
                    btnCalreLiaSaneamento.DirectEvents.Click.Event += btnCalreLiaSaneamento_Click;
                }

                // Everything below runs only on the initial render, so settings put on the
                // rendered controls and their client scripts are not applied again on postbacks.
                if (!IsPostBack)
                {
                    // The option to leave the invoice out of stock is shown only when the company
                    // preference allows the choice; otherwise the checkbox keeps its markup state.
                    if (PreferenciaEmpresaEFDBusiness.IsEscolherNotaFiscalContabilizaEstoque(empresaLogada))
                    {
                        chkNaoContabilizaEstoque.Hidden = false;
                    }

                    // The grade button stays visible only for companies with the "Confeccoes"
                    // module.
                    if (!ModuloBusiness.HasModulo(empresaLogada, "Confeccoes"))
                    {
                        btnProdutoGrade.Visible = false;
                    }

                    // These are client-side wiring: cancel hides the grade window, and confirm
                    // sends the grade data and the grid's IsCadastroNovo flag, both computed in
                    // the browser as raw expressions.
                    btnCancelarGrade.Listeners.Click.Handler += windowGrade.ClientID + ".hide();";
                    btnConfirmarGrade.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("data", "getGradeData(" + gridGrade.ClientID + ")", ParameterMode.Raw));
                    btnConfirmarGrade.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("isCadastroNovo", gridGrade.ClientID + ".IsCadastroNovo", ParameterMode.Raw));

                    if (!ModuloBusiness.HasModuloCalreLia(empresaLogada))
                    {
                        btnCalreLiaSaneamento.Visible = false;
                    }

                    ExtHelper.SetStyle(fsValoresFaturamento, "marginLeft", "35px");
                    ExtHelper.SetStyle(fsValoresFaturamento, "marginTop", "10px");

                    // The ST modality and freight modality combos are filled from their enums.
                    cmbModalidadeSt.FillFromEnum<ModalidadeSt>();
                    cmbModalidadeFrete.FillFromEnum<ModalidadeFreteEnum>();

                    btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

                    // Completion scripts run in the browser after each direct event ends. Include
                    // focuses the packaging field. Edit and double-click show the product window
                    // and focus only when the grid has a selection, and do nothing otherwise.
                    // Detail shows the window without moving focus.
                    menuIncluirProduto.DirectEvents.Click.Complete = ExtHelper.SetFocus(txtProdutoEmbalagem);
                    menuEditarProduto.DirectEvents.Click.Complete = ExtHelper.GridIfHasSelectionElse(gridProdutos.ClientID,
                        ExtHelper.Show(windowProduto) + ExtHelper.SetFocus(txtProdutoEmbalagem), "");
                    gridProdutos.DirectEvents.CellDblClick.Complete = ExtHelper.GridIfHasSelectionElse(gridProdutos.ClientID,
                        ExtHelper.Show(windowProduto) + ExtHelper.SetFocus(txtProdutoEmbalagem), "");
                    menuDetalharProduto.DirectEvents.Click.Complete = ExtHelper.GridIfHasSelectionElse(gridProdutos.ClientID,
                        ExtHelper.Show(windowProduto), "");

                    // An invoice is loaded only when the decrypted key is non-empty.
                    // RenderNotaFiscal comes after LoadNotaFiscal so that it shows the loaded
                    // invoice.
                    if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
                    {
                        LoadNotaFiscal(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));
                        RenderNotaFiscal();

                        // Opening for edit reopens the invoice. Its state becomes Incompleta and
                        // its stock confirmation is cleared. SaveSingleOperation is given only
                        // these two properties, so these are the only columns this save is asked
                        // to write.
                        if (OperacaoTipo == OperacaoTipoEnum.Editar)
                        {
                            NotaFiscalFornecedorVO notaFiscalFornecedor = NotaFiscalFornecedor;
                            notaFiscalFornecedor.Estado = NotaFiscalFornecedorEstado.Incompleta;
                            notaFiscalFornecedor.IsEstoqueConfirmado = false;
                            EntityUtils.SaveSingleOperation(notaFiscalFornecedor,
                                () => notaFiscalFornecedor.Estado,
                                () => notaFiscalFornecedor.IsEstoqueConfirmado);

                            // The items are found by the invoice's natural key (company, supplier,
                            // model, series and number), not by its Id. Only each item's
                            // ProdutoEmbalagem.Id is requested, since that is all the stock
                            // recalculation below needs.
                            NotaFiscalFornecedorItemVO notaFiscalFornecedorItemVO = new NotaFiscalFornecedorItemVO();
                            IList<NotaFiscalFornecedorItemVO> itens = EntityUtils.GetAll<NotaFiscalFornecedorItemVO>(notaFiscalFornecedorItemVO,
                                ExpressionList.New(() => notaFiscalFornecedorItemVO.ProdutoEmbalagem.Id),
                                DetachedCriteria.New(() => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedor.Empresa.Id,
                                                     () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedor.Pessoa.Id,
                                                     () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedor.Modelo.Id,
                                                     () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Serie == notaFiscalFornecedor.Serie,
                                                     () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero));

                            // Stock is recalculated for the invoice's operation, limited to
                            // supplier NF-e entries, with no CFOP, starting at the entry date.
                            // Packaging ids are made distinct first; for example, items on
                            // packagings 10, 10 and 12 recalculate 10 and 12 once each.
                            EstoqueBusiness.ExecuteProcedureCalcularEstoque(notaFiscalFornecedor.Empresa,
                                notaFiscalFornecedor.Operacao.Id,
                                itens.Select(x => x.ProdutoEmbalagem.Id).Distinct(),
                                new TipoOperacaoEstoqueEnum[] { TipoOperacaoEstoqueEnum.EntradaFornecedorNFe },
                                (EfdCfopVO)null,
                                notaFiscalFornecedor.DataLancamento,
                                null);
                        }
                    }
                    else
                    {
                        // With no invoice key, the panels start disabled.
                        EnablePanels(false);
                    }

                    // Detail mode blocks editing whether or not an invoice was loaded, and it
                    // comes after the load so the loaded values are shown read-only.
                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        BlockEdit(true);
                    }

                    #region NotaFiscalFornecedor - Variáveis Locais

                    UsuarioVO usuarioPagina = PageUtils.GetUsuarioLogado(this.Page);

                    UsuarioAcessoMenuVO usuarioAcessoMenuProduto = new UsuarioAcessoMenuVO();
                    // Looks for the first access record with menu id 111 and granted permission.
                    // Its criteria are only these two conditions, and FirstOrDefault gives null
                    // when none exists.
                    usuarioAcessoMenuProduto = EntityUtils.GetAll<UsuarioAcessoMenuVO>(usuarioAcessoMenuProduto, 
                        ExpressionList.New(() => usuarioAcessoMenuProduto.Menu.Id),
                        DetachedCriteria.New(() => usuarioAcessoMenuProduto.Menu.Id == 111, 
                                             () => usuarioAcessoMenuProduto.Permissao == true)).FirstOrDefault();

                    if (usuarioAcessoMenuProduto != null)
                    {
                        // A probe config is built with the page user and the "CadastroIncluir"
                        // parameter, and its PrimaryKey is then used to look up the stored config
                        // in the repository.
                        UsuarioParametroConfigVO usuarioParametroConfigVO = new UsuarioParametroConfigVO();
                        usuarioParametroConfigVO.Usuario = usuarioPagina;
                        usuarioParametroConfigVO.UsuarioParametro = Repository.UsuarioParametros["CadastroIncluir"];

                        if (Repository.UsuarioParametroConfigs.ContainsKey(usuarioParametroConfigVO.PrimaryKey))
                        {
                            usuarioParametroConfigVO = Repository.UsuarioParametroConfigs[usuarioParametroConfigVO.PrimaryKey];
                            // The shortcut for including a new product is hidden only when a
                            // stored config exists and its value is false. With no stored config,
                            // or no access record, the shortcut stays visible.
                            if (!usuarioParametroConfigVO.Value.ToBoolean())
                            {
                                this.menuAtalhoIncluirNovoProduto.Visible = false;
                            }
                        }
                    }
                    #endregion
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
