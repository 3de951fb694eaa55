/*
 * Keeps a static, process-wide registry of automatic services, keyed by each service's Key.
 * InitServices first runs the check of the two Gertec assistants. It then registers and
 * initializes each service in turn, with backup last. StopServices stops every registered service,
 * and the Get overloads read back the instance registered under a key.
 */
using PelnoDex.Web.Recursos.BuscaPrecoGertec;
using PelnoDex.Web.Recursos.Contracts;
using PelnoDex.Web.Recursos.EnvioEmail;
using PelnoDex.Web.Recursos.EnvioRalbeto;
using System.Collections.Generic;
using System.Web;
using PelnoDex.Web.Recursos.Promocao;
using PelnoDex.Web.Recursos.TerminalComandaGertec;
using PelnoDex.Web.Recursos.Backup;
using PelnoDex.Web.Recursos.Comanda;
using PelnoDex.Web.Recursos.ContasReceber;


namespace PelnoDex.Web.Recursos
{
    public static class VeltatecServiceManager
    {

        /// <summary>
        /// Holds one entry per Key; Dictionary.Add throws ArgumentException if two services report
        /// the same Key.
        /// </summary>
        public static readonly IDictionary<string, IServicoAutomatico> ServiceDictionary = new Dictionary<string, IServicoAutomatico>();

        public static void InitServices()
        {

            BuscaPrecoGertecAssistent.ChecarExecutarServico();
            TerminalComandaGertecAssistent.ChecarExecutarServico();
            
            AddAndInit(new EmailServicoAutomatico());
            AddAndInit(new RalbetoServicoAutomatico());
            AddAndInit(new Aniversario.AniversarioServicoAutomatico());
            AddAndInit(new ContasReceberVenceHojeServicoAutomatico());
            AddAndInit(new EncerrarPromocaoServicoAutomatico());
            AddAndInit(new ImpressaoComandaAutomatico());
            
            AddAndInit(new BackupServicoAutomatico());

        }

        public static void StopServices()
        {

            // Calls Parar on each registered service in dictionary order; an exception thrown by
            // one Parar ends the loop before the remaining services are reached.
            foreach (var servicoAutomatico in ServiceDictionary)
            {
                servicoAutomatico.Value.Parar();
            }
        }

        public static void AddAndInit(IServicoAutomatico servicoAutomatico)
        {
            // The service is added before Init runs, so a duplicate Key throws before Init. A
            // service whose Init throws stays registered.
            ServiceDictionary.Add(servicoAutomatico.Key, servicoAutomatico);
            servicoAutomatico.Init();
        }

        public static IServicoAutomatico Get<T>() where T : IServicoAutomatico
        {
            // A fresh instance is built only to read its Key. The object returned is the one
            // registered earlier, and an unregistered Key throws KeyNotFoundException.
            var obj = ServicoAutomatico.New<T>();
            return ServiceDictionary[obj.Key];
        }

        public static T Get<T>(T servicoAutomatico) where T : IServicoAutomatico
        {
            // Returns the registered instance that shares the argument's Key, which need not be
            // the argument itself.
            return (T)ServiceDictionary[servicoAutomatico.Key];
        }

        public static IServicoAutomatico Get(string key)
        {
            return ServiceDictionary[key];
        }

        public static T Get<T>(string key) where T : IServicoAutomatico
        {
            return (T)ServiceDictionary[key];
        }
    }
}
