using PelnoDex.Web.Cadastros.Financeiro;
using PelnoDex.Core;
using System;
using System.Web;
using PelnoDex.Web.UI;

namespace PelnoDex.Web.Util
{
    public class RepositoryUtils
    {
        public static void LoadConsultaClassTypes()
        {
            Repository.PaginasById[64].ConsultaClassType = typeof(ConsultaPadrao_FinanceiroBanco);
            Repository.PaginasById[101].ConsultaClassType = typeof(ConsultaPadrao_FinanceiroFormaPagamento);
            Repository.PaginasById[595].ConsultaClassType = typeof(ConsultaPadrao_EfdSpedIcmsTabela5_2);
            var page = Repository.Paginas["~/Consultas/Produto/FrmConsulta_ProdutoConsulta.aspx"];
            page.ConsultaClassType = typeof(Consultas.Produto.ConsultaPadrao_ProdutoConsulta);
            page.DropDownTemplate = Template.ProdutoConsulta;
            page = Repository.Paginas["~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx"];
            page.ConsultaClassType = typeof(Cadastros.Cliente.Consultas.ConsultaPadrao_ClienteConsulta);
            page.DropDownTemplate = Template.ClienteConsulta;
            page = Repository.Paginas["~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsultaVO.aspx"];
            page.DropDownTemplate = Template.ClienteConsultaVO;
            page = Repository.Paginas["~/Cadastros/Pessoa/FrmCad_Pessoa.aspx"];
            page.DropDownTemplate = Template.Pessoa;
        }

