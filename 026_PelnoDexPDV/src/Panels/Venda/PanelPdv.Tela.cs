using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using OpenAC.Net.TEF;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Utils;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Forms.Seguranca;
using PdvControlExtension = PelnoDex.PDV.Extensions.PdvControlExtension;


namespace PelnoDex.PDV.Panels.Venda
{
    /// <summary>
    /// Painel principal do ponto de venda (PDV). Gerencia o fluxo de uma venda:
    /// entrada de itens, seleção de vendedor, tabelas de preço e mensagens na tela.
    /// </summary>
    public sealed partial class PanelPdv : PanelGenericoVenda
    {
        #region Métodos Privados

        #region Vendedor
        /// <summary>
        /// Abre o diálogo para identificar o vendedor associado à venda atual.
        /// </summary>
        private void IdentificarVendedor()
        {
            if (!ContemAbertura)
            {
                return;
            }

            if (Venda is null)
            {
                ShowWarning(MethodInfo.GetCurrentMethod(), "Venda inválida ou não iniciada.");
                return;
            }

            if (IsPreVenda())
            {
                var descricaoVenda = VendaTipoEnum.PreVenda.Description();
                if (!AppConfig.PreVenda.IsPermiteAlterarVendedor)
                {
                    ShowWarning(MethodInfo.GetCurrentMethod(), "Não é permitido identificar vendedor na " + descricaoVenda + ".");
                    return;
                }
                else if (AppConfig.PreVenda.IsRequerSenhaSupervisorAoAlterarVendedor)
                {
                    if (!FrmAutenticaPessoa.AutenticarSupervisor(descricaoVenda, "Identificação de Vendedor da " + descricaoVenda))
                    {
                        return;
                    }
                }
            }
            else if (IsVendaPadrao() && !AppConfig.Venda.IsPermiteAlterarVendedor)
            {
                ShowWarning(MethodInfo.GetCurrentMethod(), "Não é permitido identificar vendedor da venda.");
                return;
            }

            VendaHelper.SelecionarVendedor(Venda, ShowToastSucess);
        }
        #endregion

        #region Venda Itens
        /// <summary>
        /// Converte os itens de uma venda existente em uma lista de argumentos de venda,
        /// validando o cadastro de cada produto e o cálculo de preços.
        /// </summary>
        /// <param name="itens">Itens da venda a serem convertidos.</param>
        /// <returns>Lista de <see cref="VendeItemArgs"/> pronta para reimportar a venda no grid.</returns>
        /// <exception cref="InvalidOperationException">
        /// Lançada quando o produto não está na tabela de preços ativa, é serviço ou combustível.
        /// </exception>
        private IList<VendeItemArgs> GetVendeItemArgsListVendaItens(IList<VendaItemVO> itens)
        {
            // The array is sized to the source list and filled by index, so its order matches the
            // imported sale. An empty list yields an empty array and nothing is added to the grid.
            VendeItemArgs[] vendaItens = new VendeItemArgs[itens.Count];

            for (int i = 0; i < itens.Count; i++)
            {
                VendaItemVO vendaItem = itens[i];

                try
                {
                    // A missing product on the item is turned into an InvalidOperationException
                    // whose message points to the product registry, with the original exception
                    // kept as the inner one.
                    vendaItem.FieldIsNullOrEmptyException(entity => entity.Produto);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(GetMsgResourceOf(vendaItem, "Verifique o cadastro no Sistema Gestor.", ex), ex);
                }

                // The product is looked up within the active price table, so an item whose product
                // is not in that table gives null and fails the import.
                ProdutoVW produto = ProdutoBusiness.GetProdutoByCodigo(vendaItem.Produto.Id, TabelaPrecoId);
                if (produto is null)
                {
                    throw new InvalidOperationException(GetMsgResourceOf(vendaItem, string.Format("Produto '{0}' ({1}) não pertence à tabela de preço '{2}'.", vendaItem.Produto.Id, vendaItem.Descricao, TabelaPrecoId), null));
                }

                if (produto.IsServico)
                {
                    throw new InvalidOperationException(GetMsgResourceOf(vendaItem, string.Format("Produto '{0}' ({1}) é serviço, não é permitido essa operação de venda.", vendaItem.Produto.Id, vendaItem.Descricao), null));
                }

                if (produto.IsCombustivel)
                {
                    throw new InvalidOperationException(GetMsgResourceOf(vendaItem, string.Format("Produto '{0}' ({1}) é combustível, não é permitido essa operação de venda.", vendaItem.Produto.Id, vendaItem.Descricao), null));
                }

                // A failed quantity check stops the whole import with an empty array rather than
                // skipping the item. Items already checked are discarded and nothing reaches the
                // grid.
                if (!ChecarSePodeVenderQuantidade(produto, vendaItem.Quantidade, vendaItem.Preco, vendaItem.PrecoTotal))
                {
                    return new VendeItemArgs[0];
                }

                // A failed stock check is handled the same way as the quantity check: the import
                // ends with an empty result and no exception.
                if (!ChecarSePodeVenderComEstoqueInsuficiente(produto, vendaItem.Quantidade, vendaItem.PrecoTotal))
                {
                    return new VendeItemArgs[0];
                }

                // Quantity and unit price come from the imported item, while the unit comes from
                // the product record found in the current price table.
                vendaItens[i] = new VendeItemArgs
                {
                    Produto = produto,
                    CodigoOuEan = vendaItem.Ean,
                    Descricao = vendaItem.Descricao,
                    Unidade = produto.Unidade,
                    Quantidade = vendaItem.Quantidade,
                    Preco = vendaItem.Preco,
                };
            }

            return vendaItens;
        }

