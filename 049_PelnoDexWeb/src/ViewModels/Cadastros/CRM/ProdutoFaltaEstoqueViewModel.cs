/*
 * Carries one ProdutoFaltaEstoque record between page and server: a string primary key, four
 * PEntitySearchFieldViewModel lookups, a description, decimal Estoque and Quantidade, and nullable
 * Data and Hora so either can be left blank.
 */
using Newtonsoft.Json;
using PelnoDex.Web.UI.Entity.ViewModels;
using System;
using System.Web;

namespace PelnoDex.Web.ViewModels.Cadastros.CRM
{
    public class ProdutoFaltaEstoqueViewModel
    {
        public string ProdutoFaltaEstoquePrimaryKey { get; set; }
        public PEntitySearchFieldViewModel Empresa { get; set; }
        public PEntitySearchFieldViewModel Cliente { get; set; }
        public PEntitySearchFieldViewModel Vendedor { get; set; }
        public PEntitySearchFieldViewModel ProdutoEmbalagem { get; set; }
        public string Descricao { get; set; }
        public decimal Estoque { get; set; }
        public decimal Quantidade { get; set; }
        public DateTime? Data { get; set; }
        public DateTime? Hora { get; set; }
        public string Mensagem { get; set; }
    }
}