        public static class Template
        {
            public static string ProdutoConsulta
            {
                get
                {
                    return
                        string.Format(@"'<span class=""k-state-default"">\
	                    <table style=""min-width: #: data._cmp.inputParentElement.width() - 22 #px; max-width: #: data._cmp.inputParentElement.width() - 22 #px;"">\
		                    <tbody>\
			                    <tr>\
							        # var idImg = data._cmp.id + ""_Result_"" + data.DefaultId; #\
				                    <td rowspan=""3"" style=""width: 40px;"" id=""#: idImg #"">\
								        <div class=""k-autocomplete-image loading-image""></div> \
								        # GetImagemAutocompleteProduto(idImg, data.DefaultId, data[""cOperacaoImagem""]) #\
				                    </td>\
				                    <td colspan=""2"" style=""font-family: Roboto Medium !important; font-size: 12px !important; max-width: #: data._cmp.inputParentElement.width() - 72 #px;"">\
					                    #: data.DefaultId # - #: data.DefaultText #\
				                    </td>\
			                    </tr>\
			                    <tr>\
                                    <td style=""text-align: left;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">#: data.ProdutoEmbalagem.Ean #</span>\
				                    </td>\
				                    <td style=""text-align: right;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">Estoque: #: String.Format(""{{0:0.\\#\\#}}"", data.EstoqueAtual) #</span>\
				                    </td>\
			                    </tr>\
			                    <tr>\
				                    <td colspan=""2"" style=""text-align: right;"">\
					                    <span style=""font-family: Roboto Bold !important; font-size: 12px !important; color: \\#0097A7 !important;"">R$ #: String.Format(""{{0:0.00\\#\\#}}"", data.PrecoVenda) #</span>\
				                    </td>\
			                    </tr>\
		                    </tbody>\
	                    </table>\
                    </span>'");
                }
            }
            public static string ProdutoConsultaMarca
            {
                get
                {
                    return
                        string.Format(@"'<span class=""k-state-default"">\
	                    <table style=""min-width: #: data._cmp.inputParentElement.width() - 22 #px; max-width: #: data._cmp.inputParentElement.width() - 22 #px;"">\
		                    <tbody>\
			                    <tr>\
							        # var idImg = data._cmp.id + ""_Result_"" + data.DefaultId; #\
				                    <td rowspan=""3"" style=""width: 40px;"" id=""#: idImg #"">\
								        <div class=""k-autocomplete-image loading-image""></div> \
								        # GetImagemAutocompleteProduto(idImg, data.DefaultId, data[""cOperacaoImagem""]) #\
				                    </td>\
				                    <td colspan=""2"" style=""font-family: Roboto Medium !important; font-size: 12px !important; max-width: #: data._cmp.inputParentElement.width() - 72 #px;"">\
					                    #: data.DefaultId # - #: data.DefaultText #\
				                    </td>\
			                    </tr>\
			                    <tr>\
                                    <td style=""text-align: left;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">#: data.ProdutoEmbalagem.Ean #</span>\
				                    </td>\
				                    <td style=""text-align: right;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">Estoque: #: String.Format(""{{0:0.\\#\\#}}"", data.EstoqueAtual) #</span>\
				                    </td>\
			                    </tr>\
			                    <tr>\
                                    <td style=""text-align: left;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">Marca: #: data.ProdutoEmbalagem.Produto.Marca.Descricao #</span>\
				                    </td>\
				                    <td style=""text-align: right;"">\
					                    <span style=""font-family: Roboto Bold !important; font-size: 12px !important; color: \\#0097A7 !important;"">R$ #: String.Format(""{{0:0.00\\#\\#}}"", data.PrecoVenda) #</span>\
				                    </td>\
			                    </tr>\
		                    </tbody>\
	                    </table>\
                    </span>'");
                }
            }
            public static string ProdutoEmbalagemConsultaMarca
            {
                get
                {
                    return 
                        string.Format(@"'<span class=""k-state-default"">\
	                    <table style=""min-width: #: data._cmp.inputParentElement.width() - 22 #px; max-width: #: data._cmp.inputParentElement.width() - 22 #px;"">\
		                    <tbody>\
			                    <tr>\
				                    <td style=""font-family: Roboto Medium !important; font-size: 12px !important; max-width: #: data._cmp.inputParentElement.width() - 72 #px;"">\
					                    #: data.DefaultId # - #: data.DefaultText #\
				                    </td>\
			                    </tr>\
			                    <tr>\
                                    <td style=""text-align: left;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">#: data.Ean #</span>\
				                    </td>\
                                </tr>\
                                <tr>\
				                    <td style=""text-align: left;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">Marca: #: data.Produto.Marca.Descricao #</span>\
				                    </td>\
                                </tr>\
		                    </tbody>\
	                    </table>\
                    </span>'");
                }
            }
            public static string ProdutoEstoqueReferencia
            {
                get
                {
                    return
                        string.Format(@"'<span class=""k-state-default"">\
	                    <table style=""min-width: #: data._cmp.inputParentElement.width() - 22 #px; max-width: #: data._cmp.inputParentElement.width() - 22 #px;"">\
		                    <tbody>\
			                    <tr>\
							        # var idImg = data._cmp.id + ""_Result_"" + data.DefaultId; #\
				                    <td rowspan=""3"" style=""width: 40px;"" id=""#: idImg #"">\
								        <div class=""k-autocomplete-image loading-image""></div> \
								        # GetImagemAutocompleteProduto(idImg, data.DefaultId, data[""cOperacaoImagem""]) #\
				                    </td>\
				                    <td colspan=""2"" style=""font-family: Roboto Medium !important; font-size: 12px !important; max-width: #: data._cmp.inputParentElement.width() - 72 #px;"">\
					                    #: data.DefaultId # - #: data.DefaultText #\
				                    </td>\
			                    </tr>\
			                    <tr>\
                                    <td style=""text-align: left;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">#: data.ProdutoEmbalagem.Ean #</span>\
				                    </td>\
				                    <td style=""text-align: right;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">Estoque: #: String.Format(""{{0:0.\\#\\#}}"", data.EstoqueAtual) #</span>\
				                    </td>\
			                    </tr>\
			                    <tr>\
				                    <td colspan=""2"" style=""text-align: right;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">REF: #: String.Format(""{{0:0}}"", data.ProdutoEmbalagem.Referencia) #</span>\
				                    </td>\
			                    </tr>\
		                    </tbody>\
	                    </table>\
                    </span>'");
                }
            }
            public static string ProdutoEstoqueReferenciaMarca
            {
                get
                {
                    return
                        string.Format(@"'<span class=""k-state-default"">\
	                    <table style=""min-width: #: data._cmp.inputParentElement.width() - 22 #px; max-width: #: data._cmp.inputParentElement.width() - 22 #px;"">\
		                    <tbody>\
			                    <tr>\
							        # var idImg = data._cmp.id + ""_Result_"" + data.DefaultId; #\
				                    <td rowspan=""3"" style=""width: 40px;"" id=""#: idImg #"">\
								        <div class=""k-autocomplete-image loading-image""></div> \
								        # GetImagemAutocompleteProduto(idImg, data.DefaultId) #\
				                    </td>\
				                    <td colspan=""2"" style=""font-family: Roboto Medium !important; font-size: 12px !important; max-width: #: data._cmp.inputParentElement.width() - 72 #px;"">\
					                    #: data.DefaultId # - #: data.DefaultText #\
				                    </td>\
			                    </tr>\
			                    <tr>\
                                    <td style=""text-align: left;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">#: data.ProdutoEmbalagem.Ean #</span>\
				                    </td>\
				                    <td style=""text-align: right;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">Estoque: #: String.Format(""{{0:0.\\#\\#}}"", data.EstoqueAtual) #</span>\
				                    </td>\
			                    </tr>\
			                    <tr>\
                                    <td style=""text-align: left;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">Marca: #: data.ProdutoEmbalagem.Produto.Marca.Descricao #</span>\
				                    </td>\
				                    <td style=""text-align: right;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">REF: #: String.Format(""{{0:0}}"", data.ProdutoEmbalagem.Referencia) #</span>\
				                    </td>\
			                    </tr>\
		                    </tbody>\
	                    </table>\
                    </span>'");
                }
            }
            public static string ClienteConsulta
            {
                get
                {
                    return 
                        string.Format(@"'<span class=""k-state-default"">\
	                    <table style=""min-width: #: data._cmp.inputParentElement.width() - 22 #px; max-width: #: data._cmp.inputParentElement.width() - 22 #px;"" cellspacing=""0"">\
		                    <tbody>\
			                    <tr>\
				                    # var idImg = data._cmp.id + ""_Result_"" + data.DefaultId; #\
				                    <td rowspan=""4"" style=""width: 40px;"" id=""#: idImg #"">\
								        <div class=""k-autocomplete-image loading-image""></div> \
								        # GetImagemAutocompleteCliente(idImg, data.DefaultId) #\
				                    </td>\
				                    <td colspan=""3"" style=""font-family: Roboto Medium !important; font-size: 12px !important; max-width: #: data._cmp.inputParentElement.width() - 72 #px;"">\
					                    #: data.DefaultText #\
				                    </td>\
							        <td style=""font-family: Roboto Medium !important; font-size: 9px !important; white-space: nowrap; overflow: hidden; text-align: right; vertical-align: top;"">\
                                        #: data.DefaultId #\
                                    </td>\
			                    </tr>\
                                <tr>\
				                    <td colspan=""4"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 9px !important; color: \\#AAA !important;"">\
                                            # if (data.Pessoa.ApelidoFantasia != undefined && !Ext.isEmpty(data.Pessoa.ApelidoFantasia)) {{ #\
                                                #: data.Pessoa.ApelidoFantasia #\
                                            # }} else {{ #\
                                                #: """" # \
                                            # }} #\
                                        </span>\
				                    </td>\
			                    </tr>\
			                    <tr>\
                                    <td colspan=""2"" style=""text-align: left;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 9px !important; color: \\#AAA !important;"">\
                                            # if (data.Pessoa.CpfCnpj != undefined && data.Pessoa.CpfCnpj !== """") {{ #\
                                                #: formatarCpfCnpj(data.Pessoa.CpfCnpj) #\
                                            # }} else {{ #\
                                                &nbsp \
                                            # }} #\
                                        </span>\
				                    </td>\
							        <td colspan=""2"" style=""text-align: right;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 9px !important; color: \\#AAA !important; white-space: nowrap;"">\
                                            # if (data.Fone != undefined && data.Fone.Fone !== """") {{ #\
                                                #: formatarFone(data.Fone.Fone) #\
                                            # }} else {{ #\
                                                &nbsp \
                                            # }} #\
                                        </span>\
				                    </td>\
			                    </tr>\
			                    <tr>\
				                    <td colspan=""4"" style=""text-align: left;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 9px !important; color: \\#AAA !important;"">\
                                            # if (data.Endereco != undefined && data.Endereco.Descricao !== """") {{ #\
                                                #: PrintFollowedBy("" - "", """", data, ""data.Endereco.Municipio"", ""data.Endereco.Municipio.Nome"") # #: PrintFollowedBy("", "", """", data, ""data.Endereco.Municipio"", ""data.Endereco.Municipio.Sigla"") # #: data.Endereco.Descricao # #: PrintFollowedBy("", "", """", data, ""data.Endereco.Numero"") # #: PrintFollowedBy("", "", """", data, ""data.Endereco.Complemento"") # #: PrintFollowedBy("""", """", data, ""data.Endereco.Cep"") #\
                                            # }} else {{ #\
                                                &nbsp \
                                            # }} #\
                                        </span>\
				                    </td>\
			                    </tr>\
		                    </tbody>\
	                    </table>\
                    </span>'");
                }
            }
            public static string ClienteConsultaVO
            {
                get
                {
                    return
                        string.Format(@"'<span class=""k-state-default"">\
	                        <table style=""min-width: #: data._cmp.inputParentElement.width() - 22 #px; max-width: #: data._cmp.inputParentElement.width() - 22 #px;"" cellspacing=""0"">\
		                        <tbody>\
			                        <tr>\
				                        # var idImg = data._cmp.id + ""_Result_"" + data.DefaultId; #\
				                        <td rowspan=""4"" style=""width: 40px;"" id=""#: idImg #"">\
								            <div class=""k-autocomplete-image loading-image""></div> \
								            # GetImagemAutocompleteCliente(idImg, data.DefaultId) #\
				                        </td>\
				                        <td colspan=""3"" style=""font-family: Roboto Medium !important; font-size: 12px !important; max-width: #: data._cmp.inputParentElement.width() - 72 #px;"">\
					                        #: data.DefaultText #\
				                        </td>\
							            <td style=""font-family: Roboto Medium !important; font-size: 9px !important; white-space: nowrap; overflow: hidden; text-align: right; vertical-align: top;"">\
                                            #: data.DefaultId #\
                                        </td>\
			                        </tr>\
                                    <tr>\
				                        <td colspan=""4"">\
					                        <span style=""font-family: Roboto Medium !important; font-size: 9px !important; color: \\#AAA !important;"">\
                                                # if (data.Pessoa.ApelidoFantasia != undefined && !Ext.isEmpty(data.Pessoa.ApelidoFantasia)) {{ #\
                                                    #: data.Pessoa.ApelidoFantasia #\
                                                # }} else {{ #\
                                                    #: """" # \
                                                # }} #\
                                            </span>\
				                        </td>\
			                        </tr>\
			                        <tr>\
                                        <td colspan=""2"" style=""text-align: left;"">\
					                        <span style=""font-family: Roboto Medium !important; font-size: 9px !important; color: \\#AAA !important;"">\
                                                # if (data.Pessoa.CpfCnpj != undefined && data.Pessoa.CpfCnpj !== """") {{ #\
                                                    #: formatarCpfCnpj(data.Pessoa.CpfCnpj) #\
                                                # }} else {{ #\
                                                    &nbsp \
                                                # }} #\
                                            </span>\
				                        </td>\
							            <td colspan=""2"" style=""text-align: right;"">\
					                        <span style=""font-family: Roboto Medium !important; font-size: 9px !important; color: \\#AAA !important; white-space: nowrap;"">\
                                                # if (data.Fone != undefined && data.Fone.Fone !== """") {{ #\
                                                    #: formatarFone(data.Fone.Fone) #\
                                                # }} else {{ #\
                                                    &nbsp \
                                                # }} #\
                                            </span>\
				                        </td>\
			                        </tr>\
			                        <tr>\
				                        <td colspan=""4"" style=""text-align: left;"">\
					                        <span style=""font-family: Roboto Medium !important; font-size: 9px !important; color: \\#AAA !important;"">\
                                                # if (data.Endereco != undefined && data.Endereco.Descricao !== """") {{ #\
                                                    #: PrintFollowedBy("" - "", """", data, ""data.Endereco.Municipio"", ""data.Endereco.Municipio.Nome"") # #: PrintFollowedBy("", "", """", data, ""data.Endereco.Municipio"", ""data.Endereco.Municipio.Sigla"") # #: data.Endereco.Descricao # #: PrintFollowedBy("", "", """", data, ""data.Endereco.Numero"") # #: PrintFollowedBy("", "", """", data, ""data.Endereco.Complemento"") # #: PrintFollowedBy("""", """", data, ""data.Endereco.Cep"") #\
                                                # }} else {{ #\
                                                    &nbsp \
                                                # }} #\
                                            </span>\
				                        </td>\
			                        </tr>\
		                        </tbody>\
	                        </table>\
                        </span>'");
                }
            }
            public static string Pessoa
            {
                get
                {
                    return 
                        string.Format(@"'<span class=""k-state-default"">\
	                            <table style=""min-width: #: data._cmp.inputParentElement.width() - 22 #px; max-width: #: data._cmp.inputParentElement.width() - 22 #px;"" cellspacing=""0"">\
		                            <tbody>\
			                            <tr>\
				                            <td colspan=""3"" style=""font-family: Roboto Medium !important; font-size: 12px !important; max-width: #: data._cmp.inputParentElement.width() - 72 #px;"">\
					                            #: data.DefaultText #\
				                            </td>\
							                <td style=""font-family: Roboto Medium !important; font-size: 9px !important; white-space: nowrap; overflow: hidden; text-align: right; vertical-align: top;"">\
                                                #: data.DefaultId #\
                                            </td>\
			                            </tr>\
                                        <tr>\
				                            <td colspan=""4"">\
					                            <span style=""font-family: Roboto Medium !important; font-size: 9px !important; color: \\#AAA !important;"">\
                                                    # if (data.ApelidoFantasia != undefined && !Ext.isEmpty(data.ApelidoFantasia)) {{ #\
                                                        #: data.ApelidoFantasia #\
                                                    # }} else {{ #\
                                                        #: """" # \
                                                    # }} #\
                                                </span>\
				                            </td>\
			                            </tr>\
			                            <tr>\
                                            <td colspan=""2"" style=""text-align: left;"">\
					                            <span style=""font-family: Roboto Medium !important; font-size: 9px !important; color: \\#AAA !important;"">\
                                                    # if (data.CpfCnpj != undefined && data.CpfCnpj !== """") {{ #\
                                                        #: formatarCpfCnpj(data.CpfCnpj) #\
                                                    # }} else {{ #\
                                                        &nbsp \
                                                    # }} #\
                                                </span>\
				                            </td>\
							                <td colspan=""2"" style=""text-align: right;"">\
					                            <span style=""font-family: Roboto Medium !important; font-size: 9px !important; color: \\#AAA !important; white-space: nowrap;"">\
                                                    # if (data.Fone != undefined && data.Fone.Fone !== """") {{ #\
                                                        #: formatarFone(data.Fone.Fone) #\
                                                    # }} else {{ #\
                                                        &nbsp \
                                                    # }} #\
                                                </span>\
				                            </td>\
			                            </tr>\
			                            <tr>\
				                            <td colspan=""4"" style=""text-align: left;"">\
					                            <span style=""font-family: Roboto Medium !important; font-size: 9px !important; color: \\#AAA !important;"">\
                                                    # if (data.Endereco != undefined && data.Endereco.Descricao !== """") {{ #\
                                                        #: PrintFollowedBy("" - "", """", data, ""data.Endereco.Municipio"", ""data.Endereco.Municipio.Nome"") # #: PrintFollowedBy("", "", """", data, ""data.Endereco.Municipio"", ""data.Endereco.Municipio.Sigla"") # #: data.Endereco.Descricao # #: PrintFollowedBy("", "", """", data, ""data.Endereco.Numero"") # #: PrintFollowedBy("", "", """", data, ""data.Endereco.Complemento"") # #: PrintFollowedBy("""", """", data, ""data.Endereco.Cep"") #\
                                                    # }} else {{ #\
                                                        &nbsp \
                                                    # }} #\
                                                </span>\
				                            </td>\
			                            </tr>\
		                            </tbody>\
	                            </table>\
                            </span>'");
                }
            }
            public static string PessoaEmail
            {
                get
                {
                    return
                        string.Format(@"'<span class=""k-state-default"">\
	                            <table style=""min-width: #: data._cmp.inputParentElement.width() - 22 #px; max-width: #: data._cmp.inputParentElement.width() - 22 #px;"" cellspacing=""0"">\
		                            <tbody>\
			                            <tr>\
				                            <td colspan=""3"" style=""font-family: Roboto Medium !important; font-size: 12px !important; max-width: #: data._cmp.inputParentElement.width() - 72 #px;"">\
					                            #: data.DefaultText #\
				                            </td>\
							                <td style=""font-family: Roboto Medium !important; font-size: 9px !important; white-space: nowrap; overflow: hidden; text-align: right; vertical-align: top;"">\
                                                #: data.DefaultId #\
                                            </td>\
			                            </tr>\
                                        <tr>\
				                            <td colspan=""4"">\
					                            <span style=""font-family: Roboto Medium !important; font-size: 9px !important; color: \\#AAA !important;"">\
                                                    # if (data.Email != undefined && data.Email.Email !== """") {{ #\
                                                        #: data.Email.Email #\
                                                    # }} else {{ #\
                                                        &nbsp \
                                                    # }} #\
                                                </span>\
				                            </td>\
			                            </tr>\
		                            </tbody>\
	                            </table>\
                            </span>'");
                }
            }
            public static string AgendaContatoEmail
            {
                get
                {
                    return
                        string.Format(@"'<span class=""k-state-default"">\
	                            <table style=""min-width: #: data._cmp.inputParentElement.width() - 22 #px; max-width: #: data._cmp.inputParentElement.width() - 22 #px;"" cellspacing=""0"">\
		                            <tbody>\
			                            <tr>\
				                            <td colspan=""3"" style=""font-family: Roboto Medium !important; font-size: 12px !important; max-width: #: data._cmp.inputParentElement.width() - 72 #px;"">\
					                            #: data.DefaultText #\
				                            </td>\
							                <td style=""font-family: Roboto Medium !important; font-size: 9px !important; white-space: nowrap; overflow: hidden; text-align: right; vertical-align: top;"">\
                                                #: data.DefaultId #\
                                            </td>\
			                            </tr>\
                                        <tr>\
				                            <td colspan=""4"">\
					                            <span style=""font-family: Roboto Medium !important; font-size: 9px !important; color: \\#AAA !important;"">\
                                                    # if (data.Email != undefined) {{ #\
                                                        #: data.Email #\
                                                    # }} else {{ #\
                                                        &nbsp \
                                                    # }} #\
                                                </span>\
				                            </td>\
			                            </tr>\
		                            </tbody>\
	                            </table>\
                            </span>'");
                }
            }
            public static string ProdutoEmbalagemMarca
            {
                get
                {
                    return
                        string.Format(@"'<span class=""k-state-default"">\
	                    <table style=""min-width: #: data._cmp.inputParentElement.width() - 22 #px; max-width: #: data._cmp.inputParentElement.width() - 22 #px;"">\
		                    <tbody>\
			                    <tr>\
				                    <td style=""font-family: Roboto Medium !important; font-size: 12px !important; max-width: #: data._cmp.inputParentElement.width() - 72 #px;"">\
					                    #: data.DefaultId # - #: data.DefaultText #\
				                    </td>\
			                    </tr>\
                                <tr>\
				                    <td style=""text-align: left;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">Marca: #: data.Produto.Marca.Descricao #</span>\
				                    </td>\
                                </tr>\
		                    </tbody>\
	                    </table>\
                    </span>'");
                }
            }
            public static string ProdutoMarca
            {
                get
                {
                    return
                        string.Format(@"'<span class=""k-state-default"">\
	                    <table style=""min-width: #: data._cmp.inputParentElement.width() - 22 #px; max-width: #: data._cmp.inputParentElement.width() - 22 #px;"">\
		                    <tbody>\
			                    <tr>\
				                    <td style=""font-family: Roboto Medium !important; font-size: 12px !important; max-width: #: data._cmp.inputParentElement.width() - 72 #px;"">\
					                    #: data.DefaultId # - #: data.DefaultText #\
				                    </td>\
			                    </tr>\
                                <tr>\
				                    <td style=""text-align: left;"">\
					                    <span style=""font-family: Roboto Medium !important; font-size: 12px !important; color: \\#AAA !important;"">Marca: #: data.Marca.Descricao #</span>\
				                    </td>\
                                </tr>\
		                    </tbody>\
	                    </table>\
                    </span>'");
                }
            }
        }
    }
}
