using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Base.Utils;
using PelnoDex.Business.Operacoes.Calsalio;
using PelnoDex.Core.Schema;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Calsalio;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Sistema;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Linq;
using PelnoDex.Common.Sistema;

namespace PelnoDex.Web.Sistema
{
    public partial class FrmLiberarSistema : WPGenerica
    {
        private double empresaId;

        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                #region EMPRESA ID

                if (this.Request.QueryString["hb"] != null)
                {
                    this.empresaId = EncryptUtils.Decrypt(this.Request.QueryString["hb"]).ToDouble();
                }
                else
                {
                    this.empresaId = PageUtils.GetEmpresaLogada(this.Page).Id.ToDouble();
                }

                var empresa = this.GetEmpresa(this.empresaId);

                #endregion

                if (!this.IsPostBack)
                {
                    this.txtSenhaLiberacao.Listeners.KeyPress.Handler = "return (e.keyCode != Ext.EventObject.ENTER)";

                    var contrato = ContratoCalsalioBusiness.GetContrato(empresa);
                    var liberado = ContratoCalsalioBusiness.IsLiberado(empresa, contrato);

                    if (liberado.IsAviso)
                    {
                        this.btnSair.Text = "Continuar";
                        this.panelLiberacao.Title = string.Format("Liberação do Sistema (em {1} dias) - Contrato {0} - {2:dd/MM/yyyy} à {3:dd/MM/yyyy}", contrato.ContratoId.FormatInteger(), liberado.DiasParaBloquear, liberado.DataInical, liberado.DataFinal);
                    }
                    else
                    {
                        this.panelLiberacao.Title = string.Format("Liberação do Sistema (Bloqueado à {3} dias) - Contrato {0} - {1:dd/MM/yyyy} à {2:dd/MM/yyyy}", contrato.ContratoId.FormatInteger(), liberado.DataInical, liberado.DataFinal, liberado.DiasBloqueado);
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        protected void btnSair_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var empresa = this.GetEmpresa();

                var liberado = ContratoCalsalioBusiness.IsLiberado(empresa);

                if (liberado.IsLiberado)
                {
                    var page = this.Request.ApplicationPath + string.Format("/Sistema/FrmPrincipal.aspx?{0}={1}&{2}={3}", "hb", Convert.ToString(empresa.Id).Encrypt(), QUERY_STRING_PAGE_ID, 0);

                    ControlUtils.Call(string.Format("window.open('{0}','_top');", page));
                }
                else
                {
                    this.Session.Abandon();

                    SisUtils.ClearCookies(this.Page);

                    ControlUtils.Call(ControlUtils.GetHideParentControl());
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        protected void btnConfirmarLiberacao_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var empresa = this.GetEmpresa();
                var usuario = PageUtils.GetUsuarioLogado(this.Page);

                var contrato = Contrato.Deserialize(empresa.Contrato.Decrypt());

                ContratoCalsalioBusiness.CheckContrato(empresa);

                var liberacao = ContratoCalsalioBusiness.IsLiberado(empresa, contrato);

                if (liberacao.IsLiberado && !liberacao.IsAviso)
                {
                    this.Session.Abandon();

                    SisUtils.ClearCookies(this.Page);

                    ControlUtils.ShowMessageBox("O sistema ja está liberado.");
                    ControlUtils.Call(string.Format("window.open('{0}/','_top')", this.Request.ApplicationPath + GlobalObjetos.Sistema.LoginUrl));
                }
                else
                {
                    var dtDataAtual = DateTime.Now;

                    int ultimoDiaMesAtual = DateTimeUtils.GetLastDay(dtDataAtual.Year, dtDataAtual.Month);

                    var dtVencimento = new DateTime(dtDataAtual.Year, dtDataAtual.Month, new int[] { ultimoDiaMesAtual, contrato.DiaVencimento }.Min()).Date;
                    var dtProximoVencimento = ContratoCalsalioBusiness.AjustarData(dtVencimento.AddMonths(1), contrato.DiaVencimento);

                    if (DateTime.Now.Date <= dtVencimento)
                    {
                        dtProximoVencimento = dtVencimento;
                        dtVencimento = ContratoCalsalioBusiness.AjustarData(dtVencimento.AddMonths(-1), contrato.DiaVencimento);
                    }

                    if (liberacao.IsPreVencerPeriodo)
                    {
                        dtVencimento = ContratoCalsalioBusiness.AjustarData(dtVencimento.AddMonths(1), contrato.DiaVencimento);
                        dtProximoVencimento = ContratoCalsalioBusiness.AjustarData(dtProximoVencimento.AddMonths(1), contrato.DiaVencimento);
                    }

                    var senha = ContratoCalsalioBusiness.GetSenhaLiberacao(contrato.ContratoId, contrato.Empresa.Cnpj, contrato.HdSerialNumber, dtVencimento, dtProximoVencimento);
                    
                    if (this.txtSenhaLiberacao.Text == senha)
                    {
                        var liberacaoControleVO = new LiberacaoControleVO();
                        liberacaoControleVO.Empresa = empresa;
                        liberacaoControleVO.Senha = senha;
                        liberacaoControleVO.Data = DateTime.Now;
                        liberacaoControleVO.DataInicial = dtVencimento;
                        liberacaoControleVO.DataFinal = dtProximoVencimento;
                        liberacaoControleVO.Usuario = usuario;
                        liberacaoControleVO.UsuarioLogin = usuario.Login.Encrypt();

                        EntityUtils.SaveSingleOperation(liberacaoControleVO);

                        ControlUtils.ShowMessageBox("Sistema liberado com sucesso.");

                        this.Session.Abandon();

                        SisUtils.ClearCookies(this.Page);

                        ControlUtils.Call(ControlUtils.GetHideParentControl());
                    }
                    else
                    {
                        ControlUtils.ShowMessageBox("Senha inválida.");
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        protected void btnLiberarOnline_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                EmpresaVO empresaVO = new EmpresaVO();
                var empresas = EntityUtils.GetAll(empresaVO, ExpressionList.New(() => empresaVO.Id, () => empresaVO.Contrato, () => empresaVO.PessoaJuridica.Pessoa.NomeRazao), DetachedCriteria.New(() => !empresaVO.PessoaJuridica.Pessoa.Inativo));

                foreach (EmpresaVO empresa in empresas)
                {
                    try
                    {
                        var contrato = Contrato.Deserialize(empresa.Contrato.Decrypt());

                        var liberacao = ContratoCalsalioBusiness.IsLiberado(empresa, contrato);

                        var dataInicialPeriodo = ContratoCalsalioBusiness.GetDataInicialPeriodo(contrato);
                        var dataFinalPeriodo = ContratoCalsalioBusiness.GetDataFinalPeriodo(contrato);

                        if (!liberacao.IsLiberado)
                        {
                            this.Liberar(empresa, contrato, dataInicialPeriodo, dataFinalPeriodo);
                        }
                        else if (liberacao.IsAviso && liberacao.IsDiaLimitePeriodoExato)
                        {
                            this.Liberar(empresa, contrato, dataInicialPeriodo, dataFinalPeriodo);
                        }
                        else if (liberacao.IsAviso && !liberacao.IsPreVencerPeriodo)
                        {
                            this.Liberar(empresa, contrato, dataInicialPeriodo, dataFinalPeriodo);
                        }
                        else if (liberacao.IsAviso && liberacao.IsPreVencerPeriodo)
                        {
                            var dataInicial = ContratoCalsalioBusiness.GetDataProxima(dataInicialPeriodo, contrato);
                            var dataFinal = ContratoCalsalioBusiness.GetDataProxima(dataFinalPeriodo, contrato);

                            this.Liberar(empresa, contrato, dataInicial, dataFinal);
                        }
                        else
                        {
                            ControlUtils.ShowMessageBox(string.Format("Sistema já liberado. Período [{0:dd/MM/yyyy} - {1:dd/MM/yyyy}] - {2}", dataInicialPeriodo, dataFinalPeriodo, DateTime.Now));
                        }
                    }
                    catch (Exception ex)
                    {
                        ControlUtils.ShowMessageBox(string.Format("Empresa {0} - {1}{2}", empresa.Id, empresa.DefaultText, StringUtils.NewLine(1)) + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        private EmpresaVO GetEmpresa()
        {
            return GetEmpresa(this.empresaId);
        }

        private EmpresaVO GetEmpresa(double empresaId)
        {
            EmpresaVO empresa = new EmpresaVO();
            empresa = EntityUtils.GetEntityByCriteria(empresa, ExpressionList.New(() => empresa.Id, () => empresa.Contrato, () => empresa.PessoaJuridica.Pessoa.CpfCnpj, () => empresa.PessoaJuridica.Pessoa.NomeRazao), DetachedCriteria.New(() => empresa.Id == empresaId));
            return empresa;
        }

        private void Liberar(EmpresaVO empresa, Contrato contrato, DateTime dataInicial, DateTime dataFinal)
        {
            string msg;

            if (!EmpresaUtils.LiberarSistema(empresa, contrato, dataInicial, dataFinal, PageUtils.GetUsuarioLogado(this.Page), out msg))
            {
                throw new InvalidOperationException(msg);
            }

            ControlUtils.ShowMessageBox(msg);

            this.Session.Abandon();

            SisUtils.ClearCookies(this.Page);

            ControlUtils.Call(ControlUtils.GetHideParentControl());
        }

        public new WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)base.Master;
            }
        }
    }
}
