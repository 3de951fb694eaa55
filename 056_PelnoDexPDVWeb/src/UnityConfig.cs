/*
 * Builds the Web API dependency container once at startup. The database context always maps to the
 * same class. Every repository contract maps to one of two implementation families, chosen by
 * Preferences.ApplicationType: the Safe family when the value equals ApplicationType.Safe, and the
 * other family for any other value. The finished container becomes the Web API dependency
 * resolver, so API controllers receive these types through their constructors.
 */
using Veltatec.Integrator.Lib.Enums;
using PelnoDex.PDV.Web.Config;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.PelnoDex;
using PelnoDex.PDV.Web.Repositories.Safe;
using System.Web.Http;
using Unity;
using Unity.WebApi;

namespace PelnoDex.PDV.Web
{
    public static class UnityConfig
    {
        public static void RegisterComponents()
        {
            // A new container is created on each call. Calling this again replaces the resolver,
            // and the earlier registrations are dropped.
            var container = new UnityContainer();

            // RegisterType without a lifetime manager is transient in Unity, so every resolution
            // creates a new instance. Each controller therefore gets its own context and
            // repositories, and the state set by ValidateResquest stays with that controller.
            container.RegisterType<IDbContext, DbContext>();

            // The preference is read only here, so changing it later has no effect until
            // RegisterComponents runs again.
            if (Preferences.ApplicationType == ApplicationType.Safe)
            {
                // Both branches must register the same contracts. An interface missing from one
                // branch cannot be built by Unity in that mode, and resolving any controller that
                // needs it fails.
                container.RegisterType<IAbastecimentoRepository, AbastecimentoSafeRepository>();
                container.RegisterType<IAtendimentoRepository, AtendimentoSafeRepository>();
                container.RegisterType<IBandeiraCartaoRepository, BandeiraCartaoSafeRepository>();
                container.RegisterType<IBiometriaRepository, BiometriaSafeRepository>();
                container.RegisterType<ICentroCustoRepository, CentroCustoSafeRepository>();
                container.RegisterType<IChequesReceberRepository, ChequesReceberSafeRepository>();
                container.RegisterType<IClienteRepository, ClienteSafeRepository>();
                container.RegisterType<IContaBancariaRepository, ContaBancariaSafeRepository>();
                container.RegisterType<IContasReceberRepository, ContasReceberSafeRepository>();
                container.RegisterType<IFormaPagamentoRepository, FormaPagamentoSafeRepository>();
                container.RegisterType<ILiberacaoRemotaSupervisorRepository, LiberacaoRemotaSupervisorSafeRepository>();
                container.RegisterType<ILiberacaoSistemaRepository, LiberacaoSistemaSafeRepository>();
                container.RegisterType<INotaFiscalPropriaRepository, NotaFiscalPropriaSafeRepository>();
                container.RegisterType<IOperadorRepository, OperadorSafeRepository>();
                container.RegisterType<IParametroRepository, ParametroSafeRepository>();
                container.RegisterType<IPreVendaRepository, PreVendaSafeRepository>();
                container.RegisterType<IProdutoRepository, ProdutoSafeRepository>();
                container.RegisterType<IProdutoAdicionalRepository, ProdutoAdicionalSafeRepository>();
                container.RegisterType<IPromocaoRepository, PromocaoSafeRepository>();
                container.RegisterType<IRedeCartaoRepository, RedeCartaoSafeRepository>();
                container.RegisterType<IRegistradoraRepository, RegistradoraSafeRepository>();
                container.RegisterType<ISupervisorRepository, SupervisorSafeRepository>();
                container.RegisterType<ITesourariaRepository, TesourariaSafeRepository>();
                container.RegisterType<IValeRepository, ValeSafeRepository>();
                container.RegisterType<IVendedorRepository, VendedorSafeRepository>();
            }
            else
            {
                // Every ApplicationType value other than Safe lands here, including the enum's
                // default value.
                container.RegisterType<IAbastecimentoRepository, AbastecimentoPelnoDexRepository>();
                container.RegisterType<IAtendimentoRepository, AtendimentoPelnoDexRepository>();
                container.RegisterType<IBandeiraCartaoRepository, BandeiraCartaoPelnoDexRepository>();
                container.RegisterType<IBiometriaRepository, BiometriaPelnoDexRepository>();
                container.RegisterType<ICentroCustoRepository, CentroCustoPelnoDexRepository>();
                container.RegisterType<IChequesReceberRepository, ChequesReceberPelnoDexRepository>();
                container.RegisterType<IClienteRepository, ClientePelnoDexRepository>();
                container.RegisterType<IContaBancariaRepository, ContaBancariaPajetNetRepository>();
                container.RegisterType<IContasReceberRepository, ContasReceberPelnoDexRepository>();
                container.RegisterType<IFormaPagamentoRepository, FormaPagamentoPelnoDexRepository>();
                container.RegisterType<ILiberacaoRemotaSupervisorRepository, LiberacaoRemotaSupervisorPelnoDexRepository>();
                container.RegisterType<ILiberacaoSistemaRepository, LiberacaoSistemaPelnoDexRepository>();
                container.RegisterType<INotaFiscalPropriaRepository, NotaFiscalPropriaPelnoDexRepository>();
                container.RegisterType<IOperadorRepository, OperadorPelnoDexRepository>();
                container.RegisterType<IParametroRepository, ParametroPelnoDexRepository>();
                container.RegisterType<IPreVendaRepository, PreVendaPelnoDexRepository>();
                // The order inside a branch does not matter, because each interface is mapped
                // once. Registering the same interface again would replace the earlier mapping.
                container.RegisterType<IProdutoAdicionalRepository, ProdutoAdicionalPelnoDexRepository>();
                container.RegisterType<IProdutoRepository, ProdutoPelnoDexRepository>();
                container.RegisterType<IPromocaoRepository, PromocaoPelnoDexRepository>();
                container.RegisterType<IRedeCartaoRepository, RedeCartaoPelnoDexRepository>();
                container.RegisterType<IRegistradoraRepository, RegistradoraPelnoDexRepository>();
                container.RegisterType<ISupervisorRepository, SupervisorPelnoDexRepository>();
                container.RegisterType<ITesourariaRepository, TesourariaPelnoDexRepository>();
                container.RegisterType<IValeRepository, ValePelnoDexRepository>();
                container.RegisterType<IVendedorRepository, VendedorPelnoDexRepository>();
            }

            // Affects only Web API. MVC controllers use System.Web.Mvc.DependencyResolver, which
            // does not see this container.
            GlobalConfiguration.Configuration.DependencyResolver = new UnityDependencyResolver(container);
        }
    }
}
