/*
 * Abstract base for automatic services: subclasses supply a code, a key and Init, Executar and
 * Parar, and New<T> builds any IServicoAutomatico through its public parameterless constructor.
 */
using PelnoDex.Business.Operacoes.Servicos;
using PelnoDex.Domain.Enums.Servico;
using System;

namespace PelnoDex.Web.Recursos.Contracts
{
    public abstract class ServicoAutomatico : IServicoAutomatico
    {
        public abstract ServicoCodigoEnum CodigoEnum { get; }
        public abstract string Key { get; }

        public abstract void Init();
        public abstract void Executar();
        public abstract void Parar();
        public static T New<T>()
            where T : IServicoAutomatico
        {
            return Activator.CreateInstance<T>();
        }
    }
}
