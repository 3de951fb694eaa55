using System;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Web.UI.Entity;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Utils;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Widget.Cliente
{
    public partial class Widget_ClienteInfo : WPGenerica
    {
        /// <summary>
        /// Set on every request, before the postback check, but the label filling below never reads
        /// it.
        /// </summary>
        private EmpresaVO Empresa;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);


            Empresa = PageUtils.GetEmpresaLogada(this.Page);

            // The record key comes encrypted in the query string and is decrypted before use as
            // the ClienteVW key.
            string PrimaryKey = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);

            //carrega infos cliente
            if (!IsPostBack)
            {
                // This instance is also the template for the field list and key criteria, so the
                // lambdas below refer to it.
                ClienteVW info = new ClienteVW();
                // Only the listed fields are loaded. Endereco.Bairro is listed so the
                // neighbourhood name below can be read, and any field read later must be added
                // here.
                info = EntityUtils.GetEntityByCriteria<ClienteVW>(info,
                            ExpressionList.New(() => info.Id,                        //chaves primarias
                                                       () => info.Pessoa.NomeRazao, //campos que serão retornado, não preencher para trazer todos
                                                       () => info.Pessoa.ApelidoFantasia, //campos que serão retornado, não preencher para trazer todos
                                                       () => info.Pessoa.CpfCnpj, //campos que serão retornado, não preencher para trazer todos
                                                       () => info.Endereco, //campos que serão retornado, não preencher para trazer todos
                                                       () => info.Endereco.Bairro, //campos que serão retornado, não preencher para trazer todos
                                                       () => info.Fone, //campos que serão retornado, não preencher para trazer todos
                                                       () => info.Email //campos que serão retornado, não preencher para trazer todos
                             ),
                            DetachedCriteria.NewFromKeys<ClienteVW>(info, PrimaryKey)
                         );

                // The code, name, nickname and CPF/CNPJ are read without a null check, so this
                // assumes the key matched a client.
                lblCodigo.Text = FormaterUtils.FormatInteger(info.Id);
                lblNomeRazao.Text = info.Pessoa.NomeRazao;
                lblApelidoFantasia.Text = info.Pessoa.ApelidoFantasia;
                lblCpfCnpj.Text = FormaterUtils.FormatCpfCnpj(info.Pessoa.CpfCnpj);

                // Address, phone and e-mail are optional. When one is null, its labels keep their
                // markup text.
                if (info.Endereco != null)
                {
                    lblBairro.Text = info.Endereco.Bairro.Nome;
                    lblEndereco.Text = info.Endereco.Descricao;
                    lblEnderecoNumero.Text = info.Endereco.Numero;
                    lblEnderecoComplemento.Text = info.Endereco.Complemento;

                    // The CEP is formatted only when it is not empty, so a blank CEP leaves the
                    // label as it was.
                    if (!StringUtils.IsEmpty(info.Endereco.Cep))
                    {
                        lblEnderecoCep.Text = FormaterUtils.FormatCep(info.Endereco.Cep);
                    }
                }

                if (info.Fone != null)
                {
                    lblFone.Text = FormaterUtils.FormatPhone(info.Fone.Fone);
                }

                if (info.Email != null)
                {
                    lblEmail.Text = info.Email.Email;
                }

            }
        }
    }
}
