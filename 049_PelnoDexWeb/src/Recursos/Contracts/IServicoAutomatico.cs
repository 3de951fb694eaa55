/*
 * Contract for a service identified by Key, exposing Init, Executar and Parar.
 */
using System.Web;

namespace PelnoDex.Web.Recursos.Contracts
{
    public interface IServicoAutomatico
    {
        string Key { get; }
        void Init();

        void Executar();

        void Parar();
    }
}
