/*
 * Reads and writes each user's dashboard widget settings: which widgets show on a page, their
 * column and row, and a per-widget JSON config. Every lookup scopes by user id and finds a widget
 * either by the Componente name or by the primary key that a widget-access row shares with its
 * config row. GetWidgetConfig loads exactly the fields that GetWidgetModelList reads, so the two
 * run in that order. The save methods write only the named columns. The two bulk saves run inside
 * one transaction that is rolled back and rethrown on any error.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Domain.Entities.Sistema.Widget;
using PelnoDex.Web.Presentation.Generic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ext.Net;
using Newtonsoft.Json.Linq;
using StringUtils = Veltatec.Base.Utils.StringUtils;

namespace PelnoDex.Business.Sistema
{
    /// <summary>
    /// Stateless helpers. Every method builds a fresh VO only to serve as the root of its criteria,
    /// order and projection expressions, so no state is carried between calls.
    /// </summary>
    public static class WidgetBusiness
    {
        /// <summary>
        /// Returns the user's visible widgets on the page. A widget qualifies only if Exibir is
        /// true and it has a Componente. Rows sort by the user's own Position, then the widget's
        /// default Position, then widget Id as a final tiebreak so the order is stable.
        /// </summary>
        public static IEnumerable<UsuarioConfigWidgetVO> GetWidgetConfig(UsuarioVO usuario,int pageId)
        {
            UsuarioConfigWidgetVO widgetConfigVO = new UsuarioConfigWidgetVO();
            var c = DetachedCriteria.New(
                () => widgetConfigVO.UsuarioAcessoWidget.Usuario.Id == usuario.Id,
                () => widgetConfigVO.UsuarioAcessoWidget.Widget.Page.Id == pageId,
                () => widgetConfigVO.Exibir == true,
                () => widgetConfigVO.UsuarioAcessoWidget.Widget.Componente != null);

            var o = OrderByList.NewArray(
                () => widgetConfigVO.Position,
                () => widgetConfigVO.UsuarioAcessoWidget.Widget.Position,
                () => widgetConfigVO.UsuarioAcessoWidget.Widget.Id);

            // The projection is limited to these columns. Any other property read later from these
            // entities will not hold loaded data, so a field used by GetWidgetModelList must be
            // added here too.
            IList<UsuarioConfigWidgetVO> widgetConfigList = EntityUtils.GetAllSorted<UsuarioConfigWidgetVO>(
                widgetConfigVO, o, ExpressionList.New(() => widgetConfigVO.ColumnIndex, () => widgetConfigVO.Position,() => widgetConfigVO.ConfigJson,
                    () =>widgetConfigVO.UsuarioAcessoWidget.Widget.Descricao,
                    () =>widgetConfigVO.UsuarioAcessoWidget.Widget.QueryStringRequested,
                    () =>widgetConfigVO.UsuarioAcessoWidget.Widget.Url,
                    () =>widgetConfigVO.UsuarioAcessoWidget.Widget.Height,
                    () =>widgetConfigVO.UsuarioAcessoWidget.Widget.Width,
                    () =>widgetConfigVO.UsuarioAcessoWidget.Widget.Coluna,
                    () =>widgetConfigVO.UsuarioAcessoWidget.Widget.Position,
                    () =>widgetConfigVO.UsuarioAcessoWidget.Widget.UrlConfig,
                    () =>widgetConfigVO.UsuarioAcessoWidget.Widget.HeightConfig,
                    () =>widgetConfigVO.UsuarioAcessoWidget.Widget.WidthConfig,
                    () =>widgetConfigVO.UsuarioAcessoWidget.Widget.Componente),c);
            return widgetConfigList;
        }

        /// <summary>
        /// Turns the rows from GetWidgetConfig into anonymous objects for the client, one per row,
        /// in the same order. An empty input gives an empty list.
        /// </summary>
        public static List<object> GetWidgetModelList(IEnumerable<UsuarioConfigWidgetVO> widgetConfigList)
        {
            List<object> ret = new List<object>(); 

            foreach (UsuarioConfigWidgetVO widgetConfig in widgetConfigList)
            {
                
                // A user value that was never set falls back to the widget default. For example,
                // ColumnIndex null and Widget.Coluna 2 gives col 2, while ColumnIndex 1 gives col
                // 1 whatever the default is. A value of 0 is kept here; the save methods below
                // treat 0 as unset.
                ret.Add(new
                {
                    col = widgetConfig.ColumnIndex ?? widgetConfig.UsuarioAcessoWidget.Widget.Coluna,
                    rol = widgetConfig.Position ??  widgetConfig.UsuarioAcessoWidget.Widget.Position,
                    width = widgetConfig.UsuarioAcessoWidget.Widget.Width,
                    height = widgetConfig.UsuarioAcessoWidget.Widget.Height,
                    title = widgetConfig.UsuarioAcessoWidget.Widget.Descricao,
                    componente = widgetConfig.UsuarioAcessoWidget.Widget.Componente,
                    config = widgetConfig.ConfigJson
                });
            }

            return ret;
        }

        /// <summary>
        /// Stores the client's JSON config for one widget, found by its Componente name within the
        /// user's access rows.
        /// </summary>
        public static void SetWidgetConfig(UsuarioVO usuario, string widgetName, string configJson)
        {
            UsuarioConfigWidgetVO widgetConfigVO = new UsuarioConfigWidgetVO();
            UsuarioConfigWidgetVO usuarioWidgetConfig = widgetConfigVO.GetEntityByCriteria(
                ExpressionList.New(
                    () => widgetConfigVO.UsuarioAcessoWidget.Id,
                    () => widgetConfigVO.UsuarioAcessoWidget.Usuario.Id,
                    () => widgetConfigVO.UsuarioAcessoWidget.Widget.Id),
                DetachedCriteria.New(
                    () => widgetConfigVO.UsuarioAcessoWidget.Usuario.Id == usuario.Id,
                    () => widgetConfigVO.UsuarioAcessoWidget.Widget.Componente == widgetName));

            // When the user has no config row for that widget, nothing is written and no error is
            // raised.
            if (usuarioWidgetConfig != null)
            {
                usuarioWidgetConfig.ConfigJson = configJson;
                // Only ConfigJson is written, so Exibir, ColumnIndex and Position keep their
                // stored values.
                EntityUtils.SaveSingleOperation(usuarioWidgetConfig, () => usuarioWidgetConfig.ConfigJson);
            }
        }


        /// <summary>
        /// Applies drag-and-drop positions sent by the client, matching each DTO to a config row by
        /// WidgetName. Each widget is looked up and saved separately, with no transaction shared by
        /// this loop, so a failure partway through keeps the earlier saves.
        /// </summary>
        public static void SaveWidgetUsuarioPosition(UsuarioVO usuario, List<WidgetUsuarioPositionDTO> widgetUsuarioPositionDTOList)
        {
            foreach (var widgetUsuarioPositionDTO in widgetUsuarioPositionDTOList)
            {
                UsuarioConfigWidgetVO widgetConfigVO = new UsuarioConfigWidgetVO();
                UsuarioConfigWidgetVO usuarioWidgetConfig = widgetConfigVO.GetEntityByCriteria(
                    ExpressionList.New(
                        () => widgetConfigVO.UsuarioAcessoWidget.Id,
                        () => widgetConfigVO.UsuarioAcessoWidget.Usuario.Id,
                        () => widgetConfigVO.UsuarioAcessoWidget.Widget.Id),
                    DetachedCriteria.New(
                        () => widgetConfigVO.UsuarioAcessoWidget.Usuario.Id == usuario.Id,
                        () => widgetConfigVO.UsuarioAcessoWidget.Widget.Componente == widgetUsuarioPositionDTO.WidgetName));

                // DTOs naming a widget the user has no config row for are skipped.
                if (usuarioWidgetConfig != null)
                {
                    // PositionX maps to the column and PositionY to the row within that column,
                    // the same pair GetWidgetModelList sends as col and rol.
                    usuarioWidgetConfig.ColumnIndex = widgetUsuarioPositionDTO.PositionX;
                    usuarioWidgetConfig.Position = widgetUsuarioPositionDTO.PositionY;
                    EntityUtils.SaveSingleOperation(usuarioWidgetConfig, 
                        () => usuarioWidgetConfig.ColumnIndex, 
                        () => usuarioWidgetConfig.Position);
                }
            }
        }


        /// <summary>
        /// Loads one widget's stored JSON and deserializes it as WidgetResumoVendasConfigDTO,
        /// whatever widgetName is passed.
        /// </summary>
        public static WidgetResumoVendasConfigDTO GetWidgetJsonConfig(UsuarioVO usuario, string widgetName)
        {
            UsuarioConfigWidgetVO widgetConfigVO = new UsuarioConfigWidgetVO();
            UsuarioConfigWidgetVO usuarioWidgetConfig = widgetConfigVO.GetEntityByCriteria(
                ExpressionList.New(
                    () => widgetConfigVO.ConfigJson),
                DetachedCriteria.New(
                    () => widgetConfigVO.UsuarioAcessoWidget.Usuario.Id == usuario.Id,
                    () => widgetConfigVO.UsuarioAcessoWidget.Widget.Componente == widgetName));

            // A missing row and a row with null ConfigJson both give null, so callers cannot tell
            // the two apart.
            if (usuarioWidgetConfig != null && usuarioWidgetConfig.ConfigJson != null)
            {
                var config = JSON.Deserialize<WidgetResumoVendasConfigDTO>(usuarioWidgetConfig.ConfigJson);
                return config;
            }

            return null;
        }


        /// <summary>
        /// Builds the link that opens the agenda form from the calendar widget. It returns null at
        /// any of three gates: the company lacks the "Agenda" module, the fixed menu key has no
        /// menu, or the user has no access row for that menu.
        /// </summary>
        public static FormUrlDTO GetFormAgendaUrl(UsuarioVO usuario, EmpresaVO empresa, WidgetCalendarDTO widgetCalendarDTO)
        {
            var MODULOS_POR_EMPRESA = Repository.ModulosPorEmpresa;
            var MENUS = Repository.Menus;

            // The module lookup is keyed by the company primary key.
            if (!MODULOS_POR_EMPRESA[empresa.PrimaryKey].Contains("Agenda"))
                return null;

            // Fixed key into the cached menu dictionary.
            MenuVO menuVO = MENUS[418d];

            if (menuVO == null)
                return null;

            UsuarioAcessoMenuVO usuarioAcessoMenuVO = new UsuarioAcessoMenuVO();
            // Only the menu id is projected; this query just tests that the user-menu access row
            // exists.
            usuarioAcessoMenuVO = usuarioAcessoMenuVO.GetEntityByCriteria(
                ExpressionList.New(() => usuarioAcessoMenuVO.Menu.Id),
                DetachedCriteria.New(
                    () => usuarioAcessoMenuVO.Menu.Id == menuVO.Id,
                    () => usuarioAcessoMenuVO.Usuario.Id == usuario.Id));

            if (usuarioAcessoMenuVO == null)
                return null;


            Dictionary<string, string> dic = new Dictionary<string, string>();
            // The selected date is turned into text with DateTime.ToString(), which follows the
            // current culture, and is then encrypted. The code that reads SelectedDate must
            // decrypt it and parse it with the same format.
            dic.Add("SelectedDate", EncryptUtils.Encrypt(widgetCalendarDTO.DateTime.ToString()));

            var formDTO = new FormUrlDTO
            {
                MenuVO = menuVO,
                QueryString = dic
            };

            return formDTO;
        }


        /// <summary>
        /// Same lookup and null rules as GetWidgetJsonConfig, with the widget name fixed to
        /// "WidgetResumoVendas".
        /// </summary>
        public static WidgetResumoVendasConfigDTO GetWidgetResumoVendasJsonConfig(UsuarioVO usuario)
        {
            string widgetName = "WidgetResumoVendas";
            
            UsuarioConfigWidgetVO usuarioWidgetConfigVO = new UsuarioConfigWidgetVO();
            UsuarioConfigWidgetVO usuarioWidgetConfig = usuarioWidgetConfigVO.GetEntityByCriteria(
                ExpressionList.New(() => usuarioWidgetConfigVO.ConfigJson),
                DetachedCriteria.New(
                    () => usuarioWidgetConfigVO.UsuarioAcessoWidget.Usuario.Id == usuario.Id,
                    () => usuarioWidgetConfigVO.UsuarioAcessoWidget.Widget.Componente == widgetName));

            if (usuarioWidgetConfig != null && usuarioWidgetConfig.ConfigJson != null)
            {
                return JSON.Deserialize<WidgetResumoVendasConfigDTO>(usuarioWidgetConfig.ConfigJson);
            }

            return null;
        }

        /// <summary>
        /// Lists the widgets on a page that the user may use (Permissao true), each with its
        /// current show flag, for a settings screen. Each DTO carries the access row's PrimaryKey,
        /// which SaveWidgetUsuarioAcessoConfig later uses to find both the config row and the
        /// access row.
        /// </summary>
        public static List<WidgetUsuarioConfigDTO> GetWidgetUsuarioAcessoConfig(UsuarioVO usuario, double pageId)
        {
            List<WidgetUsuarioConfigDTO> widgetUsuarioConfigList = new List<WidgetUsuarioConfigDTO>();


            UsuarioAcessoWidgetVO widgetAcessoVO = new UsuarioAcessoWidgetVO();
            var widgetAcessoList = widgetAcessoVO.GetAll(
                ExpressionList.New(
                    () => widgetAcessoVO.Id,
                    () => widgetAcessoVO.Usuario.Id,
                    () => widgetAcessoVO.Widget.Id,
                    () => widgetAcessoVO.Widget.Descricao,
                    () => widgetAcessoVO.Permissao),
                DetachedCriteria.New(() => widgetAcessoVO.Usuario.Id == usuario.Id,
                    () => widgetAcessoVO.Widget.Page.Id == pageId,
                    () => widgetAcessoVO.Permissao == true))
                .ToList();

            // When there are no permitted widgets, an empty list is returned and no per-widget
            // queries run.
            if (widgetAcessoList.Count == 0)
                return widgetUsuarioConfigList;


            foreach (var usuarioAcessoWidget in widgetAcessoList)
            {
                UsuarioConfigWidgetVO usuarioConfigWidgetVO = new UsuarioConfigWidgetVO();
                // One query per access row. The config row is found by the access row's key, so
                // the two tables share that key.
                UsuarioConfigWidgetVO usuarioConfigWidget = usuarioConfigWidgetVO.GetEntityByCriteria(
                    ExpressionList.New(() => usuarioConfigWidgetVO.Exibir),
                    DetachedCriteria.NewFromKeys(usuarioConfigWidgetVO, usuarioAcessoWidget.PrimaryKey));


                // A widget with no config row yet is shown as not displayed (Exibir false), not as
                // missing.
                widgetUsuarioConfigList.Add(new WidgetUsuarioConfigDTO
                {
                    PrimaryKey = usuarioAcessoWidget.PrimaryKey,
                    Descricao = usuarioAcessoWidget.Widget.Descricao,
                    Exibir = usuarioConfigWidget?.Exibir ?? false
                });
            }

            return widgetUsuarioConfigList;
        }

        /// <summary>
        /// Saves the show flags from the settings screen in one transaction, creating config rows
        /// that do not yet exist. Any exception rolls back every row in the list and is rethrown.
        /// </summary>
        public static void SaveWidgetUsuarioAcessoConfig(List<WidgetUsuarioConfigDTO> widgetUsuarioConfigList)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {

                try
                {
                    em.BeginTransaction();
                    foreach (WidgetUsuarioConfigDTO widgetConfig in widgetUsuarioConfigList)
                    {
                        UsuarioConfigWidgetVO usuarioConfigWidgetVO = new UsuarioConfigWidgetVO();
                        // Every query passes em, so the reads take part in the same transaction as
                        // the saves.
                        UsuarioConfigWidgetVO usuarioConfig = usuarioConfigWidgetVO.GetEntityByCriteria(em,
                               ExpressionList.New(
                                   () => usuarioConfigWidgetVO.UsuarioAcessoWidget.Id,
                                   () => usuarioConfigWidgetVO.UsuarioAcessoWidget.Widget.Id,
                                   () => usuarioConfigWidgetVO.UsuarioAcessoWidget.Usuario.Id,
                                   () => usuarioConfigWidgetVO.Exibir,
                                   () => usuarioConfigWidgetVO.ColumnIndex,
                                   () => usuarioConfigWidgetVO.Position),
                               DetachedCriteria.NewFromKeys(usuarioConfigWidgetVO, widgetConfig.PrimaryKey)) ?? new UsuarioConfigWidgetVO();

                        // A new config row has no access link. The access row is loaded by the
                        // same key with its widget's Coluna and Position, because the
                        // default-filling steps below read them.
                        if (usuarioConfig.UsuarioAcessoWidget == null)
                        {
                            UsuarioAcessoWidgetVO widgetAcessoVO = new UsuarioAcessoWidgetVO();
                            var o = widgetAcessoVO.GetEntityByCriteria(
                                    em,
                                    ExpressionList.New(
                                        () => widgetAcessoVO.Id,
                                        () => widgetAcessoVO.Widget.Id,
                                        () => widgetAcessoVO.Usuario.Id,
                                        () => widgetAcessoVO.Widget.Coluna,
                                        () => widgetAcessoVO.Widget.Position),
                                    DetachedCriteria.NewFromKeys(
                                        widgetAcessoVO,
                                        widgetConfig.PrimaryKey));

                            usuarioConfig.UsuarioAcessoWidget = o;
                        }

                        usuarioConfig.Exibir = widgetConfig.Exibir;

                        // A stored 0 counts as unset, the same as null. For example, a new row
                        // with ColumnIndex null and Widget.Coluna 3 is saved with 3. An existing
                        // row with ColumnIndex 2 keeps 2.
                        if (usuarioConfig.ColumnIndex == null || usuarioConfig.ColumnIndex == 0)
                        {
                            usuarioConfig.ColumnIndex = usuarioConfig.UsuarioAcessoWidget.Widget.Coluna;
                        }

                        // Same rule for the row: a null or 0 Position takes the widget's default
                        // Position.
                        if (usuarioConfig.Position == null || usuarioConfig.Position == 0)
                        {
                            usuarioConfig.Position = usuarioConfig.UsuarioAcessoWidget.Widget.Position;
                        }


                        // UsuarioAcessoWidget is saved along with the other columns so that a
                        // newly created row is stored linked to its access row.
                        em.Save(usuarioConfig, () => usuarioConfig.UsuarioAcessoWidget,
                            () => usuarioConfig.Exibir,
                            () => usuarioConfig.ColumnIndex,
                            () => usuarioConfig.Position);
                    }
                    em.CommitTransaction();
                }
                catch (Exception e)
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Resets every displayed widget on page 1 for the user back to the widget defaults, all in
        /// one transaction that rolls back and rethrows on error. Hidden widgets (Exibir false)
        /// keep their saved positions.
        /// </summary>
        public static void ReorganizarWidget(UsuarioVO usuario)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    UsuarioConfigWidgetVO widgetConfigVO = new UsuarioConfigWidgetVO();
                    var c = DetachedCriteria.New(() => widgetConfigVO.UsuarioAcessoWidget.Usuario.Id == usuario.Id,
                        () => widgetConfigVO.UsuarioAcessoWidget.Widget.Page.Id == 1,
                        () => widgetConfigVO.Exibir == true);

                    var o = OrderByList.NewArray(
                        () => widgetConfigVO.Position,
                        () => widgetConfigVO.UsuarioAcessoWidget.Widget.Position,
                        () => widgetConfigVO.UsuarioAcessoWidget.Widget.Id);

                    // The widget's Coluna and Position are projected because the loop copies them
                    // into the user's row.
                    var widgetConfigList = em.GetAllList(widgetConfigVO, o,
                            ExpressionList.New(
                                () => widgetConfigVO.UsuarioAcessoWidget.Id,
                                () => widgetConfigVO.UsuarioAcessoWidget.Widget.Id,
                                () => widgetConfigVO.UsuarioAcessoWidget.Usuario.Id,
                                () => widgetConfigVO.UsuarioAcessoWidget.Widget.Coluna,
                                () => widgetConfigVO.UsuarioAcessoWidget.Widget.Position)
                        , c);


                    // Each row is overwritten from its widget's defaults without regard to the
                    // other rows. The sort order therefore does not change the values saved, and
                    // two widgets with the same default end up in the same cell.
                    foreach (UsuarioConfigWidgetVO widgetConfig in widgetConfigList)
                    {
                        widgetConfig.ColumnIndex = widgetConfig.UsuarioAcessoWidget.Widget.Coluna;
                        widgetConfig.Position = widgetConfig.UsuarioAcessoWidget.Widget.Position;
                        // Only ColumnIndex and Position are written; Exibir and ConfigJson are
                        // left unchanged.
                        em.Save(widgetConfig, () => widgetConfig.ColumnIndex, () => widgetConfig.Position);
                    }

                    em.CommitTransaction();
                }
                catch (Exception e)
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

    }
}