        /// <summary>
        /// Importa os itens de uma venda existente e exibe no grid.
        /// </summary>
        /// <param name="vendaId">Identificador da venda a importar.</param>
        private void ImportarVenda(double vendaId)
        {
            // The import runs on a worker, and the completion callback handles cancellation,
            // faults and the screen state afterwards.
            RunWorker(() => ImportarVendaTask(vendaId), ImportarVendaTaskCompleted);
        }

        /// <summary>
        /// Lógica assíncrona de importação de venda. Executada em background
        /// para não travar a interface.
        /// </summary>
        /// <param name="vendaId">Identificador da venda a importar.</param>
        private void ImportarVendaTask(double vendaId)
        {
            // A sale is started before any items are read, so the imported items have a sale to be
            // added to.
            IniciarVendaSeEstiverLivre();

            // The finally block turns data entry back on and shows the grid again even when the
            // lookup or validation throws. The exception still goes on to the completion callback.
            try
            {
                MostrarMensagemCarregandoAguarde();
                DesativarEntradaDeDados();
                EsconderGridCupom();

                IList<VendaItemVO> itens = VendaBusiness.GetVendaItensPorVendaId(vendaId);
                IList<VendeItemArgs> args = GetVendeItemArgsListVendaItens(itens);

                // The second argument is true for this import path. It is the only call shown that
                // adds the converted items.
                IncluirVendaItemMostrarNoGridMostrarNaTela(args, true);
            }
            finally
            {
                AtivarEntradaDeDados();
                MostrarGridCupom();
            }
        }

        /// <summary>
        /// Callback executado após a conclusão da operação assíncrona de importação de venda.
        /// </summary>
        /// <param name="tcs">Resultado da tarefa contendo exceções, se houver.</param>
        private void ImportarVendaTaskCompleted(TaskCompletionResult tcs)
        {
            try
            {
                // The loader is hidden before the cancel check, so a cancelled import does not
                // leave it on screen.
                HideLoader();
                if (tcs.IsCanceled) { return; }
                // On a fault the current operation is cancelled and focus is restored before the
                // error is shown. Execution then goes on to the free-state check below.
                if (tcs.IsFaulted)
                {
                    CancelarOperacao();
                    SetFocus();
                    TratarExcecao(tcs.Exception, true);
                }
                // The idle message and the document series are shown only when the sale ended up
                // free. A failed import that leaves no sale in progress also lands here.
                if (AcbrEcfExtension.IsEstadoLivre(EstadoVenda))
                {
                    MostrarMensagemCaixaLivreNaTela();
                    MostrarEstadoVendaAtualNaTela();
                }
            }
            catch (Exception ex)
            {
                // Errors raised while updating the screen here are passed to the same handler
                // instead of escaping the callback.
                TratarExcecao(ex, true);
            }
        }
        #endregion

        #region Consumidor
        /// <summary>
        /// Verifica se o sistema deve exibir o formulário de identificação do consumidor
        /// antes de emitir o cupom fiscal, com base no limite de valor configurado.
        /// </summary>
        /// <returns><c>true</c> se a solicitação de identificação deve ser feita.</returns>
        private bool IsSolicitarIdentificacaoConsumidorQuandoAtingirLimiteMax()
        {
            // All three conditions must hold. A non-fiscal setup, or a limit of zero or less,
            // never asks for consumer identification whatever the flag says.
            return !AppConfig.Ambiente.IsNaoFiscal
                && LimiteMaxSemIdentificacao > 0
                && AppConfig.Nfce.IsSolicitarIdentificacaoConsumidorQuandoAtingirLimiteMax;
        }
        #endregion

