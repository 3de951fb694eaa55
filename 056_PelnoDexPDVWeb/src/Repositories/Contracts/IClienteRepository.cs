/*
 * Extends IRepository with customer lookups: CSV exports filtered by ids, change time, CPF/CNPJ,
 * phone or a single id, plus typed lists of buyers, financial data, cheque histories and
 * addresses.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Cliente;
using PelnoDex.PDV.Model.Results;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IClienteRepository : IRepository, IDisposable
    {
        CsvResult ClientesCsv();
        CsvResult ClientesCsv(IList<double> clienteIds);
        /// <summary>
        /// Takes the time of the caller's last update, so only later changes need to be returned.
        /// </summary>
        CsvResult ClientesAlteradosCsv(DateTime dataHoraUltimaAtualizacao);
        CsvResult ClientesPorCpfCnpjCsv(string cpfCnpj);
        CsvResult ClientesPorFoneCsv(string fone);
        CsvResult ClienteCsv(double clienteId);
        /// <summary>
        /// Takes an image checksum alongside the customer id, as the product image lookups also do.
        /// </summary>
        Model.Models.Operacoes.Arquivo.ArquivoImageResponse Imagem(double clienteId, string checksum);
        IList<ClienteComprador> CompradoresPorFone(string fone);
        IList<ClienteFinanceiro> Financeiros(IList<double> clienteIds);
        IList<ClienteHistoricoCheque> HistoricosChequesPorCpfCnp(string cpfCnpj);
        IList<ClienteEndereco> Enderecos(double clienteId);
        IList<ClienteEnderecoTipo> EnderecosTipos();
    }
}
