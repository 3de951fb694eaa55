/*
 * Disposable contract for Cliente data. CSV exports can be taken whole, by a list of ids, by a
 * single id, by changes since a given DateTime, by CPF/CNPJ or by phone. Typed lookups return a
 * photo, compradores by phone, financeiros for several ids, cheque histories by CPF/CNPJ, and a
 * client's enderecos alongside the list of endereco types.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using PelnoDex.PDV.Model.Models.Cadastros.Cliente;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IClienteRepository : IDisposable
    {
        CsvResultDTO ClientesCsv();

        CsvResultDTO ClientesCsv(IList<double> clienteIds);

        CsvResultDTO ClientesAlteradosCsv(DateTime dataHoraUltimaAtualizacao);

        CsvResultDTO ClientesPorCpfCnpjCsv(string cpfCnpj);

        CsvResultDTO ClientesPorFoneCsv(string fone);

        CsvResultDTO ClienteCsv(double clienteId);

        ArquivoImage Foto(double clienteId);

        IList<ClienteComprador> CompradoresPorFone(string fone);

        IList<ClienteFinanceiro> Financeiros(IList<double> clienteIds);

        IList<ClienteHistoricoCheque> HistoricosChequesPorCpfCnp(string cpfCnpj);

        IList<ClienteEndereco> Enderecos(double clienteId);

        IList<ClienteEnderecoTipo> EnderecoTipos();
    }
}