        #region Mostrar Mensagem na Tela
        /// <summary>
        /// Exibe na tela a mensagem de caixa livre (ou encerrado), ou o estado de venda atual
        /// caso haja uma venda em andamento ou em modo especial (intervenção/inoperante).
        /// </summary>
        private void MostrarMensagemCaixaLivreNaTela()
        {
            try
            {
                // Intervention mode leaves the message as it is. The intervention text is shown by
                // its own method.
                if (AppConfig.Ambiente.IsModoIntervencao)
                {
                    return;
                }

                // Inoperative mode hands control to the main form instead of writing a message
                // here.
                if (AppConfig.Ambiente.IsModoInoperante)
                {
                    FrmMain.AtivarModoInoperante();
                    return;
                }

                // A sale or payment in progress shows the sale message instead of the idle text.
                if (!EstadoVenda.IsEstadoLivre())
                {
                    MostrarMensagemEstadoVendaNaTela();
                    return;
                }

                // The idle text depends on whether the register has an opening: "Caixa Livre" when
                // it does, "Caixa Encerrado" when it does not.
                MostrarMensagemNaTela(ContemAbertura ? "Caixa Livre" : "Caixa Encerrado");
            }
            catch
            {
                // Any failure while reading the state falls back to the sale-state message, so the
                // method itself does not throw from the try block.
                MostrarMensagemEstadoVendaNaTela();
            }
        }

        /// <summary>
        /// Exibe a mensagem de modo inoperante na tela e desativa a entrada de dados.
        /// </summary>
        internal void MostrarMensagemModoInoperante()
        {
            string msg = AppConfig.Ambiente.ModoInoperanteMotivo;

            // An empty configured reason falls back to a fixed default text.
            if (msg.IsEmpty())
            {
                msg = "Modo Inoperante";
            }

            MostrarMensagemNaTela(msg);
            // Data entry is disabled after the message is shown, so the cashier can't key items
            // while the register is inoperative.
            DesativarEntradaDeDados();
        }

        /// <summary>
        /// Exibe a mensagem de modo intervenção na tela e desativa a entrada de dados.
        /// </summary>
        private void MostrarMensagemModoIntervencao()
        {
            MostrarMensagemNaTela("Modo Intervenção");
            DesativarEntradaDeDados();
        }
        #endregion

        #region Mostrar Subtotal na Tela
        /// <summary>
        /// Atualiza os totais de quantidade de itens e valor total da venda atual.
        /// </summary>
        internal void AtualizarSubTotalVenda()
        {
            AtualizarSubTotalVenda(Venda);
        }

        /// <summary>
        /// Atualiza os totais de quantidade de itens e valor total da venda informada
        /// e exibe o subtotal na interface.
        /// </summary>
        /// <param name="venda">Venda cujo subtotal será atualizado.</param>
        private void AtualizarSubTotalVenda(VendaVO venda)
        {
            var subtotalVenda = VendaBusiness.GetVendaTotaisResult(venda);
            // No totals result means the on-screen subtotal is left unchanged rather than being
            // cleared.
            if (subtotalVenda.HasValue)
            {
                MostrarSubTotalVendaNaTela(subtotalVenda.Value);
            }
        }
        #endregion

        #region Carregar Controles Nos Painéis
        /// <summary>
        /// Carrega um controle no painel de itens da venda, removendo os controles atuais e adicionando o novo.
        /// Utiliza o método PostCallback para garantir que a manipulação da UI seja feita no thread principal.
        /// </summary>
        /// <param name="control">Controle que será adicionado no painel de itens da venda.</param>
        internal void CarregarControleNoPnlCupom(Control control)
        {
            // If the control is already in the panel, nothing is done, so the panel is not cleared
            // and refilled with the same control.
            if (pnlCupom.Controls.Contains(control))
            {
                return;
            }

            // The clear and add are posted to the panel's UI thread. The Contains check above runs
            // on the calling thread before that post.
            pnlCupom.PostCallback(pContainer =>
            {
                pContainer.Controls.Clear();
                pContainer.Controls.Add(control);
            });
        }
        #endregion

        #region Atribuir Valores Nos Objetos
        /// <summary>
        /// Atribui os valores padrões do panel de itens da venda, ou seja, limpar a tela.
        /// </summary>
        private void AtribuirValoresPadroesPanelItem()
        {
            AtribuirValoresPadroesPanelItem(false);
        }

        /// <summary>
        /// Atribui os valores padrões do panel do item, se solicitado também zera os totais da tela.
        /// </summary>
        /// <param name="isZerarTotal">Indica se é para zerar os totais do item na tela.</param>
        private void AtribuirValoresPadroesPanelItem(bool isZerarTotal)
        {
            // The code box, description and quantity are cleared first. Quantity goes back to 1,
            // and the item total is zeroed only when asked.
            LimparCodigoNaTela();
            LimparDescricaoNaTela();
            LimparQuantidadeNaTela();
            ZerarTotalItemNaTela(isZerarTotal);
            MostrarMensagemEstadoVendaNaTela();
        }

        #region Atribuir Grid Em Cupom
        /// <summary>
        /// Atribui o grid no panel de cupom.
        /// </summary>
        internal void CarregarGridCupom()
        {
            CarregarControleNoPnlCupom(gridCupom);
        }
        #endregion
        #endregion

