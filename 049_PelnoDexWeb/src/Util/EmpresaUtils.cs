/*
 * Ties grid searches to a company filter, checks the logged-in user's company access, and asks a
 * remote release service to unlock a contract's period. The grid overloads narrow down to the
 * three-argument one. On the first page load it locks and presets the filter named by
 * EMPRESA_FILTER_NAME, then hooks BeforeSearchEmpresaFiltro to run before each pagination.
 * LiberarSistema sends a zipped JSON request through the client from MakeService. It records the
 * release only when the decrypted reply equals the password computed locally.
 */
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Utils;
using System;
using System.Data;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Business.Cadastros.Seguranca;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Util;
using Veltatec.Serialization.Enums;
using Veltatec.Serialization.Serializers;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Operacoes.Calsalio;
using PelnoDex.Core.Schema;
using PelnoDex.Liberacao.Model;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.WebReference;

namespace PelnoDex.Web.Util
{
    public static class EmpresaUtils
    {
        #region Constants

        public const string EMPRESA_FILTER_NAME = "Empresa";
        #endregion Constants

        #region Methods

        /// <summary>
        /// Uses the logged company and disables the filter field.
        /// </summary>
        public static void ControleGridUsuarioPorEmpresa(UcGridPanel grid)
        {
            ControleGridUsuarioPorEmpresa(grid, true);
        }

        /// <summary>
        /// Takes the company from the grid's page. A null company leaves the filter without a
        /// preset value.
        /// </summary>
        public static void ControleGridUsuarioPorEmpresa(UcGridPanel grid, bool isBloquearCampo)
        {
            EmpresaVO empresa = grid.Page.GetEmpresaLogada();
            ControleGridUsuarioPorEmpresa(grid, empresa, isBloquearCampo);
        }

        public static void ControleGridUsuarioPorEmpresa(UcGridPanel grid, EmpresaVO empresa, bool isBloquearCampo)
        {
            // The grid must declare a filter with this name, otherwise the call throws.
            if (!grid.SearchConfig.FiltersByName.ContainsKey(EMPRESA_FILTER_NAME))
            {
                throw new Exception("Não existe um filtro identificado para 'Empresa'.");
            }

            // Presetting runs only on the first load; on postbacks the filter's value and field
            // are not touched here.
            if (!grid.Page.IsPostBack)
            {
                Filter filterEmpesa = grid.SearchConfig.FiltersByName[EMPRESA_FILTER_NAME];
                filterEmpesa.FilterConfig.IsConsiderOnFilterAll = true;
                PEntitySearchField seflEmpresa = filterEmpesa.Control.Cast<PEntitySearchField>();
                if (isBloquearCampo)
                {
                    seflEmpresa.Disabled = true;
                }

                if (empresa != null)
                {
                    seflEmpresa.SearchEntity(empresa);
                    // The filter value is a one-element array holding the formatted id. The same
                    // id is also added to the grid's initial base parameters under the filter key.
                    filterEmpesa.Value = new[] { empresa.Id.FormatInteger() };
                    grid.InitialBaseParam.Add(new Ext.Net.Parameter(filterEmpesa.FilterKey, ((object[])filterEmpesa.Value).First().FormatString()));
                }
            }

            // This is attached outside the postback check, so the access check is hooked on every
            // call of this method, postbacks included.
            grid.BeforeSetPaginationConfig += BeforeSearchEmpresaFiltro;
        }

        /// <summary>
        /// Runs before pagination and returns its argument unchanged; its only effect is to throw.
        /// Without a selected company the user must have access to all companies; with one, the
        /// user needs access to that company.
        /// </summary>
        private static PaginationConfig BeforeSearchEmpresaFiltro(PaginationConfig arg)
        {
            UsuarioVO usuario = arg.GridPanel.Page.GetUsuarioLogado();
            int? empresaId = arg.GridPanel.GetFilterValue<int?>(EMPRESA_FILTER_NAME);
            if (empresaId == null)
            {
                if (!EmpresaBusiness.HasUsuarioAcessoTodasEmpresas(usuario))
                {
                    throw new Exception("Selecione uma empresa para consulta.");
                }
            }
            else
            {
                if (!EmpresaBusiness.HasUsuarioAcessoEmpresa(usuario, empresaId))
                {
                    throw new Exception("O usuário não possui acesso à Empresa selecionada.");
                }
            }

            return arg;
        }

