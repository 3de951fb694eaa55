/*
 * Answers grid tooltip requests through a single POST action, which finds a public method of this
 * controller by the name in the request and invokes it by reflection with the row's primary key
 * and, if present, an extra-parameters string. Each lookup method loads only the fields it needs
 * through EntityUtils or an entity manager. A private builder then turns the rows into an HTML
 * table or text, escaped with JavaScriptUtils.EscapeString. GetTooltip wraps the result in a
 * JavaScript assignment to tooltipResult, quoted or raw, and turns exceptions into a window.alert
 * script. Lookups return an empty string when there is nothing to show, and several return an
 * exception's message as the tooltip text.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializers;
using Ext.Net;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Operacoes.Agenda;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Agenda;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Enums.Produto;
using PelnoDex.Web.MVC.Controllers;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using Veltatec.Data;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using Veltatec.Data.Framework;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Controllers.Operacaoes.Atendimento
{
    /// <summary>
    /// Every public instance method here that takes one string, or two strings, and returns a
    /// string can be reached by name through GetTooltip. Renaming such a method or changing its
    /// parameters changes what clients can request.
    /// </summary>
    public class GridTooltipController : BaseAuthenticatedApiController
    {
        public const string NO_TOOLTIP = "isNoTooltip";

        /// <summary>
        /// Returns a JavaScript snippet rather than data. A successful call defines tooltipResult,
        /// and any failure yields a window.alert call instead, so the client evaluates the response
        /// in both cases.
        /// </summary>
        [System.Web.Http.HttpPost]
        public string GetTooltip(GridTooltipServiceRequest data)
        {
            try
            {
                var primaryKey = data.PrimaryKey;

                var methodName = data.TooltipMethod;
                var controllerType = GetType();
                // Type.GetMethod(string) matches public methods only and is case sensitive. When
                // nothing matches it returns null, which the check below turns into an alert.
                var mi = controllerType.GetMethod(methodName);
                if (mi == null)
                    throw new Exception("Método inválido.");

                string returnStr = null;
                // The argument count is chosen by ExtraParams. When it is empty the target is
                // called with the key alone and must take one parameter. Otherwise it gets the key
                // plus the raw extra string, as UltimasCincoVendasDoProdutoPorClienteExtraParam
                // expects. A count mismatch makes Invoke throw, which ends in the general catch.
                if (StringUtils.IsEmpty(data.ExtraParams))
                    returnStr = (string)mi.Invoke(this, new[] { primaryKey });
                else
                    returnStr = (string)mi.Invoke(this, new[] { primaryKey, data.ExtraParams });

                string jsonResult = null;
                // Raw mode emits the returned text as a JavaScript expression, which suits JSON
                // such as the GetCompromissos output. The default mode wraps the text in double
                // quotes, so "abc" becomes var tooltipResult = "abc";. This is why the HTML
                // builders escape their output before returning it.
                if (data.IsRawResponse)
                    jsonResult = string.Format("var tooltipResult = {0};", returnStr);
                else
                    jsonResult = string.Format("var tooltipResult = \"{0}\";", returnStr);

                return jsonResult;
            }
            catch (KeyNotFoundException ex)
            {
                // The doubled backslashes produce \n\n in the script, so the alert shows the
                // message, a blank line, and then the requested method name.
                return string.Format("window.alert(\"{0}\\n\\nTooltip Method: {1}\");"
                    , ex.Message
                    , data.TooltipMethod
                );
            }
            catch (Exception ex)
            {
                // The message goes through ToJavaScript because it is placed inside a
                // double-quoted JavaScript string.
                return string.Format("window.alert(\"{0}\");", ex.Message.ToJavaScript());
            }

        }

        /// <summary>
        /// Lists the descriptions of every reference registered for the product package identified
        /// by the key, one per line.
        /// </summary>
        public string AtendimentoProdutoReferencia(string primaryKey)
        {
            var produtoConsulta = new ProdutoConsultaVW();
            // Only the key is set on the view instance. The criteria below reads
            // ProdutoEmbalagem.Id from it, so no view row is fetched.
            produtoConsulta.SetPrimaryKey(primaryKey);
            var produtoReferenciaVO = new ProdutoReferenciaVO();

            // Fetches just Descricao for the references whose package matches the key's package.
            // The result is empty when there are none.
            var produtoReferenciaList = EntityUtils.GetAll(produtoReferenciaVO, ExpressionList.New(
                 () => produtoReferenciaVO.Descricao
                ), DetachedCriteria.New(
                () => produtoReferenciaVO.ProdutoEmbalagem.Id == produtoConsulta.ProdutoEmbalagem.Id
                ));

            StringBuilder descricaoReferencia = new StringBuilder();
            foreach (ProdutoReferenciaVO produtoReferencia in produtoReferenciaList)
            {
                // Each description is escaped before it is appended, because the joined text ends
                // up inside the quoted tooltipResult string.
                descricaoReferencia.AppendLine(JavaScriptUtils.EscapeString(produtoReferencia.Descricao));
            }

            // AppendLine adds Environment.NewLine after every entry, and this replace turns each
            // one into a break. References "A" and "B" give "A<br />B<br />", and an empty list
            // gives an empty string.
            string resultado = descricaoReferencia.ToString().Replace(Environment.NewLine, "<br />");
            return resultado;
        }

        /// <summary>
        /// Returns the logged-in user's appointments for one day as a JSON array holding only
        /// DataInicio and Titulo. The parameter is a date string rather than an entity key.
        /// </summary>
        public string GetCompromissos(string dataString)
        {
            try
            {
                // The company and user come from the session, not from the request body, so the
                // result always reflects whoever is logged in.
                var idEmpresa = PageUtils.GetEmpresaLogada(SessionState);
                var usuario = PageUtils.GetUsuarioLogado(SessionState);

                // DateTime.Parse follows the current culture. Text it cannot read throws
                // FormatException, which reaches GetTooltip's alert.
                DateTime data = DateTime.Parse(dataString);

                // The same date is passed as both the start and the end of the range, which limits
                // the query to that single day.
                IList<AgendaCompromissoVO> compromissoList = AgendaBusiness.GetCompromissos(idEmpresa, usuario, data, data);
                var compromisso = new AgendaCompromissoVO();
                // Only the two listed properties are serialized. Adding a field to the tooltip
                // means adding its expression here.
                var serializedList = DynamicSerializer.EntitySerializeList(
                    compromissoList
                    , ExpressionList.New(
                        () => compromisso.DataInicio
                        , () => compromisso.Titulo
                ));

                var serializedString = JSON.Serialize(serializedList);

                return serializedString;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Describes why an atendimento was cancelled. It loads the atendimento by the key in the
        /// string, reading just JustificativaCancelamento and the company id.
        /// </summary>
        public string DesistenciaMotivoAtendimento(string dataString)
        {
            var atendimento = new AtendimentoVO();
            var atendimentoCriteria = EntityUtils.GetEntityByCriteria(
                atendimento
                , ExpressionList.New(
                    () => atendimento.JustificativaCancelamento
                    , () => atendimento.Empresa.Id
                )
                , DetachedCriteria.NewFromKeys<AtendimentoVO>(atendimento, dataString)
            );

            // A null JustificativaCancelamento means no cancellation record is linked, so the
            // tooltip is empty.
            if (atendimentoCriteria.JustificativaCancelamento==null)
                return "";

            // The company is passed along because the cancellation record is matched by both id
            // and company.
            return GetDesistenciaMotivo(atendimentoCriteria.JustificativaCancelamento, atendimentoCriteria.Empresa);
        }

        /// <summary>
        /// Gives the same cancellation tooltip for an atendimento item. The item has its own
        /// JustificativaCancelamento, but the company is reached through its parent atendimento.
        /// </summary>
        public string DesistenciaMotivoAtendimentoItem(string dataString)
        {
            var atendimentoItem = new AtendimentoItemVO();
            var atendimentoItemCriteria = EntityUtils.GetEntityByCriteria(
                atendimentoItem
                , ExpressionList.New(
                    () => atendimentoItem.JustificativaCancelamento
                    , () => atendimentoItem.Atendimento.Empresa.Id
                )
                , DetachedCriteria.NewFromKeys<AtendimentoItemVO>(atendimentoItem, dataString)
            );

            if (atendimentoItemCriteria.JustificativaCancelamento == null)
                return "";

            // The company from the parent atendimento is the one used to filter the cancellation
            // record.
            return GetDesistenciaMotivo(atendimentoItemCriteria.JustificativaCancelamento, atendimentoItemCriteria.Atendimento.Empresa);
        }

        /// <summary>
        /// A venda has no cancellation field of its own, so both the justification and the company
        /// are read from its atendimento.
        /// </summary>
        public string DesistenciaMotivoVenda(string dataString)
        {
            var venda = new VendaVO();
            var vendaCriteria = EntityUtils.GetEntityByCriteria(
                venda
                , ExpressionList.New(
                    () => venda.Atendimento.JustificativaCancelamento
                    , () => venda.Atendimento.Empresa.Id
                )
                , DetachedCriteria.NewFromKeys<VendaVO>(venda, dataString)
            );

            if (vendaCriteria.Atendimento.JustificativaCancelamento == null)
                return "";

            return GetDesistenciaMotivo(vendaCriteria.Atendimento.JustificativaCancelamento, vendaCriteria.Atendimento.Empresa);
        }

        /// <summary>
        /// Pre-sales follow the venda pattern: the cancellation data lives on the linked
        /// atendimento.
        /// </summary>
        public string DesistenciaMotivoPreVenda(string dataString)
        {
            var preVenda = new PreVendaVO();
            var preVendaCriteria = EntityUtils.GetEntityByCriteria(
                preVenda
                , ExpressionList.New(
                    () => preVenda.Atendimento.JustificativaCancelamento
                    , () => preVenda.Atendimento.Empresa.Id
                )
                , DetachedCriteria.NewFromKeys<PreVendaVO>(preVenda, dataString)
            );

            if (preVendaCriteria.Atendimento.JustificativaCancelamento == null)
                return "";

            return GetDesistenciaMotivo(preVendaCriteria.Atendimento.JustificativaCancelamento, preVendaCriteria.Atendimento.Empresa);
        }

        /// <summary>
        /// DAV rows also take their cancellation justification and company from the linked
        /// atendimento, then reuse the shared formatter.
        /// </summary>
        public string DesistenciaMotivoDav(string dataString)
        {
            var dav = new DavVO();
            var davCriteria = EntityUtils.GetEntityByCriteria(
                dav
                , ExpressionList.New(
                    () => dav.Atendimento.JustificativaCancelamento
                    , () => dav.Atendimento.Empresa.Id
                )
                , DetachedCriteria.NewFromKeys<DavVO>(dav, dataString)
            );

            if (davCriteria.Atendimento.JustificativaCancelamento == null)
                return "";

            return GetDesistenciaMotivo(davCriteria.Atendimento.JustificativaCancelamento, davCriteria.Atendimento.Empresa);
        }

        /// <summary>
        /// JustificativaCancelamento is used as the id of an AtendimentoDesistenciaVO within the
        /// same company. The matched record's reason, note, user and timestamp are rendered as
        /// labelled HTML lines.
        /// </summary>
        private string GetDesistenciaMotivo(double? justificativaCancelamento, EmpresaVO empresa)
        {
            var atendimentoDesistencia = new AtendimentoDesistenciaVO();
            // FirstOrDefault keeps a single record even if the id and company filter returned
            // several, and yields null when it returned none.
            var atendimentoDesistenciaVO = EntityUtils.GetAll(
                atendimentoDesistencia
                , ExpressionList.New(() => atendimentoDesistencia.AtendimentoDesistenciaMotivo.Id  
                            , () => atendimentoDesistencia.AtendimentoDesistenciaMotivo.Descricao       
                            , () => atendimentoDesistencia.Observacao                              
                            , () => atendimentoDesistencia.Usuario.Nome                            
                            , () => atendimentoDesistencia.DataHora)
                , DetachedCriteria.New(
                    () => atendimentoDesistencia.Id == justificativaCancelamento
                    , () => atendimentoDesistencia.Empresa.Id == empresa.Id
                    )
            ).FirstOrDefault();

            // A justification id with no matching record in this company produces an empty tooltip
            // rather than an error.
            if (atendimentoDesistenciaVO == null)
                return "";

            // The whole formatted block is escaped at once, so the literal HTML tags and the
            // values from the record can sit inside GetTooltip's double quotes.
            return JavaScriptUtils.EscapeString(
                    string.Format("<b>CANCELAMENTO</b><br /><b>Descrição:</b> {0}<br /><b>Observação:</b> {1}<br /><b>Usuário:</b> {2}<br /><b>Data:</b> {3}"
                    , atendimentoDesistenciaVO.AtendimentoDesistenciaMotivo.Descricao
                    , atendimentoDesistenciaVO.Observacao
                    , atendimentoDesistenciaVO.Usuario.Nome
                    , FormaterUtils.FormatDateTimeSimple(atendimentoDesistenciaVO.DataHora)
                )
            );
        }
        /// <summary>
        /// Lists the additions, removals and modifications attached to one atendimento item. The
        /// key is only set on a fresh instance to supply the item id for the filter.
        /// </summary>
        public string AdicionaisRemovedoresModificadoresAtendimentoItem(string dataString)
        {
            var atendimentoItem = new AtendimentoItemVO();
            atendimentoItem.SetPrimaryKey(dataString);
            var atendimentoItemAdicional = new AtendimentoItemAdicionalVO();

            // Besides the item's own fields, this loads the descriptions reached through both the
            // modifier path and the category-item path, plus the parent item's Quantidade used in
            // every total.
            var atendimentoItemAdicionalList = EntityUtils.GetAll(atendimentoItemAdicional, ExpressionList.New(
                         () => atendimentoItemAdicional.Id
                        ,() => atendimentoItemAdicional.ProdutoAdicionalTipo
                        ,() => atendimentoItemAdicional.ProdutoEmbalagemBase.Descricao
                        ,() => atendimentoItemAdicional.ProdutoAdicionalCategoriaItemModificador.ProdutoAdicional.Descricao
                        ,() => atendimentoItemAdicional.ProdutoAdicionalCategoriaItem.ProdutoAdicional.Descricao
                        ,() => atendimentoItemAdicional.ProdutoAdicionalCategoriaItem.ProdutoAdicional.ProdutoEmbalagemBase.Descricao
                        ,() => atendimentoItemAdicional.Quantidade
                        ,() => atendimentoItemAdicional.Valor
                        ,() => atendimentoItemAdicional.ValorTotal
                        ,() => atendimentoItemAdicional.AtendimentoItem.Quantidade
                    ), DetachedCriteria.New(
                        () => atendimentoItemAdicional.AtendimentoItem.Id == atendimentoItem.Id
                 
                ));

            // An item without adicionais gives an empty tooltip instead of an empty table.
            if (atendimentoItemAdicionalList.Count == 0)
                return "";

            return GetAtendimentoItemAdicional(atendimentoItemAdicionalList);
        }

        /// <summary>
        /// Builds one table row per adicional into three buckets and joins them in a fixed order:
        /// modified, then added, then removed. That order holds whatever the order of the list.
        /// Rows whose ProdutoAdicionalTipo is none of the three produce nothing.
        /// </summary>
        private string GetAtendimentoItemAdicional(IList<AtendimentoItemAdicionalVO> atendimentoItemAdicionalList)
        {
            var divToolTip = " <table class='template-tooltip-adicionais-itens'>{0}</table>";

            var divItensAdicionado = "";
            var divItensRemovido = "";
            var divItensModificado = "";

            foreach (AtendimentoItemAdicionalVO atendimentoItemAdicional in atendimentoItemAdicionalList)
            {
                // The label shown in every row, whatever its kind, is the adicional's own ToString
                // text. It stays empty when that text is empty.
                var strRemovedor = "";
                if (!StringUtils.IsEmpty(atendimentoItemAdicional.ToString()))
                {
                    strRemovedor = atendimentoItemAdicional.ToString();
                }               

                // A modifier row shows "label -> modifier description" and leaves the quantity
                // cell blank.
                if (atendimentoItemAdicional.ProdutoAdicionalTipo == ProdutoAdicionalTipoEnum.Modificador)
                {
                    var strModificador = "";
                    // The modifier's ProdutoAdicional description is read through the modifier
                    // path. It stays empty when that description is empty.
                    if (!StringUtils.IsEmpty(atendimentoItemAdicional.ProdutoAdicionalCategoriaItemModificador.ProdutoAdicional.Descricao.ToString()))
                    {
                        strModificador = atendimentoItemAdicional.ProdutoAdicionalCategoriaItemModificador.ProdutoAdicional.Descricao.ToString();
                    }
                    // The total is the parent item quantity times ValorTotal. For example, an item
                    // quantity of 2 and a ValorTotal of 1.5 print 3,00 in PT-BR format.
                    divItensModificado += @"
                    <tr>
                        <td class='template-tooltip-modificado template-tooltip-tipo'>Modificado</td>
                        <td class ='template-tooltip-embalagem'>" + strRemovedor + " -> " + strModificador + @"</td>
                        <td class='template-tooltip-quantidade'></td>
                        <td class='template-tooltip-valor-total'>" + FormaterUtils.FormatDecimalPTBR(atendimentoItemAdicional.AtendimentoItem.Quantidade * atendimentoItemAdicional.ValorTotal) + @"</td>
                    </tr>
                    ";
                }
                else if (atendimentoItemAdicional.ProdutoAdicionalTipo == ProdutoAdicionalTipoEnum.Adicional)
                {
                    // An added row shows the factors as "item quantity X adicional quantity X unit
                    // value =". The total cell is still computed as item quantity times
                    // ValorTotal, not from those printed factors.
                    divItensAdicionado += @"
                    <tr>
                        <td class='template-tooltip-adicionado template-tooltip-tipo'>Adicionado</td>
                        <td class='template-tooltip-embalagem'>" + strRemovedor + @"</td>
                        <td class='template-tooltip-quantidade'> " + FormaterUtils.FormatDecimalFlex(atendimentoItemAdicional.AtendimentoItem.Quantidade) + " X "
                           + FormaterUtils.FormatDecimalFlex(atendimentoItemAdicional.Quantidade) +" X "+ FormaterUtils.FormatDecimalPTBR(atendimentoItemAdicional.Valor) + @" = </td>
                        <td class='template-tooltip-valor-total'>" + FormaterUtils.FormatDecimalPTBR(atendimentoItemAdicional.AtendimentoItem.Quantidade * atendimentoItemAdicional.ValorTotal) + @"</td>
                    </tr>
                    ";
                }
                else if (atendimentoItemAdicional.ProdutoAdicionalTipo == ProdutoAdicionalTipoEnum.Removedor)
                {
                    // A removed row uses the same layout and the same total formula as an added
                    // row. Only the CSS class and the caption differ.
                    divItensRemovido += @"
                    <tr>
                        <td class='template-tooltip-removido template-tooltip-tipo'>Removido</td>
                        <td class='template-tooltip-embalagem'>" + strRemovedor + @"</td>
                        <td class='template-tooltip-quantidade'> " + FormaterUtils.FormatDecimalFlex(atendimentoItemAdicional.AtendimentoItem.Quantidade) + " X "
                          + FormaterUtils.FormatDecimalFlex(atendimentoItemAdicional.Quantidade) +" X "+ FormaterUtils.FormatDecimalPTBR(atendimentoItemAdicional.Valor) + @" = </td>
                        <td class='template-tooltip-valor-total'>" + FormaterUtils.FormatDecimalPTBR(atendimentoItemAdicional.AtendimentoItem.Quantidade * atendimentoItemAdicional.ValorTotal) + @"</td>
                    </tr>
                    ";
                }
            }

            // The buckets fill the single table placeholder, and the whole string is then escaped
            // for the quoted response.
            var toolTip = JavaScriptUtils.EscapeString(string.Format(divToolTip, divItensModificado + divItensAdicionado + divItensRemovido));

            return toolTip;
        }

        /// <summary>
        /// Shows the output items of the production operation behind an atendimento item's
        /// technical sheet. It first loads the item to get that operation's id and company.
        /// </summary>
        public string FichaTecnicaProducaoOperacaoAtendimentoItem(string dataString)
        {
            var atendimentoItemVO = new AtendimentoItemVO();

            var atendimentoItem = EntityUtils.GetEntityByCriteria(
                atendimentoItemVO
                , ExpressionList.New(
                    () => atendimentoItemVO.Id
                    , () => atendimentoItemVO.FichaTecnicaProducaoOperacao.ProducaoOperacao.Id
                    , () => atendimentoItemVO.FichaTecnicaProducaoOperacao.ProducaoOperacao.Empresa.Id
                )
                , DetachedCriteria.NewFromKeys<AtendimentoItemVO>(atendimentoItemVO, dataString)
            );

            // The list starts empty, so an item without a technical sheet falls through to the
            // empty-string return below.
            IList<FichaTecnicaProducaoOperacaoSaidaItemVO> fichaTecnicaProducaoOperacaoSaidaItemList = new List<FichaTecnicaProducaoOperacaoSaidaItemVO>();

            if (atendimentoItem.FichaTecnicaProducaoOperacao != null)
            {
                var fichaTecnicaProducaoOperacaoSaidaItemVO = new FichaTecnicaProducaoOperacaoSaidaItemVO();

                // Output items are matched by the production operation's id and its company, both
                // taken from the loaded item.
                fichaTecnicaProducaoOperacaoSaidaItemList = EntityUtils.GetAll(
                    fichaTecnicaProducaoOperacaoSaidaItemVO
                    , ExpressionList.New(
                        () => fichaTecnicaProducaoOperacaoSaidaItemVO.ProdutoEmbalagem.Descricao
                        , () => fichaTecnicaProducaoOperacaoSaidaItemVO.QuantidadeSolicitada
                        , () => fichaTecnicaProducaoOperacaoSaidaItemVO.QuantidadeFichaTecnica
                        , () => fichaTecnicaProducaoOperacaoSaidaItemVO.IsInfluenciadaAdicionais
                    )
                    , DetachedCriteria.New(
                        () => fichaTecnicaProducaoOperacaoSaidaItemVO.FichaTecnicaProducaoOperacao.ProducaoOperacao.Id == atendimentoItem.FichaTecnicaProducaoOperacao.ProducaoOperacao.Id
                        , () => fichaTecnicaProducaoOperacaoSaidaItemVO.FichaTecnicaProducaoOperacao.ProducaoOperacao.Empresa.Id == atendimentoItem.FichaTecnicaProducaoOperacao.ProducaoOperacao.Empresa.Id
                    ));
            }



            if (fichaTecnicaProducaoOperacaoSaidaItemList.Count == 0)
                return "";

            return GetFichaTecnicaProducaoOperacaoSaidaItem(fichaTecnicaProducaoOperacaoSaidaItemList);
        }

        /// <summary>
        /// Renders each output item as an icon cell, the package description and a quantity. The
        /// quantity is QuantidadeSolicitada times QuantidadeFichaTecnica, so 3 and 0.25 give 0,75.
        /// </summary>
        public string GetFichaTecnicaProducaoOperacaoSaidaItem(IList<FichaTecnicaProducaoOperacaoSaidaItemVO> fichaTecnicaProducaoOperacaoSaidaItemList)
        {
            var divToolTip = " <table class='template-tooltip-ficha-tecnica-itens'>{0}</table>";

            var divItensAdicionado = "";
            foreach (FichaTecnicaProducaoOperacaoSaidaItemVO fichaTecnica in fichaTecnicaProducaoOperacaoSaidaItemList)
            {
                var replaceValor = "";
                // Items influenced by adicionais get an extra CSS class on the first cell. Other
                // items keep just the base class, so no icon appears.
                if (fichaTecnica.IsInfluenciadaAdicionais)
                {
                    replaceValor = @"css-class-icon-Adicionais";
                }

                divItensAdicionado += @"
                    <tr>
                        <td class='template-tooltip-influenciada-adicionais "+ replaceValor +@"'></td>
                        <td class ='template-tooltip-embalagem'>" + fichaTecnica.ProdutoEmbalagem.Descricao + @"</td>
                        <td class='template-tooltip-valor-total'>" + FormaterUtils.FormatDecimalPTBR(fichaTecnica.QuantidadeSolicitada * fichaTecnica.QuantidadeFichaTecnica) + @"</td>
                    </tr>
                    ";
            }

            // The rows fill the table placeholder, and the result is escaped as a whole for the
            // quoted response.
            var toolTip = JavaScriptUtils.EscapeString(string.Format(divToolTip, divItensAdicionado));

            return toolTip;
        }

        /// <summary>
        /// Returns an img tag for the product behind a consultation-view row, using the
        /// AtendimentoTablet image configuration. The lookups run on a dedicated entity manager
        /// that is disposed when the using block ends.
        /// </summary>
        public string AtendimentoProdutoImagem(string dataString)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var produtoConsultaVW = new ProdutoConsultaVW();

                    var produtoConsulta = EntityUtils.GetEntityByCriteria(
                        em
                        , produtoConsultaVW,
                         ExpressionList.New(
                             () => produtoConsultaVW.ProdutoEmbalagem.Id,
                             () => produtoConsultaVW.ProdutoEmbalagem.Descricao,
                             () => produtoConsultaVW.ProdutoEmbalagem.Produto.Id
                             ),
                         DetachedCriteria.NewFromKeys<ProdutoConsultaVW>(produtoConsultaVW, dataString)
                         );

                    // ImagemUtils builds the image address from the current request URI and the
                    // product id. An empty result means the product has no image to show.
                    string urlImagem = ImagemUtils.GetImagemItem(em, base.Request.RequestUri, produtoConsulta.ProdutoEmbalagem.Produto.Id, Enums.ImageConfigEnum.AtendimentoTablet);

                    if (!StringUtils.IsEmpty(urlImagem))
                    {
                        // The width is fixed at 298 pixels, and the package description is escaped
                        // before it goes into the alt attribute.
                        return @"<img style='margin-left: -5px; width: 298px;' src='" + urlImagem + "' alt='" + JavaScriptUtils.EscapeString(produtoConsulta.ProdutoEmbalagem.Descricao) + @"'>";
                    }
                }
                catch
                {
                    // Any failure in the lookup rolls the transaction back and falls through to
                    // the empty return, so a broken image lookup just shows no tooltip.
                    em.RollbackTransaction();
                }
            }
            // Reached when no image URL was found or when an exception was caught.
            return "";
        }
        /// <summary>
        /// Same image tooltip for the default price-table product view. Here the product is reached
        /// through ProdutoEstoque, and the CadastroProduto image configuration is used.
        /// </summary>
        public string CadastroProdutoImagem(string dataString)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var produtoCadastroTabelaPadraoVW = new ProdutoCadastroTabelaPadraoVW();

                    var produtoConsulta = EntityUtils.GetEntityByCriteria(
                        em
                        , produtoCadastroTabelaPadraoVW,
                         ExpressionList.New(
                             () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.ProdutoEmbalagem.Id,
                             () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.ProdutoEmbalagem.Descricao,
                             () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.ProdutoEmbalagem.Produto.Id
                             ),
                         DetachedCriteria.NewFromKeys<ProdutoCadastroTabelaPadraoVW>(produtoCadastroTabelaPadraoVW, dataString)
                         );

                    string urlImagem = ImagemUtils.GetImagemItem(em, base.Request.RequestUri, produtoConsulta.ProdutoEstoque.ProdutoEmbalagem.Produto.Id, Enums.ImageConfigEnum.CadastroProduto);

                    if (!StringUtils.IsEmpty(urlImagem))
                    {
                        return @"<img style='margin-left: -5px; width: 298px;' src='" + urlImagem + "' alt='" + JavaScriptUtils.EscapeString(produtoConsulta.ProdutoEstoque.ProdutoEmbalagem.Descricao) + @"'>";
                    }
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
            return "";
        }

        /// <summary>
        /// Shows the net unit prices of this client's five most recent confirmed purchases of the
        /// item's package. When the history is hidden or empty, it shows the item's own net unit
        /// price instead.
        /// </summary>
        public string UltimasCincoVendasDoProdutoPorCliente(string dataString)
        {
            try
            {
                var atendimentoItemVO = new AtendimentoItemVO();
                var atendimentoItem = EntityUtils.GetEntityByCriteria(
                atendimentoItemVO
                , ExpressionList.New(
                    () => atendimentoItemVO.Id
                    , () => atendimentoItemVO.ValorUnitarioLiquido
                    , () => atendimentoItemVO.ProdutoEmbalagem.Id
                    , () => atendimentoItemVO.Atendimento.Empresa.Id
                    , () => atendimentoItemVO.Atendimento.Cliente.Id
                    ,() => atendimentoItemVO.Atendimento.Vendedor.Id
                    , () => atendimentoItemVO.Atendimento.Vendedor.IsMostrarUltimosValoresProduto
                )
                , DetachedCriteria.NewFromKeys<AtendimentoItemVO>(atendimentoItemVO, dataString));
                // The general consumer client configured for the company is compared against the
                // atendimento's client.
                var clienteConsumidorGeral = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(atendimentoItem.Atendimento.Empresa);

                // History is shown only when a general consumer client is configured, the
                // atendimento belongs to a different client, and the seller has
                // IsMostrarUltimosValoresProduto set. Otherwise the else branch supplies the
                // fallback price.
                if ((clienteConsumidorGeral != null && !clienteConsumidorGeral.PrimaryKey.Equals(atendimentoItem.Atendimento.Cliente.PrimaryKey)) && atendimentoItem.Atendimento.Vendedor.IsMostrarUltimosValoresProduto)
                {
                    // These conditions match items of the same client, company and package that
                    // are still in the Ativo state.
                    var atendimentoItemCriteria = DetachedCriteria.New(
                            () => atendimentoItemVO.Atendimento.Cliente.Id == atendimentoItem.Atendimento.Cliente.Id
                            , () => atendimentoItemVO.Atendimento.Empresa.Id == atendimentoItem.Atendimento.Empresa.Id
                            , () => atendimentoItemVO.ProdutoEmbalagem.Id == atendimentoItem.ProdutoEmbalagem.Id
                            , () => atendimentoItemVO.Estado == AtendimentoItemVO.EnumEstado.Ativo
                        );
                    // The Disjunction ORs the four confirmed atendimento states, and adding it to
                    // the criteria's Conjunction ANDs that group with the conditions above.
                    var junction = new Disjunction();
                    junction.Add(() => atendimentoItemVO.Atendimento.Estado == AtendimentoVO.EnumEstado.ConfirmadoIntegraoBackoffice);
                    junction.Add(() => atendimentoItemVO.Atendimento.Estado == AtendimentoVO.EnumEstado.ConfirmadoIntegraoECF);
                    junction.Add(() => atendimentoItemVO.Atendimento.Estado == AtendimentoVO.EnumEstado.Confirmado);
                    junction.Add(() => atendimentoItemVO.Atendimento.Estado == AtendimentoVO.EnumEstado.ConfirmadoParcial);
                    atendimentoItemCriteria.Conjunction.Add(junction);

                    // Sorting by atendimento date descending with a limit of 5 keeps only the
                    // newest five sales.
                    var ultimosCincoAtendimentoItem = EntityUtils.GetAll(
                       atendimentoItemVO
                        , ExpressionList.New(
                            () => atendimentoItemVO.Atendimento.DataHora
                            , () => atendimentoItemVO.ProdutoEmbalagem.Id
                            , () => atendimentoItemVO.ValorUnitarioLiquido
                        )
                        , atendimentoItemCriteria
                        , OrderByDesc.New(() => atendimentoItemVO.Atendimento.DataHora)
                        , 5
                    );
                    // With no earlier sales the tooltip is just the current net unit price, for
                    // example 12,50. Otherwise it is the history table.
                    var toolTip = ultimosCincoAtendimentoItem.Count == 0? FormaterUtils.FormatDecimalPTBR(atendimentoItem.ValorUnitarioLiquido) : GetUltimasCincoVendasDoProdutoPorCliente(ultimosCincoAtendimentoItem);
                    return toolTip;
                }
                else
                {
                    // The fallback price travels as an exception message, so the catch below
                    // returns it as ordinary tooltip text.
                    throw new Exception(FormaterUtils.FormatDecimalPTBR(atendimentoItem.ValorUnitarioLiquido));
                }

            }
            catch(Exception ex)
            {
                // Any exception's message becomes the tooltip, including both the price from the
                // else branch and real lookup failures.
                return ex.Message;
            }
        }

        /// <summary>
        /// Variant of the five-last-sales tooltip for rows that are not yet saved items. The key
        /// identifies a consultation-view row, and seller, client and company come from the extra
        /// JSON string.
        /// </summary>
        public string UltimasCincoVendasDoProdutoPorClienteExtraParam(string dataString, string extraParamJson)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    var produtoConsultaVW = new ProdutoConsultaVW();

                    // Only the package id and PrecoVenda are loaded. PrecoVenda serves as the
                    // fallback in place of an item's net price.
                    var produtoConsulta = EntityUtils.GetEntityByCriteria(
                        em
                        , produtoConsultaVW,
                         ExpressionList.New(
                             () => produtoConsultaVW.ProdutoEmbalagem.Id,
                             () => produtoConsultaVW.PrecoVenda
                             ),
                         DetachedCriteria.NewFromKeys<ProdutoConsultaVW>(produtoConsultaVW, dataString)
                         );

                    // The extra string must be JSON with numeric VendedorId, ClienteId and
                    // EmpresaId members, for example
                    // {"VendedorId":3,"ClienteId":10,"EmpresaId":1}. Any failure reading them ends
                    // in the catch below.
                    dynamic ExtraParam = JSON.Deserialize(extraParamJson);

                    var vendedorId = (double)ExtraParam.VendedorId;
                    var clienteId = (double)ExtraParam.ClienteId;
                    var empresaId = (double)ExtraParam.EmpresaId;

                    var vendedorEntity = new VendedorVO();
                    // Only IsMostrarUltimosValoresProduto is loaded for the seller, because it is
                    // the only seller field the decision uses.
                    var vendedor = VendedorBusiness.GetVendedor(vendedorId, em, ExpressionList.New(
                         () => vendedorEntity.IsMostrarUltimosValoresProduto
                     ));

                    var cliente = ClienteBusiness.GetCliente(clienteId, em);
                    var empresa = EmpresaBusiness.GetEmpresa(empresaId, em);

                    var atendimentoItemVO = new AtendimentoItemVO();

                    var clienteConsumidorGeral = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(empresa);

                    // The same display rule applies: a general consumer client must be configured
                    // and must differ from this client, and the seller flag must be set.
                    if ((clienteConsumidorGeral != null && !clienteConsumidorGeral.PrimaryKey.Equals(cliente.PrimaryKey)) && vendedor.IsMostrarUltimosValoresProduto)
                    {
                        var atendimentoItemCriteria = DetachedCriteria.New(
                                () => atendimentoItemVO.Atendimento.Cliente.Id == cliente.Id
                                , () => atendimentoItemVO.Atendimento.Empresa.Id == empresa.Id
                                , () => atendimentoItemVO.ProdutoEmbalagem.Id == produtoConsulta.ProdutoEmbalagem.Id
                                , () => atendimentoItemVO.Estado == AtendimentoItemVO.EnumEstado.Ativo
                            );
                        var junction = new Disjunction();
                        junction.Add(() => atendimentoItemVO.Atendimento.Estado == AtendimentoVO.EnumEstado.ConfirmadoIntegraoBackoffice);
                        junction.Add(() => atendimentoItemVO.Atendimento.Estado == AtendimentoVO.EnumEstado.ConfirmadoIntegraoECF);
                        junction.Add(() => atendimentoItemVO.Atendimento.Estado == AtendimentoVO.EnumEstado.Confirmado);
                        junction.Add(() => atendimentoItemVO.Atendimento.Estado == AtendimentoVO.EnumEstado.ConfirmadoParcial);
                        atendimentoItemCriteria.Conjunction.Add(junction);

                        // The entity manager's GetAllList takes the ordering before the field
                        // list, unlike EntityUtils.GetAll above. It still returns the newest five
                        // matches.
                        var ultimosCincoAtendimentoItem = em.GetAllList(
                            atendimentoItemVO
                            , OrderByDesc.New(() => atendimentoItemVO.Atendimento.DataHora)
                            , ExpressionList.New(
                                () => atendimentoItemVO.Atendimento.DataHora
                                , () => atendimentoItemVO.ProdutoEmbalagem.Id
                                , () => atendimentoItemVO.ValorUnitarioLiquido
                            )
                            ,  atendimentoItemCriteria
                            , 5
                        );
                        // An empty history shows the package's PrecoVenda. Otherwise it shows the
                        // table of past sales.
                        var toolTip = ultimosCincoAtendimentoItem.Count == 0 ? FormaterUtils.FormatDecimalPTBR(produtoConsulta.PrecoVenda) : GetUltimasCincoVendasDoProdutoPorCliente(ultimosCincoAtendimentoItem);
                        return toolTip;
                    }
                    else
                    {
                        // As in the item-based version, the fallback price is delivered through
                        // the exception message returned by the catch.
                        throw new Exception(FormaterUtils.FormatDecimalPTBR(produtoConsulta.PrecoVenda));
                    }
                }
                catch(Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// Builds one row per past sale with the atendimento date and the net unit price, reusing
        /// the technical-sheet table class for layout.
        /// </summary>
        private string GetUltimasCincoVendasDoProdutoPorCliente(IList<AtendimentoItemVO> ultimosCincoAtendimentoItem)
        {
            var divToolTip = " <table class='template-tooltip-ficha-tecnica-itens'>{0}</table>";

            var divItensAdicionado = "";
            foreach (AtendimentoItemVO atendimentoItemVO in ultimosCincoAtendimentoItem)
            {
                divItensAdicionado += @"
                    <tr>
                        <td class=''></td>
                        <td class ='template-tooltip-embalagem'>" + FormaterUtils.FormatDate(atendimentoItemVO.Atendimento.DataHora) + @"</td>
                        <td class='template-tooltip-valor-total'>" + FormaterUtils.FormatDecimalPTBR(atendimentoItemVO.ValorUnitarioLiquido) + @"</td>
                    </tr>
                    ";
            }

            // The rows are joined into the table, and the result is escaped once for the quoted
            // response.
            var toolTip = JavaScriptUtils.EscapeString(string.Format(divToolTip, divItensAdicionado));

            return toolTip;
        }


        /// <summary>
        /// Lists the current stock of the row's package in every company that has a stock record
        /// for it, since the stock criteria has no company filter.
        /// </summary>
        public string EstoquePorEmpresa(string dataString)
        {
            try
            {
                var produtoConsultaVW = new ProdutoConsultaVW();

                // The view row is loaded only to get the package id that the stock query filters
                // on.
                var produtoConsulta = EntityUtils.GetEntityByCriteria(
                    produtoConsultaVW,
                     ExpressionList.New(
                         () => produtoConsultaVW.ProdutoEmbalagem.Id
                         ),
                     DetachedCriteria.NewFromKeys<ProdutoConsultaVW>(produtoConsultaVW, dataString)
                     );

                var produtoEstoqueVO = new ProdutoEstoqueVO();
                var produtoEstoqueList = EntityUtils.GetAll(produtoEstoqueVO, ExpressionList.New(
                        () => produtoEstoqueVO.EstoqueAtual
                        , () => produtoEstoqueVO.Empresa.Id
                        , () => produtoEstoqueVO.Empresa.PessoaJuridica.Pessoa.NomeRazao
                        , () => produtoEstoqueVO.Empresa.PessoaJuridica.Pessoa.ApelidoFantasia
                    ), DetachedCriteria.New(
                        () => produtoEstoqueVO.ProdutoEmbalagem.Id == produtoConsulta.ProdutoEmbalagem.Id
                ));

                // A package with no stock records gives an empty tooltip.
                var retorno = produtoEstoqueList.Count == 0 ? "" : GetEstoquePorEmpresa(produtoEstoqueList);
                return retorno;
            }
            catch (Exception ex)
            {
                // Failures, such as a key that loads no view row, are returned as the tooltip
                // text.
                return ex.Message;
            }            
        }

        /// <summary>
        /// Same per-company stock tooltip, with the key resolved through the default price-table
        /// view and its ProdutoEstoque package.
        /// </summary>
        public string EstoquePorEmpresaTabelaPadrao(string dataString)
        {
            try
            {
                var produtoConsultaVW = new ProdutoCadastroTabelaPadraoVW();

                var produtoConsulta = EntityUtils.GetEntityByCriteria(
                    produtoConsultaVW,
                     ExpressionList.New(
                         () => produtoConsultaVW.ProdutoEstoque.ProdutoEmbalagem.Id
                         ),
                     DetachedCriteria.NewFromKeys<ProdutoCadastroTabelaPadraoVW>(produtoConsultaVW, dataString)
                     );

                var produtoEstoqueVO = new ProdutoEstoqueVO();
                var produtoEstoqueList = EntityUtils.GetAll(produtoEstoqueVO, ExpressionList.New(
                        () => produtoEstoqueVO.EstoqueAtual
                        , () => produtoEstoqueVO.Empresa.Id
                        , () => produtoEstoqueVO.Empresa.PessoaJuridica.Pessoa.NomeRazao
                        , () => produtoEstoqueVO.Empresa.PessoaJuridica.Pessoa.ApelidoFantasia
                    ), DetachedCriteria.New(
                        () => produtoEstoqueVO.ProdutoEmbalagem.Id == produtoConsulta.ProdutoEstoque.ProdutoEmbalagem.Id
                ));

                var retorno = produtoEstoqueList.Count == 0 ? "" : GetEstoquePorEmpresa(produtoEstoqueList);
                return retorno;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Each company row shows the id, the trade name and the stock figure. Positive stock is
        /// blue, negative stock is red, and zero keeps the default color.
        /// </summary>
        private string GetEstoquePorEmpresa(IList<ProdutoEstoqueVO> produtoEstoqueList)
        {
            var divToolTip = "<table class='template-tooltip-div-empresa-estoque'>{0}</table>";

            var divItensAdicionado = "";
            foreach (ProdutoEstoqueVO produtoEstoque in produtoEstoqueList)
            {
                string strLinhaStyle = "";
                if (produtoEstoque.EstoqueAtual > 0)
                {
                    strLinhaStyle = "style='color: #3366cc;'";
                }
                else if (produtoEstoque.EstoqueAtual < 0)
                {
                    strLinhaStyle = "style='color: #cc3333;'";
                }                

                // The {0:0} format prints the company id without decimals, so an id of 12 shows as
                // "12". The trade name is escaped before it is inserted.
                divItensAdicionado += string.Format(@"
                    <tr>
                        <td class=''></td>
                        <td class ='template-tooltip-empresa-nome'>{0:0} - {1}</td>
                        <td {2} class='template-tooltip-empresa-estoque'>{3}</td>
                    </tr>
                ",produtoEstoque.Empresa.Id, JavaScriptUtils.EscapeString(produtoEstoque.Empresa.PessoaJuridica.Pessoa.ApelidoFantasia),strLinhaStyle, FormaterUtils.FormatDecimalPTBR(produtoEstoque.EstoqueAtual));
            }

            // The assembled table is escaped as a whole so it fits inside the quoted tooltipResult
            // string.
            var toolTip = JavaScriptUtils.EscapeString(string.Format(divToolTip, divItensAdicionado));

            return toolTip;
        }

        /// <summary>
        /// Shows how a service item's commission is split among sellers. It loads only the item id
        /// and RateioComissao.
        /// </summary>
        public string RateioComissaoServicoItem(string dataString)
        {
            var servicoItemVO = new ServicoItemVO();

            var servicoItem = EntityUtils.GetEntityByCriteria(
                servicoItemVO
                , ExpressionList.New(
                        () => servicoItemVO.Id
                        , () => servicoItemVO.RateioComissao
                )
                , DetachedCriteria.NewFromKeys<ServicoItemVO>(servicoItemVO, dataString)
            );

            // A null RateioComissao means no split was recorded, so no tooltip is shown.
            if (servicoItem.RateioComissao == null)
                return "";

            return GetRateioComissaoServicoItem(servicoItem);
        }

        /// <summary>
        /// Loads every split entry of the service item and renders a "Comissões" header row
        /// followed by one row per seller, with the seller id, the name and the percentage.
        /// </summary>
        private string GetRateioComissaoServicoItem(ServicoItemVO servicoItem)
        {
            var servicoItemComissaoRateioVO = new ServicoItemComissaoRateioVO();

            var servicoItemComissaoRateioList = EntityUtils.GetAll(
                    servicoItemComissaoRateioVO
                    , ExpressionList.New(
                          () => servicoItemComissaoRateioVO.Vendedor.Id
                        , () => servicoItemComissaoRateioVO.Vendedor.PessoaFisica.Pessoa.NomeRazao
                        , () => servicoItemComissaoRateioVO.ComissaoPercentual
                    )
                    , DetachedCriteria.New(
                        () => servicoItemComissaoRateioVO.ServicoItem.Id == servicoItem.Id
                    )
            ).ToList();

            string divToolTip = @" 
                <table class='template-tooltip-ficha-tecnica-itens'> 
                    <tr>
                        <td colspan='2' style='font-weight: bold;'>Comissões</td>
                    </tr>                
                    {0}
                </table>";

            string divItens = "";

            foreach (ServicoItemComissaoRateioVO rateio in servicoItemComissaoRateioList)
            {
                // Each row prints the seller id without decimals, the name, and the percentage
                // formatted by FormatDecimalPTBR followed by a percent sign.
                divItens += string.Format(@"
                    <tr>
                        <td class=''></td>
                        <td class ='template-tooltip-embalagem'>{0:0} - {1}</td>
                        <td class='template-tooltip-valor-total'>{2}%</td>
                    </tr>
                    ", rateio.Vendedor.Id, rateio.Vendedor.PessoaFisica.Pessoa.NomeRazao, FormaterUtils.FormatDecimalPTBR(rateio.ComissaoPercentual));
            }

            // The header and rows fill the table template, and the result is escaped for the
            // quoted response.
            var toolTip = JavaScriptUtils.EscapeString(string.Format(divToolTip, divItens));

            return toolTip;
        }
    }
}
