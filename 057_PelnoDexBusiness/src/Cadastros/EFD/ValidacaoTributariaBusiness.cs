/*
 * Validates tax codes with one method per tax (ICMS, PIS, COFINS, IPI) and per prefix: entry,
 * exit, and exit outside the state. Each method creates a fresh ValidacaoTributariaResult, appends
 * prefixed messages through AddMensagem, and sets IsOk to true only when no message was added. An
 * early return after a blocking message leaves IsOk unassigned. Most checks do not return, so one
 * call can report several problems. The ICMS methods check the CFOP and the match between the
 * CST's Simples Nacional flag and the company regime, while the PIS, COFINS and IPI methods only
 * require a CST to be present.
 */
using System;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Business.Arguments.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Enums.Pessoa;

namespace PelnoDex.Business.Cadastros.EFD
{
    public static class ValidacaoTributariaBusiness
    {
        #region Methods

        /// <summary>
        /// Unlike the exit checks, a missing CST ICMS is not rejected here; the null-conditional
        /// below treats it as not Simples Nacional.
        /// </summary>
        public static ValidacaoTributariaResult ValidarIcmsEntrada(ValidacaoIcmsArgs args)
        {
            ValidacaoTributariaResult result = new ValidacaoTributariaResult();
            // Without a CFOP none of the later checks run, so the method returns with this single
            // message.
            if (args.Cfop == null)
            {
                result.AddMensagem("ENTRADA: O CFOP não pode ser vazio.");
                return result;
            }

            // The CFOP checks only add messages. A category CFOP that is also an exit CFOP yields
            // two messages, and validation still continues to the regime check.
            if (args.Cfop.IsCategoria)
            {
                result.AddMensagem("ENTRADA: O CFOP é uma categoria, não pode ser utilizado.");
            }
            if (!args.Cfop.IsEntrada)
            {
                result.AddMensagem("ENTRADA: O CFOP é de saída, use um CFOP de entrada.");
            }

            // The CST flag and the company regime must agree. Example: CstIcms null with
            // RegimeFiscal SIMPLES_NACIONAL evaluates to false here, so the else branch adds the
            // "não é do regime" message.
            if (args.CstIcms?.IsSimplesNacional ?? false)
            {
                // RegimeFiscal must be set whenever a CFOP is given, because its Id and Descricao
                // are read in both branches.
                if (args.RegimeFiscal.Id != (int)EfdRegimeFiscalEnum.SIMPLES_NACIONAL)
                {
                    result.AddMensagem("ENTRADA: " +
                        String.Format("O CST ICMS é do regime fiscal Simples Nacional, o regime da empresa é {0}.",
                        args.RegimeFiscal.Descricao));
                }
            }
            else if (args.RegimeFiscal.Id == (int)EfdRegimeFiscalEnum.SIMPLES_NACIONAL)
            {
                result.AddMensagem("ENTRADA: " +
                    String.Format("O CST ICMS não é do regime fiscal Simples Nacional, o regime da empresa é {0}.",
                    args.RegimeFiscal.Descricao));
            }

            // IsOk becomes true only when none of the checks above recorded a message.
            if (result.Mensagens.Count == 0)
            {
                result.IsOk = true;
            }
            return result;
        }

        /// <summary>
        /// Applies the same CFOP and regime checks as ValidarIcmsEntrada with the direction
        /// reversed, but here a null CST ICMS is an error.
        /// </summary>
        public static ValidacaoTributariaResult ValidarIcmsSaida(ValidacaoIcmsArgs args)
        {
            ValidacaoTributariaResult result = new ValidacaoTributariaResult();
            string prefix = "SAÍDA: ";
            if (args.Cfop == null)
            {
                result.AddMensagem(prefix + "O CFOP não pode ser vazio.");
                return result;
            }

            if (args.Cfop.IsCategoria)
            {
                result.AddMensagem(prefix + "O CFOP é uma categoria, não pode ser utilizado.");
            }
            // Exit validation requires IsEntrada to be false.
            if (args.Cfop.IsEntrada)
            {
                result.AddMensagem(prefix +"O CFOP é de entrada, use um CFOP de saída.");
            }

            // This return keeps the CFOP messages already collected. For example, a category CFOP
            // with no CST yields two messages and leaves IsOk unassigned.
            if (args.CstIcms == null)
            {
                result.AddMensagem(prefix + "O CST ICMS não pode ser vazio.");
                return result;
            }

            if (args.CstIcms.IsSimplesNacional)
            {
                if (args.RegimeFiscal.Id != (int)EfdRegimeFiscalEnum.SIMPLES_NACIONAL)
                {
                    result.AddMensagem(prefix + String.Format("O CST ICMS é do regime fiscal Simples Nacional, o regime da empresa é {0}.", args.RegimeFiscal.Descricao));
                }
            }
            else if (args.RegimeFiscal.Id == (int)EfdRegimeFiscalEnum.SIMPLES_NACIONAL)
            {
                result.AddMensagem(prefix + String.Format("O CST ICMS não é do regime fiscal Simples Nacional, o regime da empresa é {0}.", args.RegimeFiscal.Descricao));
            }

            if (result.Mensagens.Count == 0)
            {
                result.IsOk = true;
            }
            return result;
        }

