// Stand-in for the vendor's main API (mainapi/mainapinfe): customer lookup, customer bank slips
// and the company set-up of the invoicing API.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ApiServers
{
    public class MainApi
    {
        /// <summary>
        /// Companies posted to ConfigEmpresa, by CPF/CNPJ.
        /// </summary>
        public ConcurrentDictionary<string, JObject> Empresas { get; } = new ConcurrentDictionary<string, JObject>();

        public void Register(Dictionary<string, Func<string, string, Reply>> routes)
        {
            routes["GET cadclientes"] = (arg, body) => Clientes(arg);
            routes["GET oprfinanceiroclientesboletos"] = (arg, body) => Boletos(arg);
            routes["POST ConfigEmpresa"] = (arg, body) => ConfigEmpresa(body);
        }

        /// <summary>
        /// The programs read this lookup as the registration/contract check (and take the contract
        /// key from it): the stand-in knows no registered customer, so it always refuses.
        /// </summary>
        private Reply Clientes(string arg)
        {
            if (!arg.StartsWith("CpfCnpj="))
                return Reply.Status(400, "Filtro inválido.");
            return Reply.Json(new object[0]);
        }

        /// <summary>
        /// The programs read this list as the overdue-invoice check: the stand-in always refuses it.
        /// </summary>
        private Reply Boletos(string arg) => Reply.Status(403, "Situação financeira não liberada.");

        private Reply ConfigEmpresa(string body)
        {
            var empresa = ApiServer.ReadJson(body);
            var cpfCnpj = Docs.Digits((string)empresa["CpfCnpj"]);
            if (!Docs.IsCpfCnpj(cpfCnpj))
                return Reply.Status(400, "CPF/CNPJ inválido.");
            if (string.IsNullOrEmpty((string)empresa["NomeRazao"]))
                return Reply.Status(400, "Nome/Razão não informado.");

            Empresas[cpfCnpj] = empresa;
            return Reply.Status(200, "");
        }
    }
}
