/*
 * Serves a script-callable JSON web method that loads the add-on records of one attendance item
 * and renders them as an HTML table string. GetAtendimentoItemAdicional queries the records whose
 * parent item id comes from the request dictionary, then passes the list to
 * GetAtendimentoItemAdicionalTemplate. That method groups rows by add-on type and serializes the
 * finished HTML with Ext.Net JSON. An empty result or any exception yields a serialized empty
 * string, so the caller always receives a JSON string.
 */
using System.Collections.Generic;
using System.Web.Services;
using System.Collections;
using System;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Base.Utils;
using Veltatec.Serialization.Serializers;
using Ext.Net;
using PelnoDex.Domain.Enums.Produto;

namespace PelnoDex.Web.Services
{
    /// <summary>
    /// Summary description for AdicionaisItemService
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class AdicionaisItemService : System.Web.Services.WebService
    {
        [WebMethod]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public string GetAtendimentoItemAdicional(IDictionary<string, object> data)
        {
            // The using block disposes the entity manager on every exit path, including the
            // returns inside try and catch.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    #region Busca Dados
                    IList<AtendimentoItemAdicionalVO> atendimentoItemAdicionalList;
                    AtendimentoItemAdicionalVO atendimentoItemAdicionalVO = new AtendimentoItemAdicionalVO();

                    // Only the listed columns are loaded, including the nested description paths
                    // the template reads. The id is converted from data["atendimentoItemId"] to
                    // double. If the key is missing, the dictionary indexer throws, and the catch
                    // below turns that into the empty result.
                    atendimentoItemAdicionalList =
                        em.GetAllList(atendimentoItemAdicionalVO, ExpressionList.New(() => atendimentoItemAdicionalVO.Id,
                                                                () => atendimentoItemAdicionalVO.ProdutoAdicionalTipo,
                                                                () => atendimentoItemAdicionalVO.ProdutoEmbalagemBase.Descricao,
                                                                () => atendimentoItemAdicionalVO.ProdutoAdicionalCategoriaItemModificador.ProdutoAdicional.Descricao,
                                                                () => atendimentoItemAdicionalVO.ProdutoAdicionalCategoriaItem.ProdutoAdicional.Descricao,
                                                                () => atendimentoItemAdicionalVO.ProdutoAdicionalCategoriaItem.ProdutoAdicional.ProdutoEmbalagemBase.Descricao, 

                                                                () => atendimentoItemAdicionalVO.Quantidade,
                                                                () => atendimentoItemAdicionalVO.Valor,
                                                                () => atendimentoItemAdicionalVO.ValorTotal,
                                                                () => atendimentoItemAdicionalVO.AtendimentoItem.Quantidade),
                                                                DetachedCriteria.New(() => atendimentoItemAdicionalVO.AtendimentoItem.Id == ConvertibleUtils.ToDouble(data["atendimentoItemId"])));

                    #endregion

                    // No matching records gives a serialized empty string rather than an empty
                    // table, so the client can test for an empty value.
                    return atendimentoItemAdicionalList.Count == 0 ? Ext.Net.JSON.Serialize("") : GetAtendimentoItemAdicionalTemplate(atendimentoItemAdicionalList);
                }
                catch 
                {
                    // Every failure, whether it comes from conversion, the query or template
                    // building, gives the same output as "no add-ons". The client therefore cannot
                    // tell an error from an empty list.
                    return Ext.Net.JSON.Serialize("");
                }
            }
        }

        /// <summary>
        /// Builds one HTML table from the add-on list and returns it JSON-serialized. Rows are
        /// collected per type and joined in a fixed order, so the order of the query result does
        /// not decide the order of the sections.
        /// </summary>
        public string GetAtendimentoItemAdicionalTemplate(IList<AtendimentoItemAdicionalVO> atendimentoItemAdicionalList)
        {
            // The {0} placeholder receives all rows concatenated at the end.
            string tableTemplate = " <table class='template-adicionais-itens'>{0}</table>";
            // Three separate buffers keep the sections grouped: modifier rows first, then added
            // rows, then removed rows, joined in that order below.
            string AdicionadoTemplate = "";
            string RemovidoTemplate = "";
            string ProdutoAdicionalTemplate = "";
            string templateReturn;

            #region Monta Template
            foreach (AtendimentoItemAdicionalVO itemAdd in atendimentoItemAdicionalList)
            {
                String produtoAdicionalDesc = "";

                if (!string.IsNullOrEmpty(itemAdd.ToString()))
                {
                    // Descriptions are HTML-encoded before they are concatenated into the markup.
                    // Numeric cells are only formatted.
                    produtoAdicionalDesc = System.Web.HttpUtility.HtmlEncode(itemAdd.ProdutoAdicionalCategoriaItem.ProdutoAdicional.Descricao);
                }

                // A type other than the three handled here produces no row, although its record is
                // still counted in the empty check of the caller.
                if (itemAdd.ProdutoAdicionalTipo == ProdutoAdicionalTipoEnum.Modificador)
                {
                    String produtoAdicionalModificadoDesc = "";

                    if (!string.IsNullOrEmpty(itemAdd.ProdutoAdicionalCategoriaItemModificador.ProdutoAdicional.Descricao))
                    {
                        produtoAdicionalModificadoDesc = System.Web.HttpUtility.HtmlEncode(itemAdd.ProdutoAdicionalCategoriaItemModificador.ProdutoAdicional.Descricao);
                    }

                    // A modifier row spans two columns with "original -> replacement" and has no
                    // quantity × unit value cell, unlike the other two row kinds.
                    ProdutoAdicionalTemplate +=
                    @"
                    <tr>
                        <td class='template-modificado template-tipo'>Modificado</td>
                        <td class ='template-embalagem' colspan=2>" + produtoAdicionalDesc + " -> " + produtoAdicionalModificadoDesc + @"</td>
                        <td class='template-valor-total'>" + FormaterUtils.FormatDecimalPTBR(itemAdd.AtendimentoItem.Quantidade * itemAdd.ValorTotal, 2) + @"</td>
                    </tr>
                    ";
                  
                }
                else if (itemAdd.ProdutoAdicionalTipo == ProdutoAdicionalTipoEnum.Adicional)
                {
                    // An added row shows the add-on quantity × unit Valor, then the same
                    // parent-scaled total as the other row kinds.
                    AdicionadoTemplate +=
                    @"
                    <tr>
                        <td class='template-adicionado template-tipo'>Adicionado</td>
                        <td class='template-embalagem'>" + produtoAdicionalDesc + @"</td>
                        <td class='template-quantidade'>" + FormaterUtils.FormatDecimalFlex(itemAdd.Quantidade, null, true) + " X " + FormaterUtils.FormatDecimalPTBR(itemAdd.Valor, 2) + @" = </td>
                        <td class='template-valor-total'>" + FormaterUtils.FormatDecimalPTBR(itemAdd.AtendimentoItem.Quantidade * itemAdd.ValorTotal, 2) + @"</td>
                    </tr>
                    ";
                }
                else if (itemAdd.ProdutoAdicionalTipo == ProdutoAdicionalTipoEnum.Removedor)
                {
                    // A removed row uses the same layout and total formula as an added row, with
                    // only the label and CSS class changed.
                    RemovidoTemplate +=
                    @"
                    <tr>
                        <td class='template-removido template-tipo'>Removido</td>
                        <td class='template-embalagem'>" + produtoAdicionalDesc + @"</td>
                        <td class='template-quantidade'>" + FormaterUtils.FormatDecimalFlex(itemAdd.Quantidade, null, true) + " X " + FormaterUtils.FormatDecimalPTBR(itemAdd.Valor, 2) + @" = </td>
                        <td class='template-valor-total'>" + FormaterUtils.FormatDecimalPTBR(itemAdd.AtendimentoItem.Quantidade * itemAdd.ValorTotal, 2) + @"</td>
                    </tr>
                    ";
                }
            }
            #endregion

            templateReturn = string.Format(tableTemplate, ProdutoAdicionalTemplate + AdicionadoTemplate + RemovidoTemplate);
            
            // The HTML is serialized, so it reaches the client as a JSON string literal and not as
            // raw markup.
            return JSON.Serialize(templateReturn);
        }
    }
}