        /// <summary>
        /// Returns true only when the service's decrypted answer matches
        /// ContratoCalsalioBusiness.GetSenhaLiberacao for the same contract, CNPJ, disk serial and
        /// dates. On success mensagem holds the released period and the current time; on a service
        /// error it carries that error. The CNPJ comes from the contract's own company; empresa is
        /// only passed on to EfetuarLiberacao.
        /// </summary>
        internal static bool LiberarSistema(EmpresaVO empresa, Contrato contrato, DateTime dataInicial, DateTime dataFinal, UsuarioVO usuario, out string mensagem)
        {
            LiberacaoRequest request = new LiberacaoRequest();
            request.ContratoId = contrato.ContratoId.ToInteger();
            request.Cnpj = contrato.Empresa.Cnpj;
            request.HdSerial = contrato.HdSerialNumber;
            request.DataInicial = dataInicial.FormatDateTime();
            request.DataFinal = dataFinal.FormatDateTime();

            // The request is serialized to JSON and compressed with Zip before the call.
            ISerializer<string> serializer = (ISerializer<string>)SerializerFactory.CreateSerializer(SerializationType.Json);
            LiberacaoService liberacaoService = MakeService();

            WsResult result = liberacaoService.IsLiberado(serializer.Serialize(request).Zip());
            // A non-empty Erro ends the call before the result is read.
            if (!result.Erro.IsEmpty())
            {
                mensagem = result.Erro;
                return false;
            }

            string senhaLiberacao = result.Result.FormatString().Decrypt();
            string senhaLiberacaoEsperada = ContratoCalsalioBusiness.GetSenhaLiberacao(contrato.ContratoId, contrato.Empresa.Cnpj, contrato.HdSerialNumber, dataInicial, dataFinal);
            // The release is stored only after both passwords match. A mismatch returns false and
            // stores nothing here.
            if (senhaLiberacaoEsperada == senhaLiberacao)
            {
                ContratoCalsalioBusiness.EfetuarLiberacao(empresa, usuario, contrato.ContratoId, contrato.Empresa.Cnpj, contrato.HdSerialNumber, dataInicial, dataFinal);
                mensagem = $"Liberação realizada. Período [{dataInicial:dd/MM/yyyy} - {dataFinal:dd/MM/yyyy}] - {DateTime.Now}";
                return true;
            }

            mensagem = $"A senha oriunda do serviço é inválida. Sistema não liberado. Período [{dataInicial:dd/MM/yyyy} - {dataFinal:dd/MM/yyyy}] - {DateTime.Now}";
            return false;
        }

        /// <summary>
        /// Builds the service client with the configured URL, or a fixed fallback when reading the
        /// setting throws or yields an empty value. It adds credentials for a fixed service user
        /// whose password comes from UsuarioBusiness.
        /// </summary>
        private static LiberacaoService MakeService()
        {
            string url;
            // Any exception while reading the setting is swallowed and treated like a missing URL.
            try
            {
                url = WebConfigUtils.LiberacaoServiceURL;
            }
            catch
            {
                url = null;
            }

            if (string.IsNullOrEmpty(url))
                url = "http://app.example/Liberacao/Service/LiberacaoService.asmx";

            UserCredentials userCredentials = new UserCredentials
            {
                UserName = "servico.liberacao",
                Password = UsuarioBusiness.GetVeltatecPassword()
            };

            LiberacaoService liberacaoService = new LiberacaoService { UserCredentialsValue = userCredentials, Url = url };
            return liberacaoService;
        }

        #endregion Methods
    }
}
