<%@ Page Title="" Language="C#" MasterPageFile="~/Gui/Master/WMLimpa.Master" CodeBehind="FrmEtiqueta.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Estoque.FrmEtiqueta" %>

<%@ Import Namespace="PelnoDex.Web.UI.Entity.Controls.Grids.Columns" %>
<%@ Import Namespace="PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments" %>
<%@ Import Namespace="PelnoDex.Web.UI.Entity.Controls.Utils" %>
<%@ Import Namespace="Veltatec.Data.Utils" %>
<%@ Import Namespace="PelnoDex.Web.UI.Entity.Extensions" %>
<%@ Import Namespace="PelnoDex.Web.UI.Entity.Utils" %>
<%@ Import Namespace="PelnoDex.Web.Gui.Master.Pages" %>
<%@ Import Namespace="PelnoDex.Web.Util" %>
<%@ Import Namespace="PelnoDex.Web.UI.Utils" %>

<%@ Register Assembly="PelnoDex.Web" Namespace="PelnoDex.Web.UI.Rendering" TagPrefix="cc2" %>

<%@ Register Assembly="PelnoDex" Namespace="PelnoDex.Web.UI.Entity.Controls.Grids" TagPrefix="uc5" %>

<asp:Content ID="Content1" ContentPlaceHolderID="ContentArea" runat="server">
    <ext:Viewport ID="Viewport1" runat="server">
        <Items>
            <uc1:PPanel ID="PPanel2" Cls="Topo" runat="server" Html="&nbsp;" Height="10" />
            <ext:Toolbar ID="Toolbar1" runat="server">
                <Items>
                    <uc1:PButton ID="btnVoltar" Cls="iconVoltar64" ToolTip="Voltar" ToolTipType="Title" runat="server" FormID="frmVoltar_Vendas" ActionComplete="Acao_Voltar" />
                </Items>
            </ext:Toolbar>

            <ext:ColumnLayout ID="ColumnLayout1" runat="server">
                <Columns>
                    <ext:LayoutColumn ColumnWidth="0.4">
                        <uc1:PPanel ID="PPanel3" Layout="FormLayout" DefaultAnchor="100%" LabelWidth="100" Border="false" PaddedX="10" PaddedY="5" MinWidth="400" runat="server">
                            <Items>
                                <uc1:PHidden ID="gridEtiquetasProdutoHiddenPreFilters" runat="server" />
                                <ext:CompositeField ID="CompositeField1" runat="server">
                                    <Items>
                                        <uc1:PEntitySearchField ID="txtEtiqueta" FieldLabel="Etiqueta" Width="250" runat="server" />
                                        <uc1:PTextBox ID="txtEtiquetaDescricao" Width="200" ReadOnly="true" ShowLabel="false" runat="server" />
                                    </Items>
                                </ext:CompositeField>
                                <uc1:PComboBox ID="cmbImpressora" FieldLabel="Impressora" Width="300" runat="server" />
                                <uc1:PCheckBox ID="chkQtdEstoque" FieldLabel="Quantidade em Estoque" runat="server" CtrlType="None" />
                            </Items>
                        </uc1:PPanel>
                        <uc1:PPanel ID="PPanel9" Layout="FormLayout" DefaultAnchor="100%" LabelWidth="100" Border="false" PaddedX="10" PaddedY="5" MinWidth="400" runat="server">
                            <Items>
                                <ext:FieldSet Title="Ações" runat="server">
                                    <Items>
                                        <uc1:PButton ID="btnImprimir" Cls="iconPrint64" Text="Imprimir" FormID="frmInserir_Tributacao" ToolTipType="Title" runat="server" />
                                        <uc1:PButton ID="btnPdf" Cls="iconPdf64" Text="Gerar Pdf" FormID="frmEditar_Tributacao" ToolTipType="Title" runat="server" />
                                    </Items>
                                </ext:FieldSet>
                            </Items>
                        </uc1:PPanel>
                    </ext:LayoutColumn>
                    <ext:LayoutColumn ColumnWidth="0.6">
                        <uc1:PPanel ID="PPanel1" Padded="true" Height="550" runat="server">
                            <Items>
                                <ext:TabPanel ID="tabPanel" ActiveIndex="0" Plain="true" StyleSpec="border: 0px" DefaultBorder="false" runat="server">
                                    <Items>
                                        <uc1:PPanel ID="pnlEtiquetasProduto" Title="Etiquetas de Produtos" Tag="EtiquetasProduto" runat="server">
                                            <LayoutConfig>
                                                <ext:BorderLayout ID="BorderLayout2" runat="server" />
                                            </LayoutConfig>

                                            <Items>
                                                <uc1:PPanel ID="PPanel17" Region="North" Height="35" Cls="Dadostoolbar" Border="false" runat="server">
                                                    <Items>
                                                        <ext:Toolbar ID="toolBarPesquisaEtiquetasProduto" Flat="True" runat="server">
                                                            <Items>
                                                                <ext:ToolbarTextItem runat="server" Text="Etiquetas Lançadas &nbsp;" />
                                                                <uc1:PButton ID="btnAcoesEtiquetasProduto" Text="Ações" runat="server">
                                                                    <Menu>
                                                                        <ext:Menu ID="menuAcoesEtiquetasProduto" runat="server">
                                                                            <Items>
                                                                                <uc1:PMenuItem ID="menuLancarEtiqueta" Text="Subir Etiqueta" runat="server" Cls="iconSubir" Disabled="False" />
                                                                                <uc1:PMenuItem ID="menuExcluirEtiqueta" Text="Excluir Etiqueta" runat="server" Cls="iconExcluir" />
                                                                                <uc1:PMenuItem ID="menuExcluirTodas" Text="Excluir Todas" runat="server" Cls="iconExcluir" />
                                                                            </Items>
                                                                        </ext:Menu>
                                                                    </Menu>
                                                                </uc1:PButton>
                                                            </Items>
                                                        </ext:Toolbar>
                                                    </Items>
                                                </uc1:PPanel>

                                                <uc5:UcGridPanel ID="gridEtiquetasProduto" Region="Center" HideCadastro="true" BodyBorder="false" Border="true" runat="server" />
                                            </Items>
                                        </uc1:PPanel>

                                    </Items>
                                </ext:TabPanel>
                            </Items>
                        </uc1:PPanel>
                    </ext:LayoutColumn>
                </Columns>
            </ext:ColumnLayout>

            <uc1:PWindow ID="windowProduto" Title="Selecionar Produto" Width="600" CloseAction="Hide" FocusControlClientID="Tabela_Id" Icon="BulletEdit" runat="server">
                <Items>
                    <uc1:PPanel ID="PPanel12" Padded="true" Border="false" runat="server">
                        <Items>
                            <ext:Toolbar ID="WindowToolbar" Height="28" Cls="Selecaobar" Flat="true" Border="false" runat="server">
                                <Items>
                                    <uc1:PButton ID="btnConfirmarEtiqueta" Cls="iconSalvar" ToolTip="Confirmar" ToolTipType="Title" runat="server">
                                        <DirectEvents>
                                            <Click OnEvent="btnConfirmarEtiqueta_Click" />
                                        </DirectEvents>
                                    </uc1:PButton>
                                    <uc1:PButton ID="btnCancelarEtiqueta" Cls="iconDesfazer" ToolTip="Cancelar" ToolTipType="Title" runat="server" />
                                </Items>
                            </ext:Toolbar>
                            <uc1:PPanel Layout="ColumnLayout" Border="false" runat="server">
                                <Items>
                                    <ext:LayoutColumn ColumnWidth=".85">
                                        <uc1:PPanel Layout="FormLayout" LabelAlign="Top" Padded="True" Border="false" runat="server">
                                            <Items>
                                                <ext:CompositeField ID="CompositeField2" runat="server">
                                                    <Items>
                                                        <uc1:PEntitySearchField ID="txtTabelaPreco" FieldLabel="Tabela Preço" ValueColumn="Tabela.Id" Width="150" runat="server" />
                                                        <uc1:PTextBox ID="txtTabelaPrecoDescricao" Width="400" ReadOnly="true" ShowLabel="false" runat="server" />
                                                    </Items>
                                                </ext:CompositeField>
                                                <ext:CompositeField ID="CompositeField4" runat="server">
                                                    <Items>
                                                        <uc1:PEntitySearchField ID="txtProdutoConsulta" FieldLabel="Produto" ValueColumn="ProdutoEmbalagem.Id" GridCustomSearchColumn="TODOS" Width="150" runat="server" />
                                                        <uc1:PTextBox ID="txtProdutoConsultaDescricao" Width="400" ReadOnly="true" ShowLabel="false" runat="server" />
                                                    </Items>
                                                </ext:CompositeField>
                                                <uc1:PTextBox ID="txtQuantidade" FieldLabel="Quantidade" EnterAsTab="false" Width="100" DataMaxLength="18" InputType="Number" Text="1" TextAlign="Right" runat="server" />
                                            </Items>
                                        </uc1:PPanel>
                                    </ext:LayoutColumn>
                                </Items>
                            </uc1:PPanel>
                        </Items>
                    </uc1:PPanel>
                </Items>
            </uc1:PWindow>

        </Items>
    </ext:Viewport>
</asp:Content>
