using System;
using Veltatec.Api.HubDev.Client.Helpers;
using Veltatec.Base.Utils;

namespace PelnoDex.WebUtils.HubDesenvolvedor
{
    /// <summary>
    /// A person or company as the registry lookup of the hubdev API answers it.
    /// </summary>
    public class HubDesenvolvedorResult
    {
        public string CpfCnpj { get; set; }
        public string NomeRazao { get; set; }
        public string ApelidoFantasia { get; set; }
        public string DataNascimento { get; set; }
        public string DataFundacao { get; set; }
        public string Situacao { get; set; }
        public string Rua { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Cep { get; set; }
        public string Bairro { get; set; }
        public string Municipio { get; set; }
        public string UF { get; set; }
    }

    /// <summary>
    /// CPF lookup of the hubdev API (the registry refuses a CPF it doesn't know: the call throws).
    /// </summary>
    public static class HubDesenvolvedorCpfSearcher
    {
        public static HubDesenvolvedorResult ConsultarCpf(string cpf, DateTime dataNascimento)
        {
            var cpfResult = TaskUtils.Run(() => ConsultaHelper.ConsultarCpf(cpf, dataNascimento)).Result;
            return new HubDesenvolvedorResult
            {
                CpfCnpj = cpfResult.NumeroCpf,
                NomeRazao = cpfResult.Nome,
                DataNascimento = cpfResult.DataNascimento,
                Situacao = cpfResult.SituacaoCadastral
            };
        }
    }

    /// <summary>
    /// CNPJ lookup of the hubdev API, with the company's address.
    /// </summary>
    public static class HubDesenvolvedorCnpjSearcher
    {
        public static HubDesenvolvedorResult ConsultarCnpj(string cnpj)
        {
            var cnpjResult = TaskUtils.Run(() => ConsultaHelper.ConsultarCnpj(cnpj)).Result;
            return new HubDesenvolvedorResult
            {
                CpfCnpj = cnpjResult.NumeroInscricao,
                NomeRazao = cnpjResult.Nome,
                ApelidoFantasia = cnpjResult.Fantasia,
                DataFundacao = cnpjResult.DataAbertura,
                Situacao = cnpjResult.Situacao,
                Rua = cnpjResult.Logradouro,
                Numero = cnpjResult.Numero,
                Complemento = cnpjResult.Complemento,
                Cep = cnpjResult.Cep,
                Bairro = cnpjResult.Bairro,
                Municipio = cnpjResult.Municipio,
                UF = cnpjResult.Uf
            };
        }
    }
}
