/*
 * Holds Portuguese error messages for failed integration with the management system or its
 * database; the last is a format string whose {0} takes the company.
 */
namespace PelnoDex.PDV.Web.Constants
{
    public static class Consts
    {
        public const string APP_GESTOR_NAO_CONFIGURADO_ERROR_MESSAGE = "Falha ao se integrar com o Sistema Gestor.";
        public const string APP_GESTOR_BD_NAO_CONFIGURADO_ERROR_MESSAGE = "Falha ao conectar no banco de dados do Sistema Gestor.";
        public const string APP_GESTOR_EMPRESA_NAO_ENCONTRADA_ERROR_MESSAGE = "Não foi encontrada a empresa '{0}' no Sistema Gestor.";
    }
}