        #region Mostrar Imagem ou Controle no Cupom
        /// <summary>
        /// Carrega a logomarca do estabelecimento no picturebox do painel do cupom.
        /// </summary>
        private void CarregarMostrarLogoMarcaEstabelecimento()
        {
            try
            {
                // Utiliza o diretorio de trabalho do processo.
                string diretorio = Path.Combine(Directory.GetCurrentDirectory(), "Imagens");

                if (!Directory.Exists(diretorio))
                    return;

                // Busca qualquer arquivo cujo nome comece com ImgLogoCliente.
                string[] arquivos = Directory.GetFiles(diretorio, "ImgLogoCliente.*");

                if (arquivos.Length == 0)
                    return;

                // Image.FromFile keeps the file open while the image is in use. The same image is
                // kept in imgLogMarca as the fallback for product images.
                imgLogMarca = Image.FromFile(arquivos[0]);
                imgLogoEstabelecimento.Image = imgLogMarca;
            }
            catch (Exception ex)
            {
                // A missing or unreadable logo is only logged, and the screen keeps running
                // without it.
                GravarLogTask(ex, "Falha ao carregar logomarca do estabelecimento.", SistemaLogTipoEnum.Erro);
            }
        }

        /// <summary>
        /// Carrega o painel de consulta de produtos Touch Screen se não tiver carregado, e exibi-lo ou ocultá-lo a partir da preferência do usuário.
        /// </summary>
        private void CarregarMostrarPnlConsultaProdutoTouchScreen()
        {
            try
            {
                // Two gates apply: the feature must be available, and the user's saved preference
                // must be true. The preference defaults to false when it is not stored.
                if (!IsMostrarConsultaTouchScreen)
                    return;

                if (!AppConfig.FormPreferences.ReadValue(this, MOSTRAR_CONSULTA_TOUCH_SCREEN_SECTION, false))
                    return;

                CarregarPnlConsultaProdutoTouchScreen();
            }
            catch (Exception ex)
            {
                GravarLogTask(ex, "Falha ao carregar Consulta de Produtos Touch Screen.", SistemaLogTipoEnum.Erro);
            }
        }

        /// <summary>
        /// Mostra o item no grid de venda, informando os parâmetros necessários.
        /// </summary>
        private void MostrarItemVendidoNoGrid(int? item, string codigo, string descricao, string unidade, decimal quantidade, decimal precoUnitario, decimal descontoValor, decimal precoTotal, ComandaVO comanda, VendedorVO vendedor, DateTime? dataHora, bool isPromocaoAtiva)
        {
            // BeginInvoke returns without waiting, so the grid row may appear after this method
            // returns.
            gridCupom.BeginInvoke(grid => grid.VenderItem(item, codigo, descricao, unidade, quantidade, precoUnitario, descontoValor, precoTotal, comanda, vendedor, dataHora, isPromocaoAtiva));
        }
        #region Mostrar Item Cancelado no Grid
        /// <summary>
        /// Mostra o item cancelado no grid de venda, informando os parâmetros necessários.
        /// </summary>
        private void MostrarItemCanceladoNoGrid(int item)
        {
            gridCupom.BeginInvoke(grid => grid.CancelarItem(item));
        }
        #endregion

        #region Mostrar Item Mudança de Valor no Grid
        /// <summary>
        /// Mostra o item no grid de venda, informando os parâmetros necessários.
        /// </summary>
        private void AtualizarItemVendidoNoGrid(int item, decimal quantidade, decimal precoUnitario, decimal descontoValor, decimal precoTotal)
        {
            gridCupom.BeginInvoke(grid => grid.AtualizarValoresItem(item, quantidade, precoUnitario, descontoValor, precoTotal));
        }

        /// <summary>
        /// Mostra a última descrição de produto no grid de venda ou utilizada na tela do pdv.
        /// </summary>
        private void MostrarUltimaDescricaoProdutoNaTela()
        {
            MostrarDescricaoNaTela(gridCupom.UltimaDescricao);
        }
        #endregion
        #endregion

        #region Mostrar Mensagens na Tela
        /// <summary>
        /// Mostra o caixa (registradora) na tela.
        /// </summary>
        internal void MostrarRegistradoraNaTela(string text)
        {
            lblRegistradora.PostCallback(label => label.Text = "Caixa: " + text.StrMax(20));
        }

        /// <summary>
        /// Mostra o texto vazio no estado da venda na tela.
        /// </summary>
        private void MostrarEstadoVendaVazioNaTela()
        {
            MostrarEstadoVendaNaTela(string.Empty);
        }

