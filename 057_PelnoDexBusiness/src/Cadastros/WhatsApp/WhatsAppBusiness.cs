/*
 * Reads and saves one WhatsApp API setting per company, and builds a reminder text for receivables
 * due today. GetWhatsAppApi returns the company's CPF/CNPJ, a name and the Ide, using company data
 * when no setting exists. SaveWhatsAppApi updates the company's existing setting or creates one.
 * The text method fills a stored message template with company data and the given values.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Servico.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.WhatsApp;
using System;

namespace PelnoDex.Business.Cadastros.WhatsApp
{
    public static class WhatsAppBusiness
    {
        /// <summary>
        /// Returns (CpfCnpj, name, Ide). Ide is null when the company has no WhatsApp setting.
        /// </summary>
        public static  (string, string, string) GetWhatsAppApi(EmpresaVO empresa)
        {
            EmpresaVW empresaVW;
            WhatsAppApiVO whatsAppApi = new WhatsAppApiVO();

            // Loads only the listed properties for the record whose company Id matches.
            whatsAppApi = whatsAppApi.GetEntityByCriteria<WhatsAppApiVO>(
            ExpressionList.New(
                () => whatsAppApi.Empresa.PessoaJuridica.Pessoa.CpfCnpj,
                () => whatsAppApi.Empresa.PessoaJuridica.Pessoa.NomeRazao,
                () => whatsAppApi.Nome,
                () => whatsAppApi.Ide),
                DetachedCriteria.New(() => whatsAppApi.Empresa.Id == empresa.Id));

            if (whatsAppApi != null)
            {
                string cpfCnpj = whatsAppApi.Empresa?.PessoaJuridica?.Pessoa?.CpfCnpj;
                // A blank Nome falls back to the company's legal name. For example, Nome "  "
                // trims to empty, so NomeRazao is returned.
                string nome = string.IsNullOrWhiteSpace(whatsAppApi.Nome?.Trim()) ? whatsAppApi.Empresa?.PessoaJuridica?.Pessoa?.NomeRazao : whatsAppApi.Nome;

                return (cpfCnpj, nome, whatsAppApi.Ide);
            }
            else
            {


                empresaVW = new EmpresaVW();
                // With no setting, both values come directly from the company record.
                empresaVW = EmpresaBusiness.GetEmpresa((double)empresa.Id, ExpressionList.New(
                    () => empresaVW.PessoaJuridica.Pessoa.CpfCnpj,
                    () => empresaVW.PessoaJuridica.Pessoa.NomeRazao));

                return (empresaVW.PessoaJuridica?.Pessoa?.CpfCnpj, empresaVW.PessoaJuridica?.Pessoa?.NomeRazao, null);
            }

        }

        public static void SaveWhatsAppApi(EmpresaVO empresa, string nome, string ide)
        {
            WhatsAppApiVO whatsAppApi = new WhatsAppApiVO();
            // Looks for the existing setting first, so that saving updates it rather than adding a
            // second one for the company.
            whatsAppApi = whatsAppApi.GetEntityByCriteria<WhatsAppApiVO>(
           ExpressionList.New(
               () => whatsAppApi.Empresa.Id),
               DetachedCriteria.New(() => whatsAppApi.Empresa.Id == empresa.Id));

            if (whatsAppApi == null)
            {
                whatsAppApi = new WhatsAppApiVO();
            }

            whatsAppApi.Nome = nome;
            whatsAppApi.Ide = ide;
            whatsAppApi.Empresa = empresa;

            // Only Empresa, Nome and Ide are written.
            EntityUtils.Save(whatsAppApi, () => whatsAppApi.Empresa, () => whatsAppApi.Nome, () => whatsAppApi.Ide);


        }

        public static string FormatTextoContasReceberTitulosEmAberto(ContasReceberVenceHojeServicoAutomaticoVO contasReceberVenceHojeServicoAutomatico, string nome, decimal valorTotal, DateTime dataVencimento)
        {
            // Returns null when the setting is null or has no template, so there is no text to
            // send.
            if (string.IsNullOrEmpty(contasReceberVenceHojeServicoAutomatico?.MensagemRalbeto)) return null;

            // Template indices: {0} legal name, {1} trade name, {2} company CPF/CNPJ, {3} nome,
            // {4} valorTotal, {5} formatted due date. A template index above {5} makes
            // string.Format throw FormatException.
            var texto = string.Format(contasReceberVenceHojeServicoAutomatico.MensagemRalbeto
                    , contasReceberVenceHojeServicoAutomatico.Empresa.PessoaJuridica.Pessoa.NomeRazao
                    , contasReceberVenceHojeServicoAutomatico.Empresa.PessoaJuridica.Pessoa.ApelidoFantasia
                    , contasReceberVenceHojeServicoAutomatico.Empresa.PessoaJuridica.Pessoa.CpfCnpj
                    , nome
                    , valorTotal
                    , FormaterUtils.FormatDate(dataVencimento));

            return texto;
        }
    }

}
