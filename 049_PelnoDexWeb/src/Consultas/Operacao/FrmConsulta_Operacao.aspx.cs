using System;
using PelnoDex.Web.UI.Entity.Controls.Filters;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using Veltatec.Domain.Contracts.Enums;
using Veltatec.Data.Framework.Data;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Contracts.Interface.Entity.Cadastro;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Core.Env;
using PelnoDex.Web.UI.Entity.Controls.Windows;
using PelnoDex.Web.UI.Entity.Controls.Grids.Commands.Enums;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Entity.Controls.Wizard;
using PelnoDex.Web.UI.Entity.Controls.Menu;
using PelnoDex.Web.UI.Params;
using PelnoDex.Web.UI.Entity.Controls.Buttons;
using Veltatec.Data.Framework.Filtering;
using PelnoDex.Core.Params.Keys.Web.Geral;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using Ext.Net;
using System.Data.Common;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Domain.Entities.Operacao.ErpTech.ContratoCalsaLio;
using PelnoDex.Domain.Entities.Operacao.Movimento.Produto;
using PelnoDex.Service.Especialista.Organizacao;
using PelnoDex.Web.UI.Entity.Controls.CustomField;
using PelnoDex.Web.UI.Entity.Controls.Inputs;
using PelnoDex.Web.UI.Util;
using Veltatec.Data.Framework.Data.Dal.Common;
using Veltatec.Data.Framework.RepositoryPattern.Query;
using PelnoDex.Domain.Entities.Cadastro.Tributacao.Cfop;
using PelnoDex.Web.Gui.Utils;
using PelnoDex.Web.UI.Rendering.Templates;
using PelnoDex.Domain.Contracts.Interface.Entity.Cadastro.Modelos.Impressos;
using PelnoDex.Core.Exceptions.Restricoes;
using PelnoDex.Domain.Entities.Operacao.Movimento.Nota.Enum;
using PelnoDex.Service.Especialista.Cadastros.Produtos;
using PelnoDex.Web.UI.Entity.Controls.CustomField.TabelaSubordinada;
using PelnoDex.Web.UI.Entity.Controls.Form;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Produto.Vinculador;
using PelnoDex.Business.Especialista.Cadastros.Produtos;
using PelnoDex.Domain.Entities.Cadastro.Produto.Enum.Cest;
using PelnoDex.Web.UI.Entity.Controls.CustomField.Vinculo;
using PelnoDex.Domain.Contracts.Interface.Entity.Cadastro.Pessoa.Historico;
using PelnoDex.IBGE.Model.ListaMunicipios;
using PelnoDex.Service.Especialista.Cadastros;
using PelnoDex.Domain.Entities.Cadastro.Licenca.Relations;
using PelnoDex.WebUtils.ExceptionHandling;
using PelnoDex.Service.Especialista.Cadastros.Fornecedores;

namespace PelnoDex.Web.Consultas.Operacao
{
    public partial class FrmConsulta_Operacao : WPCadastro
    {
        /// <summary>
        /// This page adds nothing of its own, even though many services and entities are imported.
        /// All of its behaviour comes from the WPCadastro base and the WMCadastro master.
        /// </summary>
        protected override void Page_Load(Object sender, EventArgs e)
        {
            // The base load has to run first, because it sets up the master controls that any
            // later code on this page would use.
            base.Page_Load(sender, e);
        }
    }
}
