using Veltatec.Base.Exceptions;
using Veltatec.Base.Utils;
using Veltatec.Business;
using Veltatec.Data.Framework.Entities;
using Veltatec.Data.Framework.Extensions.Entities;
using Veltatec.Data.Framework.Extensions.VO;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Json;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.Cobranca;
using PelnoDex.Business.Operacoes.Produto.Analitica;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.EFD.Contabilidade;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pedido;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Retaguarda;
using PelnoDex.Domain.Entities.Cadastro.Sistema;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Credito;
using PelnoDex.Domain.Entities.Financeiro;
using PelnoDex.Domain.Entities.Financeiro.Conta;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.Pedido;
using PelnoDex.Domain.Entities.Operacao.Produto.Web;
using PelnoDex.Domain.Entities.Operacao.Retaguarda;
using PelnoDex.Domain.Enums.Aliquota;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Cadastro.Empresa;
using PelnoDex.Domain.Enums.Cadastro.EntradaSaida;
using PelnoDex.Domain.Enums.Cadastro.Produto;
using PelnoDex.Domain.Enums.Cadastro.Sistema;
using PelnoDex.Domain.Enums.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.ClientesFornecedores;
using PelnoDex.Domain.Enums.Cobranca.Remessa;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Enums.Operacoes.Produto.Web;
using PelnoDex.Domain.Enums.WEB;
using PelnoDex.Domain.VO.Estoque;
using PelnoDex.Domain.VO.Web;
using PelnoDex.Preferencias;
using System;
using System.IO;
using static PelnoDex.Business.Operacoes.Fiscal.NotaFiscalBusiness;

namespace PelnoDex.Business.Operacoes.Estoque
{
    /// <summary>
    /// Pairs the file name with the text to write; both are readonly and set once in the
    /// constructor.
    /// </summary>
    public class ArquivoBalancaResult
    {
        public readonly string Content;
        public readonly string NomeArquivo;

        public ArquivoBalancaResult(string nomeArquivo, string content) {
            this.Content = content;
            this.NomeArquivo = nomeArquivo;
        }
    }

    /// <summary>
    /// Writes scale export files into a folder the caller chooses, checking the folder before any
    /// write.
    /// </summary>
    public static class BalancaBusiness
    {
        public static void VerificarSePodeEscreverArquivoBalanca(string folderPath)
        {
            // Checked first so an empty path gets its own message instead of reaching the
            // directory check.
            if (StringUtils.IsEmpty(folderPath))
            {
                throw new Exception("O caminho do arquivo não pode ser vazio.");
            }
            // Directory.Exists returns false both when the folder is missing and when it cannot be
            // accessed, so one message covers both cases.
            if (!Directory.Exists(folderPath)) {
                throw new Exception("O diretório " + folderPath + " não existe ou não tem permissão para ser acessado.");
            }
        }

        /// <summary>
        /// Throws before writing if the folder fails the checks; the file name comes from the
        /// result, so the same folder can hold several exports.
        /// </summary>
        public static void EscreverArquivoBalanca(ArquivoBalancaResult arquivoBalancaResult, string folderPath)
        {
            VerificarSePodeEscreverArquivoBalanca(folderPath);
            // Path.Combine keeps the name relative to the folder only when the name is not itself
            // an absolute path.
            var path = Path.Combine(folderPath, arquivoBalancaResult.NomeArquivo);
            FileUtils.WriteFileFromString(path, arquivoBalancaResult.Content);
        }
    }
}
