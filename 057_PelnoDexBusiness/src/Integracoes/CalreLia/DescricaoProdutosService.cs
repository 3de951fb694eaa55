using Veltatec.CalreLia.Model.Models;

namespace PelnoDex.Business.Integracoes.CalreLia
{
    /// <summary>
    /// Cliente da consulta de produtos por descrição do serviço CalreLia, em nome do CNPJ da empresa.
    /// </summary>
    public class DescricaoProdutosService
    {
        readonly string _cnpj;

        public DescricaoProdutosService(string cnpj)
        {
            _cnpj = cnpj;
        }

        public DescricaoProdutosRetorno RequestDescricaoProdutos(string textoBusca)
        {
            return RegrasFiscaisService.Post<DescricaoProdutosRetorno>("enviarecebedados/" + _cnpj,
                new EnviaRecebeDados { nomeServico = EnviaRecebeDados.DESCRPRODUTOS, Dados = textoBusca });
        }
    }
}