        /// <summary>
        /// Performs exactly the checks of ValidarIcmsSaida; only the message prefix differs.
        /// </summary>
        public static ValidacaoTributariaResult ValidarIcmsSaidaFora(ValidacaoIcmsArgs args)
        {
            ValidacaoTributariaResult result = new ValidacaoTributariaResult();
            string prefix = "SAÍDA FORA UF: ";
            if (args.Cfop == null)
            {
                result.AddMensagem(prefix + "O CFOP não pode ser vazio.");
                return result;
            }

            if (args.Cfop.IsCategoria)
            {
                result.AddMensagem(prefix + "O CFOP é uma categoria, não pode ser utilizado.");
            }
            if (args.Cfop.IsEntrada)
            {
                result.AddMensagem(prefix + "O CFOP é de entrada, use um CFOP de saída.");
            }

            if (args.CstIcms == null)
            {
                result.AddMensagem(prefix + "O CST ICMS não pode ser vazio.");
                return result;
            }

            if (args.CstIcms.IsSimplesNacional)
            {
                if (args.RegimeFiscal.Id != (int)EfdRegimeFiscalEnum.SIMPLES_NACIONAL)
                {
                    result.AddMensagem(prefix + String.Format("O CST ICMS é do regime fiscal Simples Nacional, o regime da empresa é {0}.", args.RegimeFiscal.Descricao));
                }
            }
            else if (args.RegimeFiscal.Id == (int)EfdRegimeFiscalEnum.SIMPLES_NACIONAL)
            {
                result.AddMensagem(prefix + String.Format("O CST ICMS não é do regime fiscal Simples Nacional, o regime da empresa é {0}.", args.RegimeFiscal.Descricao));
            }

            if (result.Mensagens.Count == 0)
            {
                result.IsOk = true;
            }
            return result;
        }

        /// <summary>
        /// Only the presence of a CST PIS is enforced, and any non-null code ends with IsOk true.
        /// </summary>
        public static ValidacaoTributariaResult ValidarPisEntrada(ValidacaoPisArgs args)
        {
            ValidacaoTributariaResult result = new ValidacaoTributariaResult();
            string prefix = "ENTRADA: ";
            if (args.CstPis == null)
            {
                result.AddMensagem(prefix + "O CST PIS não pode ser vazio.");
                return result;
            }

            // "98" and "99" return early with IsOk true. Every other code reaches the count check
            // below with no messages recorded, so it is accepted as well.
            if (args.CstPis.Id == "98" || args.CstPis.Id == "99")
            {
                result.IsOk = true;
                return result;
            }

            if (result.Mensagens.Count == 0)
            {
                result.IsOk = true;
            }
            return result;
        }

        /// <summary>
        /// For exits the early-accepted codes are "49" and "99". Any other non-null code still
        /// reaches the empty-message check and is accepted.
        /// </summary>
        public static ValidacaoTributariaResult ValidarPisSaida(ValidacaoPisArgs args)
        {
            ValidacaoTributariaResult result = new ValidacaoTributariaResult();
            string prefix = "SAÍDA: ";
            if (args.CstPis == null)
            {
                result.AddMensagem(prefix + "O CST PIS não pode ser vazio.");
                return result;
            }

            if (args.CstPis.Id == "49" || args.CstPis.Id == "99")
            {
                result.IsOk = true;
                return result;
            }

            if (result.Mensagens.Count == 0)
            {
                result.IsOk = true;
            }
            return result;
        }