        /// <summary>
        /// Mostra o texto do estado da venda na tela.
        /// </summary>
        /// <param name="text">Texto do estado de venda.</param>
        private void MostrarEstadoVendaNaTela(string text)
        {
            lblEstadoVenda.PostCallback(label => label.Text = text);
        }

        /// <summary>
        /// Mostra na tela o modelo do documento fiscal e a série da venda atual,
        /// indicando o ambiente de homologação quando configurado.
        /// </summary>
        private void MostrarEstadoVendaAtualNaTela()
        {
            if (!AppConfig.Ambiente.IsModoIntervencao && !AppConfig.Ambiente.IsModoInoperante && !AppConfig.Ambiente.IsNaoFiscal)
            {
                var venda = Venda;
                // With no sale or no model on the sale, the model defaults to NFC-e. With no
                // series on the sale, the configured NFC-e series is used.
                var modeloDocumento = string.IsNullOrEmpty(venda?.Modelo) ? ModeloDocumento.NFCe : NFeHelper.GetModeloDocumento(venda);
                var docStr = string.IsNullOrEmpty(venda?.Serie) ? AppConfig.Nfce.Serie : venda.Serie;
                // PadLeftZero(3) pads the series to three digits, for example series "1" shows as
                // "Série 001".
                var msg = modeloDocumento.Description() + " Série " + docStr.PadLeftZero(3);

                // se o ambiente da configuração for Homologacao, exibe o ambiente de teste junto com o estado da venda.
                if (AppConfig.Nfce.AmbienteNFe == TipoAmbiente.Homologacao)
                {
                    msg = "(" + TipoAmbiente.Homologacao.Description() + ") " + msg;
                }
                MostrarEstadoVendaNaTela(msg);
            }
            else
            {
                // In intervention, inoperative or non-fiscal mode the document line is blank.
                MostrarEstadoVendaNaTela(string.Empty);
            }
        }

        /// <summary>
        /// Mostra a imagem do produto na tela numa tarefa assincrona.
        /// </summary>
        private void MostrarImagemProdutoNaTelaTask(ProdutoVW produto)
        {
            TaskUtils.StartNew(() => MostrarImagemProdutoNaTela(produto));
        }

        /// <summary>
        /// Mostra a imagem do produto na tela caso o produto e a imagem existam.
        /// </summary>
        /// <param name="produto">Produto do qual a imagem será exibida.</param>
        private void MostrarImagemProdutoNaTela(ProdutoVW produto)
        {
            // While items are still queued for sale, the logo is shown instead of loading each
            // product's image.
            if (produto is null || ContemVendeItemQueue())
            {
                MostrarLogoMarcaEstabelecimentoNaTela();
                return;
            }

            // The panel is refreshed before the image is loaded, so it repaints first.
            pnlPDV.PostCallback(control => control.Update());

            try
            {
                CarregarImagemProdutoNaTela(produto);
            }
            catch
            {
                // Any failure while loading the image falls back to the store logo.
                MostrarLogoMarcaEstabelecimentoNaTela();
            }
        }

        /// <summary>
        /// Mostra na tela apenas a quantidade do item, limpando a descrição e os preços.
        /// </summary>
        private void MostrarApenasQuantidadeItemNaTela(decimal quantidade)
        {
            MostrarItemVendidoNaTela(string.Empty, quantidade, 0, 0, 0);
        }

        /// <summary>
        /// Mostra item vendido na tela: descrição, quantidade, preço unitário e preço total com desconto.
        /// </summary>
        private void MostrarItemVendidoNaTela(string descricao, decimal quantidade, decimal precoUnitario, decimal descontoValor, decimal precoTotal)
        {
            MostrarDescricaoNaTela(descricao);
            MostrarQuantidadeNaTela(quantidade);
            MostrarPrecoUnitarioNaTela(precoUnitario);
            // The total on screen is net of discount. For example, a total of 10.00 with a 1.50
            // discount shows 8.50.
            MostrarPrecoTotalNaTela(precoTotal - descontoValor);
        }

        /// <summary>
        /// Mostra a imagem da logomarca do estabelecimento na tela.
        /// </summary>
        private void MostrarLogoMarcaEstabelecimentoNaTela()
        {
            MostrarLogoMarcaEstabelecimentoNaTela(null);
        }

        /// <summary>
        /// Mostra a imagem informada na tela ou, quando nula, a logomarca do estabelecimento.
        /// </summary>
        private void MostrarLogoMarcaEstabelecimentoNaTela(Image image)
        {
            image = image ?? imgLogMarca;

            // When there is neither an image nor a loaded logo, the picture box is left as it is.
            if (image != null)
            {
                try
                {
                    imgLogoEstabelecimento.PostCallback(pPictureBox =>
                    {
                        pPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
                        pPictureBox.Image = image;
                    });
                }
                catch (Exception ex)
                {
                    GravarLogTask(ex, SistemaLogTipoEnum.Erro);
                }
            }
        }

