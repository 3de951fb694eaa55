/*
 * Records service error logs, optionally tied to a company, and escapes text so it can be passed
 * to string.Format.
 */
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Servico;
using PelnoDex.Domain.Enums.Servico;
using System;

namespace PelnoDex.Business.Operacoes.Servicos
{
    public static class VeltatecServiceBusiness
    {
        public static void SaveErrorLog(EmpresaVO empresa, ServicoCodigoEnum servicoCodigo, string observacao)
        {

            ServicoErrorLogVO errorLog = new ServicoErrorLogVO()
            {
                Empresa = empresa,
                DataError = DateTime.Now,
                ServicoId = servicoCodigo,
                Observacao = observacao.Length > 1000 ? observacao.Substring(0,999): observacao,
            };

            errorLog.SaveSingleOperation();        
        }
        /// <summary>
        /// Saves the log with no company attached.
        /// </summary>
        public static void SaveErrorLog(ServicoCodigoEnum servicoCodigo, string observacao)
        {
            SaveErrorLog(empresa: null, servicoCodigo, observacao);
        }
        /// <summary>
        /// Prepara o texto para ser utilizado c/ string.Format, escapando as chaves
        /// e mantendo apenas os marcadores {0} a {5}.
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        public static string PrepareToEmailBody(this string body)
        {
            // Every brace is doubled first, then the markers {0} to {5} are restored. Example:
            // "{a} {0}" becomes "{{a}} {{0}}", then "{{a}} {0}". Doing this in the other order
            // would double the markers too. A marker such as {6} stays escaped and is printed
            // literally.
            body = body.Replace("{", "{{");
            body = body.Replace("}", "}}");

            body = body.Replace("{{0}}", "{0}");
            body = body.Replace("{{1}}", "{1}");
            body = body.Replace("{{2}}", "{2}");
            body = body.Replace("{{3}}", "{3}");
            body = body.Replace("{{4}}", "{4}");
            body = body.Replace("{{5}}", "{5}");


            return body;
        }

    }
}