        /// <summary>
        /// Applies the same rules as ValidarPisSaida under the "SAÍDA FORA UF: " prefix.
        /// </summary>
        public static ValidacaoTributariaResult ValidarPisSaidaFora(ValidacaoPisArgs args)
        {
            ValidacaoTributariaResult result = new ValidacaoTributariaResult();
            string prefix = "SAÍDA FORA UF: ";
            if (args.CstPis == null)
            {
                result.AddMensagem(prefix + "O CST PIS não pode ser vazio.");
                return result;
            }

            if (args.CstPis.Id == "49" || args.CstPis.Id == "99")
            {
                result.IsOk = true;
                return result;
            }

            if (result.Mensagens.Count == 0)
            {
                result.IsOk = true;
            }
            return result;
        }

        /// <summary>
        /// COFINS entry mirrors ValidarPisEntrada: null is the only rejection, "98" and "99" return
        /// early, and other codes pass through the message count.
        /// </summary>
        public static ValidacaoTributariaResult ValidarCofinsEntrada(ValidacaoCofinsArgs args)
        {
            ValidacaoTributariaResult result = new ValidacaoTributariaResult();
            string prefix = "ENTRADA: ";
            if (args.CstCofins == null)
            {
                result.AddMensagem(prefix + "O CST COFINS não pode ser vazio.");
                return result;
            }

            if (args.CstCofins.Id == "98" || args.CstCofins.Id == "99")
            {
                result.IsOk = true;
                return result;
            }

            if (result.Mensagens.Count == 0)
            {
                result.IsOk = true;
            }
            return result;
        }

        /// <summary>
        /// Exit accepts "49" and "99" early; as in the PIS exit check, any other non-null code also
        /// ends with IsOk true.
        /// </summary>
        public static ValidacaoTributariaResult ValidarCofinsSaida(ValidacaoCofinsArgs args)
        {
            ValidacaoTributariaResult result = new ValidacaoTributariaResult();
            string prefix = "SAÍDA: ";
            if (args.CstCofins == null)
            {
                result.AddMensagem(prefix + "O CST COFINS não pode ser vazio.");
                return result;
            }

            if (args.CstCofins.Id == "49" || args.CstCofins.Id == "99")
            {
                result.IsOk = true;
                return result;
            }

            if (result.Mensagens.Count == 0)
            {
                result.IsOk = true;
            }
            return result;
        }

        /// <summary>
        /// Identical to ValidarCofinsSaida except for the prefix.
        /// </summary>
        public static ValidacaoTributariaResult ValidarCofinsSaidaFora(ValidacaoCofinsArgs args)
        {
            ValidacaoTributariaResult result = new ValidacaoTributariaResult();
            string prefix = "SAÍDA FORA UF: ";
            if (args.CstCofins == null)
            {
                result.AddMensagem(prefix + "O CST COFINS não pode ser vazio.");
                return result;
            }

            if (args.CstCofins.Id == "49" || args.CstCofins.Id == "99")
            {
                result.IsOk = true;
                return result;
            }

            if (result.Mensagens.Count == 0)
            {
                result.IsOk = true;
            }
            return result;
        }

        /// <summary>
        /// The three IPI methods differ only in prefix. Each rejects only a null CST IPI and
        /// accepts any code that is present.
        /// </summary>
        public static ValidacaoTributariaResult ValidarIpiEntrada(ValidacaoIpiArgs args)
        {
            ValidacaoTributariaResult result = new ValidacaoTributariaResult();
            string prefix = "ENTRADA: ";
            if (args.CstIpi == null)
            {
                result.AddMensagem(prefix + "O CST IPI não pode ser vazio.");
                return result;
            }

            if (result.Mensagens.Count == 0)
            {
                result.IsOk = true;
            }
            return result;
        }

        public static ValidacaoTributariaResult ValidarIpiSaida(ValidacaoIpiArgs args)
        {
            ValidacaoTributariaResult result = new ValidacaoTributariaResult();
            string prefix = "SAÍDA: ";
            if (args.CstIpi == null)
            {
                result.AddMensagem(prefix + "O CST IPI não pode ser vazio.");
                return result;
            }

            if (result.Mensagens.Count == 0)
            {
                result.IsOk = true;
            }
            return result;
        }

        public static ValidacaoTributariaResult ValidarIpiSaidaFora(ValidacaoIpiArgs args)
        {
            ValidacaoTributariaResult result = new ValidacaoTributariaResult();
            string prefix = "SAÍDA FORA UF: ";
            if (args.CstIpi == null)
            {
                result.AddMensagem(prefix + "O CST IPI não pode ser vazio.");
                return result;
            }

            if (result.Mensagens.Count == 0)
            {
                result.IsOk = true;
            }
            return result;
        }
        #endregion
    }
}