        /// <summary>
        /// Mostra a mensagem do estado de venda que deve ser exibida na tela, de acordo com o estado de venda atual.
        /// </summary>
        private void MostrarMensagemEstadoVendaNaTela()
        {
            if (EstadoVenda.IsEstadoVendaOuPagamento())
            {
                // During a sale or payment the message shows the identified consumer's name or
                // CPF. In any other state it is blank.
                string nomeDocumentos = VendaBusiness.GetConsumidorIdentificadoNomeOuCpf(Venda, ClienteConsumidorId);
                string mensagem = string.Format("Venda [{0}]", nomeDocumentos);
                MostrarMensagemNaTela(mensagem);
            }
            else
            {
                MostrarMensagemNaTela(string.Empty);
            }
        }

        /// <summary>
        /// Mostra a mensagem informada na tela com o texto da cor padrão gravada nas configurações do sistema.
        /// </summary>
        /// <param name="text">Texto que vai ser exibido ao lado da marca e do logotipo do estado, na tela do caixa.</param>
        internal void MostrarMensagemNaTela(string text)
        {
            MostrarMensagemNaTela(text, mensagemForeColor);
        }

        /// <summary>
        /// Mostra a mensagem informada na tela com a cor informada.
        /// </summary>
        /// <param name="text">Texto que vai ser exibido ao lado da marca e do logotipo da tela do caixa.</param>
        /// <param name="color">Cor do texto que vai ser exibido na tela do caixa.</param>
        private void MostrarMensagemNaTela(string text, System.Drawing.Color color)
        {
            MostrarMensagemNaTela(text, color, GetLblMensagemFontSize(text));
        }

        /// <summary>
        /// Mostra a mensagem informada na tela com a cor informada, fonte e tamanho informados.
        /// </summary>
        /// <param name="text">Texto que vai ser exibido ao lado da marca e do logotipo do estado da tela do caixa.</param>
        /// <param name="color">Cor do texto que vai ser exibido na tela do caixa.</param>
        /// <param name="fontSize">Tamanho da fonte do texto que vai ser exibido na tela do caixa.</param>
        private void MostrarMensagemNaTela(string text, System.Drawing.Color color, float fontSize)
        {
            // A null text leaves the label unchanged, while an empty string clears it.
            if (text is null)
                return;

            lblMensagem.InvokeIfRequired(pLabel =>
            {
                pLabel.ForeColor = color;
                pLabel.Text = text;
                // A new Font is created each time so the size can change with the text length. The
                // name and style are kept from the current font.
                pLabel.Font = new System.Drawing.Font(pLabel.Font.Name, fontSize, pLabel.Font.Style);
            });
        }
        #endregion

        #region Limpar Dados Tela
        /// <summary>
        /// Remove o valor do label da descrição na tela.
        /// </summary>
        private void LimparDescricaoNaTela()
        {
            MostrarDescricaoNaTela(string.Empty);
        }
        /// <summary>
        /// Mostra o texto da descrição na tela com a cor principal do tema.
        /// </summary>
        /// <param name="descricao">Descrição que vai ser exibida na tela do caixa.</param>
        private void MostrarDescricaoNaTela(string descricao)
        {
            MostrarDescricaoNaTela(descricao, Tema.MainColor);
        }

        /// <summary>
        /// Mostra o texto da descrição na tela e de acordo com a cor parâmetrizada.
        /// </summary>
        /// <param name="descricao">Descrição que vai ser exibida na tela do caixa.</param>
        /// <param name="color">Cor do texto que vai ser exibido na tela do caixa.</param>
        private void MostrarDescricaoNaTela(string descricao, System.Drawing.Color color)
        {
            lblDescricao.BeginInvokeIfRequired(pLabel =>
            {
                pLabel.ForeColor = color;
                pLabel.Text = descricao;
            });
        }

        /// <summary>
        /// Limpa o código digitado na tela.
        /// </summary>
        private void LimparCodigoNaTela()
        {
            txtCodigo.Text = string.Empty;
        }

        /// <summary>
        /// Restaura a quantidade do próximo item para 1 e mostra na tela.
        /// </summary>
        private void LimparQuantidadeNaTela()
        {
            // The next item quantity goes back to 1 both in the field and on screen.
            InformarMostrarQuantidadeNaTela(1);
        }
        #endregion

        #region Quantidade do Item
        /// <summary>
        /// Informa a quantidade que vai ser vendida no próximo item.
        /// </summary>
        /// <param name="quantidade">Quantidade do valor que vai ser vendida no próximo item.</param>
        private void InformarQuantidade(decimal quantidade)
        {
            itemQuantidade = quantidade;
        }

        /// <summary>
        /// Informa a quantidade para a próxima venda de item e também mostra na tela.
        /// </summary>
        /// <param name="quantidade">Quantidade do item que será vendida.</param>
        private void InformarMostrarQuantidadeNaTela(decimal quantidade)
        {
            InformarQuantidade(quantidade);
            MostrarQuantidadeNaTela(quantidade);
        }

        /// <summary>
        /// Mostra o texto da quantidade na tela de forma dinâmica.
        /// </summary>
        /// <param name="quantidade">quantidade do pedido</param>
        private void MostrarQuantidadeNaTela(decimal quantidade)
        {
            // Quantities are shown with up to 3 decimals, so fractional quantities can be
            // displayed.
            lblQtde.PostCallback(control => control.Text = quantidade.FormatDoubleOrLong(3));
        }
        #endregion

        #region Preço Unitário
        /// <summary>
        /// Mostra o preço unitário na tela de forma dinâmica.
        /// </summary>
        /// <param name="precoUnitario">Preço unitário do produto.</param>
        private void MostrarPrecoUnitarioNaTela(decimal precoUnitario)
        {
            lblPrecoUnitario.PostCallback(control => control.Text = PdvFormatUtils.FormatPrecoUnitario(precoUnitario));
        }
        #endregion

        #region Preço Total
        /// <summary>
        /// Mostra o preço total na tela de forma dinâmica.
        /// </summary>
        /// <param name="precoTotal">Preço total do produto.</param>
        private void MostrarPrecoTotalNaTela(decimal precoTotal)
        {
            lblPrecoTotal.PostCallback(control => control.Text = Veltatec.Base.Utils.FormaterUtils.FormatDecimal(precoTotal));
        }
        #endregion

        #region Tabela Preço
        /// <summary>
        /// Carrega e exibe a tabela de preços padrão.
        /// </summary>
        private void CarregarMostrarTabelaPrecoPadrao()
        {
            CarregarMostrarTabelaPreco(null);
        }

        /// <summary>
        /// Retorna a mensagem adicionando a string " [Aguardando produto...]" para
        /// informar ao usuário que a tela está aguardando a próxima ação.
        /// </summary>
        /// <param name="msg">Mensagem a ser complementada.</param>
        /// <returns>Mensagem com o sufixo de aguardo.</returns>
        private string GetMsgAguardandoProduto(string msg)
        {
            return msg + " [Aguardando produto...]";
        }

        /// <summary>
        /// Carrega e exibe a tabela de preços informada.
        /// Quando a configuração de tabela de preços estiver desabilitada, ou em modo
        /// intervenção ou modo inoperante, limpa a exibição e ignora a seleção.
        /// </summary>
        /// <param name="tabelaPreco">Aplica a tabela de preço informada.</param>
        /// <returns><c>true</c> para quando a tabela for identificada.</returns>
        private bool CarregarMostrarTabelaPreco(TabelaPrecoVO tabelaPreco)
        {
            // The table is loaded into the configuration before the gates below are checked. Even
            // when display is disabled, the selection is still stored.
            AppConfig.Ambiente.CarregarTabelaPreco(tabelaPreco);

            // Quando a configuração de tabela de preços estiver desabilitada, ou em modo intervenção, ou modo inoperante, ignora a seleção.
            if (!AppConfig.Venda.IsHabilitaTabelaPreco || AppConfig.Ambiente.IsModoIntervencao || AppConfig.Ambiente.IsModoInoperante)
            {
                MostrarTabelaPrecoNaTela(string.Empty);
                return false;
            }

            if (TabelaPreco is null)
            {
                MostrarTabelaPrecoNaTela("Tabela Preços Padrão");
            }
            else
            {
                // A null DefaultText shows as empty rather than throwing.
                MostrarTabelaPrecoNaTela(TabelaPreco.DefaultText ?? "");
            }
            return true;
        }

        /// <summary>
        /// Aplicar e carregar e exibe a tabela de preços informada e recalcula os valores totais dos ítens e venda.
        /// </summary>
        /// <param name="venda">Venda que vai ter os ítens com preços na tabela recalculados.</param>
        /// <param name="tabelaPreco">Aplica a tabela de preço informada.</param>
        private void AplicarCarregarMostrarTabelaPreco(VendaVO venda, TabelaPrecoVO tabelaPreco)
        {
            AplicarCarregarMostrarTabelaPreco(venda, tabelaPreco, false);
        }

        /// <summary>
        /// Aplicar e carregar e exibe a tabela de preços informada e recalcula os valores totais dos ítens e venda.
        /// </summary>
        /// <param name="venda">Venda que vai ter os ítens com preços na tabela recalculados.</param>
        /// <param name="tabelaPreco">Aplica a tabela de preço informada.</param>
        private void AplicarCarregarMostrarTabelaPreco(VendaVO venda, TabelaPrecoVO tabelaPreco, bool isAplicarPrecoTabelaAutomaticamente)
        {
            // Existing payments on the current sale are removed before prices change, so totals
            // already paid are not kept against old prices.
            VendaHelper.ExcluirVendaPagamentos(Venda); //limpar toda vez que um item for adicionado ou trocar de tabela de preço.
            AplicarTabelasPrecos(venda, new[] { tabelaPreco }, isAplicarPrecoTabelaAutomaticamente, out _);

            if (CarregarMostrarTabelaPreco(tabelaPreco))
            {
                // tabelaPreco is used here without a null check. The default-table path goes
                // through CarregarMostrarTabelaPreco instead.
                ShowToastSucess(string.Format("Tabela de Preço '{0}' ({1}) selecionada com sucesso.", tabelaPreco.Id, tabelaPreco.DefaultText));
            }
        }

        /// <summary>
        /// Aplica as tabelas de preço aos itens da venda, considerando as regras de pagamento.
        /// </summary>
        /// <param name="venda">Venda que vai ter os ítens com preços na tabela recalculados.</param>
        /// <param name="tabelasPrecos">Lista de tabelas de preço informadas, para serem aplicadas na venda.</param>
        /// <param name="isAplicouPrecoTabela">Indica se foi aplicado o preço de tabela em algum item ou não.</param>
        internal void AplicarTabelasPrecos(VendaVO venda, IList<TabelaPrecoVO> tabelasPrecos, out bool isAplicouPrecoTabela)
        {
            // The internal overload always applies without asking the user.
            AplicarTabelasPrecos(venda, tabelasPrecos, true, out isAplicouPrecoTabela);
        }

        /// <summary>
        /// Aplica as tabelas de preço aos itens da venda, considerando as regras de pagamento.
        /// </summary>
        /// <param name="venda">Venda que vai ter os ítens com preços na tabela recalculados.</param>
        /// <param name="tabelasPrecos">Lista de tabelas de preço informadas, para serem aplicadas na venda.</param>
        /// <param name="isAplicarPrecoTabelaAutomaticamente">Indica se o preço de tabela deve ser aplicado automaticamente, sem perguntar o usuário.</param>
        /// <param name="isAplicouPrecoTabela">Indica se foi aplicado o preço de tabela em algum item ou não.</param>
        private void AplicarTabelasPrecos(VendaVO venda, IList<TabelaPrecoVO> tabelasPrecos, bool isAplicarPrecoTabelaAutomaticamente, out bool isAplicouPrecoTabela)
        {
            isAplicouPrecoTabela = false;
            
            isAplicouPrecoTabela = RunTaskWithoutLoader(() =>
            {
                bool isRecalculouEm = VendaHelper.AplicarPrecoCalculadoVendaItens(venda, tabelasPrecos,
                    (tabelaPreco, tableaPrecoIds) =>
                    {
                        // When the tables include one tied to a payment method that differs from
                        // the selected table, the price is applied automatically. That happens
                        // when the table has no plan or the sale has no payments yet. Otherwise
                        // the whole application is stopped with an exception.
                        if (TabelaPrecoBusines.ContemTabelaPrecoPorFormaPagamento(tableaPrecoIds, out var tabelaPrecoPorFormaPagamento, out var formaPagamento))
                        {
                            if (tabelaPreco.Id != tabelaPrecoPorFormaPagamento.Id)
                            {
                                if (!tabelaPreco.PlanoId.HasValue || !VendaBusiness.ContemVendaPagamento(venda))
                                {
                                    isAplicarPrecoTabelaAutomaticamente = true;
                                }
                                else
                                {
                                    throw new InvalidOperationException(VendaHelper.GetMsgVendaComTabelaPrecoExclusivaParaFormaPagamento(tabelaPrecoPorFormaPagamento, formaPagamento));
                                }
                            }
                        }
                    },
                    count =>
                    {
                        if (isAplicarPrecoTabelaAutomaticamente)
                        {
                            return true;
                        }

                        // The prompt text matches the item count: singular for one item and plural
                        // with the count for more.
                        string msg;
                        if (count == 1)
                        {
                            msg = "Deseja aplicar o preço de tabela no item contido na venda?";
                        }
                        else
                        {
                            msg = string.Format("Deseja aplicar os preços de tabela nos {0} itens contidos na venda?", count);
                        }

                        // The lambda returns true only when the answer is Yes. That matches the
                        // automatic path, which returns true to apply.
                        return FrmMain.InvokeIfRequired(form => PMessageBox.Show(form, msg, "Tabela de Preços", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
                    });

                if (isRecalculouEm)
                {
                    // The sale on screen is refreshed only when at least one item's price was
                    // recalculated.
                    AtualizarVendaNaTela(venda);
                }

                return isRecalculouEm;
            });

            // After any price was applied, the pending operation is cancelled.
            if (isAplicouPrecoTabela)
            {
                CancelarOperacao();
            }
        }
        #endregion
        #endregion
    }
}
